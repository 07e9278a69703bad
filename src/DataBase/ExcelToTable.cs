/*
 * Holds three config tables read from a tabtoy tag stream. Each DataConfig_* class has a static
 * Deserialize that reads tagged rows until ReadTag returns -1. Each row is built by a second
 * Deserialize overload, reached through a lazily cached handler. Once the list is complete, a
 * dictionary keyed by SringID is filled from it. The Get...BySringID lookups read only that
 * dictionary, so they find nothing until Deserialize has run on the same instance. The two Worker
 * tables share one row layout and tag set.
 */
namespace DataBase
{
	public class DataConfig_RocketConfig
	{
		/// <summary>
		/// Reports failed lookups; a miss is logged only when the caller passes no fallback.
		/// </summary>
		public tabtoy.Logger TableLogger = new tabtoy.Logger();
		/// <summary>
		/// Rows in stream order. The SringID index is built from this list once, at the end of
		/// Deserialize, so rows appended afterwards are not reachable by lookup.
		/// </summary>
		public System.Collections.Generic.List<RocketConfigDefine> RocketConfig = new System.Collections.Generic.List<RocketConfigDefine>();

		// 索引
		private System.Collections.Generic.Dictionary<string, RocketConfigDefine> _RocketConfigBySringID = new System.Collections.Generic.Dictionary<string, RocketConfigDefine>();

		/// <summary>
		/// 通过索引读取数据表 _RocketConfigBySringID
		/// </summary>
		public RocketConfigDefine GetRocketConfigBySringID( string SringID,RocketConfigDefine def = null)
		{
			RocketConfigDefine ret;

			// A null SringID makes TryGetValue throw ArgumentNullException before any fallback is
			// considered.
			if(_RocketConfigBySringID.TryGetValue( SringID, out ret ))
			{
				return ret;
			}

			// Example: looking up a missing "r9" with no def logs the error and returns null; with
			// a def it returns that def without logging.
			if(def == null)
			{

				TableLogger.ErrorLine( "GetRocketConfigBySringID failed, SringID: {0}", SringID);
			}

			return def;
		}




		/// <summary>
		/// Cached delegate for the table-level Deserialize overload, created on first access to the
		/// property below and reused afterwards.
		/// </summary>
		static tabtoy.DeserializeHandler<DataConfig_RocketConfig> _DataConfig_RocketConfigDeserializeHandler;
		static tabtoy.DeserializeHandler<DataConfig_RocketConfig> DataConfig_RocketConfigDeserializeHandler
		{
			get
			{
				if (_DataConfig_RocketConfigDeserializeHandler == null)
				{
					// The delegate type selects the DataConfig_RocketConfig overload of the two
					// Deserialize methods.
					_DataConfig_RocketConfigDeserializeHandler = new tabtoy.DeserializeHandler<DataConfig_RocketConfig>(Deserialize);
				}

				return _DataConfig_RocketConfigDeserializeHandler;
			}
		}

		public static void Deserialize(DataConfig_RocketConfig  ins, tabtoy.DataReader reader )
		{

			int tag = -1;
			// Loops until ReadTag reports -1; a tag with no matching case reads no value here.
			while (-1 != (tag = reader.ReadTag()))
			{
				switch (tag)
				{

				case 0xa0000:
					// Each row is read by the row overload through its cached handler and appended
					// in stream order.
					ins.RocketConfig.Add(reader.ReadStruct(RocketConfigDefineDeserializeHandler));
					break;
				}
			}

			// 索引设置
			for( int i = 0;i < ins.RocketConfig.Count;i++)
			{
				var record = ins.RocketConfig[i];
				// Runs only after every row is in the list. Dictionary.Add throws on a repeated
				// key, so two rows with the same SringID stop the load, including rows that never
				// received the SringID tag and kept the same initializer value. A null SringID
				// also throws.
				ins._RocketConfigBySringID.Add( record.SringID ,record);
			}

		}

		static tabtoy.DeserializeHandler<RocketConfigDefine> _RocketConfigDefineDeserializeHandler;
		static tabtoy.DeserializeHandler<RocketConfigDefine> RocketConfigDefineDeserializeHandler
		{
			get
			{
				if (_RocketConfigDefineDeserializeHandler == null)
				{
					// Bound by delegate type to the RocketConfigDefine overload below.
					_RocketConfigDefineDeserializeHandler = new tabtoy.DeserializeHandler<RocketConfigDefine>(Deserialize);
				}

				return _RocketConfigDefineDeserializeHandler;
			}
		}

		public static void Deserialize(RocketConfigDefine  ins, tabtoy.DataReader reader )
		{

			int tag = -1;
			// Only fields whose tag appears are assigned; the rest keep the initializers in
			// RocketConfigDefine. A repeated tag overwrites the earlier value.
			while (-1 != (tag = reader.ReadTag()))
			{
				switch (tag)
				{

				case 0x60000:
					ins.SringID = reader.ReadString();
					break;

				case 0x60001:
					ins.Name = reader.ReadString();
					break;

				case 0x10002:
					// Model and PosCount are read as 32-bit ints; the three price fields below are
					// read as 64-bit values to match their long fields.
					ins.Model = reader.ReadInt32();
					break;

				case 0x10003:
					ins.PosCount = reader.ReadInt32();
					break;

				case 0x20004:
					ins.PeoplePrice = reader.ReadInt64();
					break;

				case 0x20005:
					ins.CoinMin = reader.ReadInt64();
					break;

				case 0x20006:
					ins.UpPrice = reader.ReadInt64();
					break;
				}
			}


		}



	}


	/// <summary>
	/// Row type for the rocket table; each initializer is the value a row keeps when the stream
	/// omits that field's tag.
	/// </summary>
	[System.Serializable]
	public class RocketConfigDefine
	{
		public string SringID = "";
		public string Name = "火箭";
		public int Model = 1;
		public int PosCount = 2;
		public long PeoplePrice = 1L;
		public long CoinMin = 1L;
		public long UpPrice = 1L;
	}


	/// <summary>
	/// Same structure and lookup rules as the rocket table, holding WorkerAnJianConfigDefine rows.
	/// </summary>
	public class DataConfig_WorkerAnJianConfig
	{
		public tabtoy.Logger TableLogger = new tabtoy.Logger();
		public System.Collections.Generic.List<WorkerAnJianConfigDefine> WorkerAnJianConfig = new System.Collections.Generic.List<WorkerAnJianConfigDefine>();

		// 索引
		private System.Collections.Generic.Dictionary<string, WorkerAnJianConfigDefine> _WorkerAnJianConfigBySringID = new System.Collections.Generic.Dictionary<string, WorkerAnJianConfigDefine>();

		/// <summary>
		/// 通过索引读取数据表 _WorkerAnJianConfigBySringID
		/// </summary>
		public WorkerAnJianConfigDefine GetWorkerAnJianConfigBySringID( string SringID,WorkerAnJianConfigDefine def = null)
		{
			WorkerAnJianConfigDefine ret;

			// A hit returns the stored row; a miss returns def, and logs only when def is null.
			if(_WorkerAnJianConfigBySringID.TryGetValue( SringID, out ret ))
			{
				return ret;
			}

			if(def == null)
			{

				TableLogger.ErrorLine( "GetWorkerAnJianConfigBySringID failed, SringID: {0}", SringID);
			}

			return def;
		}




		static tabtoy.DeserializeHandler<DataConfig_WorkerAnJianConfig> _DataConfig_WorkerAnJianConfigDeserializeHandler;
		static tabtoy.DeserializeHandler<DataConfig_WorkerAnJianConfig> DataConfig_WorkerAnJianConfigDeserializeHandler
		{
			get
			{
				if (_DataConfig_WorkerAnJianConfigDeserializeHandler == null)
				{
					_DataConfig_WorkerAnJianConfigDeserializeHandler = new tabtoy.DeserializeHandler<DataConfig_WorkerAnJianConfig>(Deserialize);
				}

				return _DataConfig_WorkerAnJianConfigDeserializeHandler;
			}
		}

		public static void Deserialize(DataConfig_WorkerAnJianConfig  ins, tabtoy.DataReader reader )
		{

			int tag = -1;
			while (-1 != (tag = reader.ReadTag()))
			{
				switch (tag)
				{

				case 0xa0000:
					// Rows are appended in stream order; the index is built after the loop ends.
					ins.WorkerAnJianConfig.Add(reader.ReadStruct(WorkerAnJianConfigDefineDeserializeHandler));
					break;
				}
			}

			// 索引设置
			for( int i = 0;i < ins.WorkerAnJianConfig.Count;i++)
			{
				var record = ins.WorkerAnJianConfig[i];
				// Duplicate or null SringIDs throw here, as in the rocket table.
				ins._WorkerAnJianConfigBySringID.Add( record.SringID ,record);
			}

		}

		static tabtoy.DeserializeHandler<WorkerAnJianConfigDefine> _WorkerAnJianConfigDefineDeserializeHandler;
		static tabtoy.DeserializeHandler<WorkerAnJianConfigDefine> WorkerAnJianConfigDefineDeserializeHandler
		{
			get
			{
				if (_WorkerAnJianConfigDefineDeserializeHandler == null)
				{
					_WorkerAnJianConfigDefineDeserializeHandler = new tabtoy.DeserializeHandler<WorkerAnJianConfigDefine>(Deserialize);
				}

				return _WorkerAnJianConfigDefineDeserializeHandler;
			}
		}

		public static void Deserialize(WorkerAnJianConfigDefine  ins, tabtoy.DataReader reader )
		{

			int tag = -1;
			// Unmatched tags assign nothing, so omitted fields keep their defaults.
			while (-1 != (tag = reader.ReadTag()))
			{
				switch (tag)
				{

				case 0x60000:
					ins.SringID = reader.ReadString();
					break;

				case 0x60001:
					ins.Name = reader.ReadString();
					break;

				case 0x10002:
					ins.Model = reader.ReadInt32();
					break;

				case 0x50003:
					// AddCoin is the only field in this row read as a float.
					ins.AddCoin = reader.ReadFloat();
					break;

				case 0x20004:
					ins.UpPrice = reader.ReadInt64();
					break;
				}
			}


		}



	}


	/// <summary>
	/// Row type whose defaults apply to any field whose tag is absent.
	/// </summary>
	[System.Serializable]
	public class WorkerAnJianConfigDefine
	{
		public string SringID = "";
		public string Name = "小黑";
		public int Model = 1;
		public float AddCoin = 0.01f;
		public long UpPrice = 1L;
	}


	/// <summary>
	/// Tags and row layout match WorkerAnJianConfig exactly, but the two row types are distinct
	/// classes and are indexed separately.
	/// </summary>
	public class DataConfig_WorkerJianPiaoConfig
	{
		public tabtoy.Logger TableLogger = new tabtoy.Logger();
		public System.Collections.Generic.List<WorkerJianPiaoConfigDefine> WorkerJianPiaoConfig = new System.Collections.Generic.List<WorkerJianPiaoConfigDefine>();

		// 索引
		private System.Collections.Generic.Dictionary<string, WorkerJianPiaoConfigDefine> _WorkerJianPiaoConfigBySringID = new System.Collections.Generic.Dictionary<string, WorkerJianPiaoConfigDefine>();

		/// <summary>
		/// 通过索引读取数据表 _WorkerJianPiaoConfigBySringID
		/// </summary>
		public WorkerJianPiaoConfigDefine GetWorkerJianPiaoConfigBySringID( string SringID,WorkerJianPiaoConfigDefine def = null)
		{
			WorkerJianPiaoConfigDefine ret;

			// A miss without a fallback is logged and returns null.
			if(_WorkerJianPiaoConfigBySringID.TryGetValue( SringID, out ret ))
			{
				return ret;
			}

			if(def == null)
			{

				TableLogger.ErrorLine( "GetWorkerJianPiaoConfigBySringID failed, SringID: {0}", SringID);
			}

			return def;
		}




		static tabtoy.DeserializeHandler<DataConfig_WorkerJianPiaoConfig> _DataConfig_WorkerJianPiaoConfigDeserializeHandler;
		static tabtoy.DeserializeHandler<DataConfig_WorkerJianPiaoConfig> DataConfig_WorkerJianPiaoConfigDeserializeHandler
		{
			get
			{
				if (_DataConfig_WorkerJianPiaoConfigDeserializeHandler == null)
				{
					_DataConfig_WorkerJianPiaoConfigDeserializeHandler = new tabtoy.DeserializeHandler<DataConfig_WorkerJianPiaoConfig>(Deserialize);
				}

				return _DataConfig_WorkerJianPiaoConfigDeserializeHandler;
			}
		}

		public static void Deserialize(DataConfig_WorkerJianPiaoConfig  ins, tabtoy.DataReader reader )
		{

			int tag = -1;
			while (-1 != (tag = reader.ReadTag()))
			{
				switch (tag)
				{

				case 0xa0000:
					ins.WorkerJianPiaoConfig.Add(reader.ReadStruct(WorkerJianPiaoConfigDefineDeserializeHandler));
					break;
				}
			}

			// 索引设置
			for( int i = 0;i < ins.WorkerJianPiaoConfig.Count;i++)
			{
				var record = ins.WorkerJianPiaoConfig[i];
				// Built once after all rows are read; a repeated SringID throws.
				ins._WorkerJianPiaoConfigBySringID.Add( record.SringID ,record);
			}

		}

		static tabtoy.DeserializeHandler<WorkerJianPiaoConfigDefine> _WorkerJianPiaoConfigDefineDeserializeHandler;
		static tabtoy.DeserializeHandler<WorkerJianPiaoConfigDefine> WorkerJianPiaoConfigDefineDeserializeHandler
		{
			get
			{
				if (_WorkerJianPiaoConfigDefineDeserializeHandler == null)
				{
					_WorkerJianPiaoConfigDefineDeserializeHandler = new tabtoy.DeserializeHandler<WorkerJianPiaoConfigDefine>(Deserialize);
				}

				return _WorkerJianPiaoConfigDefineDeserializeHandler;
			}
		}

		public static void Deserialize(WorkerJianPiaoConfigDefine  ins, tabtoy.DataReader reader )
		{

			int tag = -1;
			// Same tag handling as the WorkerAnJian row reader.
			while (-1 != (tag = reader.ReadTag()))
			{
				switch (tag)
				{

				case 0x60000:
					ins.SringID = reader.ReadString();
					break;

				case 0x60001:
					ins.Name = reader.ReadString();
					break;

				case 0x10002:
					ins.Model = reader.ReadInt32();
					break;

				case 0x50003:
					ins.AddCoin = reader.ReadFloat();
					break;

				case 0x20004:
					ins.UpPrice = reader.ReadInt64();
					break;
				}
			}


		}



	}


	/// <summary>
	/// Defaults used for any field the stream omits.
	/// </summary>
	[System.Serializable]
	public class WorkerJianPiaoConfigDefine
	{
		public string SringID = "";
		public string Name = "小黑";
		public int Model = 1;
		public float AddCoin = 0.01f;
		public long UpPrice = 1L;
	}


}
