/*
 * 该文件由工具自动生成，请勿手动修改
 */
using System;
using System.Collections.Generic;
using tabtoy;

namespace DataBase
{
    /// <summary>
    /// Holds three lookup tables that are loaded from a tag stream read by tabtoy's DataReader.
    /// Each table keeps its rows in a public list and a private dictionary keyed by SringID. The
    /// outer Deserialize reads tags until ReadTag returns -1. For every list tag it appends a row
    /// read by ReadStruct, passing a cached handler that wraps the row-level Deserialize overload.
    /// Only after the stream ends does it fill the SringID index from the list. A row keeps the
    /// default values from its Define class for any field whose tag never appears.
    /// </summary>
    public class DataConfig_AnJianConfig
	{
		/// <summary>
		/// Logger for this table; the lookup writes to it when a key is missing and the caller gave
		/// no fallback.
		/// </summary>
		public Logger TableLogger = new Logger();

		/// <summary>
		/// Rows in the order they were read; Deserialize fills this list and then builds the
		/// SringID index from it.
		/// </summary>
		public List<AnJianConfigDefine> AnJianConfig = new List<AnJianConfigDefine>();
		
		/// <summary>
		/// Filled once at the end of Deserialize, so a row added to the public list later is not
		/// found by the lookup.
		/// </summary>
		private Dictionary<string,AnJianConfigDefine> _AnJianConfigBySringID = new Dictionary<string, AnJianConfigDefine>();
		
		/// <summary>
		/// Returns the row whose SringID matches exactly; otherwise returns def. For example, a
		/// missing key with def set returns def silently, while a missing key with def null logs an
		/// error and returns null. A null SringID makes Dictionary.TryGetValue throw
		/// ArgumentNullException.
		/// </summary>
		public AnJianConfigDefine GetAnJianConfigBySringID(string SringID, AnJianConfigDefine def = null )
		{
			AnJianConfigDefine ret;
			if( _AnJianConfigBySringID.TryGetValue( SringID, out ret ) )
			{
				return ret;
			}
			if ( def == null )
			{
				TableLogger.ErrorLine("GetAnJianConfigBySringID failed, SringID: {0}", SringID );
			}
			return def;
		}
		
		/// <summary>
		/// The delegate is created the first time the property below is read and reused on every
		/// later read.
		/// </summary>
		private static DeserializeHandler<DataConfig_AnJianConfig> _DataConfig_AnJianConfigDeserializeHandler = null;	
		private static DeserializeHandler<DataConfig_AnJianConfig> DataConfig_AnJianConfigDeserializeHandler
		{
			get 
			{
				if( _DataConfig_AnJianConfigDeserializeHandler == null )
				{
					_DataConfig_AnJianConfigDeserializeHandler = new DeserializeHandler<DataConfig_AnJianConfig>(Deserialize);
				}
				return _DataConfig_AnJianConfigDeserializeHandler; 
			}
		}
		
		/// <summary>
		/// Given to ReadStruct for each row. The delegate's type parameter picks the row overload
		/// of Deserialize rather than the table overload.
		/// </summary>
		private static DeserializeHandler<AnJianConfigDefine> _AnJianConfigDefineDeserializeHandler = null;	
		private static DeserializeHandler<AnJianConfigDefine> AnJianConfigDefineDeserializeHandler
		{
			get 
			{
				if( _AnJianConfigDefineDeserializeHandler == null )
				{
					_AnJianConfigDefineDeserializeHandler = new DeserializeHandler<AnJianConfigDefine>(Deserialize);
				}
				return _AnJianConfigDefineDeserializeHandler; 
			}
		}
		
		/// <summary>
		/// Reads until ReadTag returns -1, adding one row for each list tag. A tag with no case
		/// here matches nothing in the switch.
		/// </summary>
		public static void Deserialize(DataConfig_AnJianConfig ins, DataReader reader)
		{
			int tag = -1;
			while( -1 !=  ( tag = reader.ReadTag() ))
			{
				switch(tag)
				{
					case 0xA0000: // AnJianConfig
					{
						ins.AnJianConfig.Add( reader.ReadStruct<AnJianConfigDefine>( AnJianConfigDefineDeserializeHandler ) );
					}
					break;
				}
			}
			
			// Indexing waits until every row is read. Dictionary.Add throws ArgumentException on a
			// repeated key, so two rows with the same SringID abort the load. So do two rows that
			// never set SringID and both keep the empty default.
			for(int i = 0;i < ins.AnJianConfig.Count;i++)
			{
				AnJianConfigDefine row = ins.AnJianConfig[i];
				ins._AnJianConfigBySringID.Add( row.SringID, row );
			}
		}
		
		/// <summary>
		/// Fills one row in place and overwrites only the fields whose tags appear. Each case uses
		/// the reader method that matches the field's type: ReadString, ReadInt32, ReadFloat or
		/// ReadInt64.
		/// </summary>
		public static void Deserialize(AnJianConfigDefine ins, DataReader reader)
		{
			int tag = -1;
			while( -1 !=  ( tag = reader.ReadTag() ))
			{
				switch(tag)
				{
					case 0x60000: // SringID
					{
						ins.SringID = reader.ReadString();
					}
					break;
					case 0x60001: // Name
					{
						ins.Name = reader.ReadString();
					}
					break;
					case 0x10002: // Model
					{
						ins.Model = reader.ReadInt32();
					}
					break;
					case 0x50003: // PassTime
					{
						ins.PassTime = reader.ReadFloat();
					}
					break;
					case 0x20004: // PassPrice
					{
						ins.PassPrice = reader.ReadInt64();
					}
					break;
					case 0x20005: // CoinMin
					{
						ins.CoinMin = reader.ReadInt64();
					}
					break;
					case 0x20006: // UpPrice
					{
						ins.UpPrice = reader.ReadInt64();
					}
					break;
				}
			}
		}
	}
	/// <summary>
	/// Row of the AnJian table. The initializers below are the values a row keeps when its tag is
	/// absent from the stream.
	/// </summary>
	[Serializable]
	public class AnJianConfigDefine
	{
		public string SringID = "";
		public string Name = "普通通道";
		public int Model = 1;
		public float PassTime = 1f;
		public long PassPrice = 1L;
		public long CoinMin = 1L;
		public long UpPrice = 1L;
	}
	
    /// <summary>
    /// Same list, index, handlers and row fields as the AnJian table, loaded the same way.
    /// </summary>
    public class DataConfig_JianPiaoConfig
	{
		public Logger TableLogger = new Logger();

		public List<JianPiaoConfigDefine> JianPiaoConfig = new List<JianPiaoConfigDefine>();
		
		private Dictionary<string,JianPiaoConfigDefine> _JianPiaoConfigBySringID = new Dictionary<string, JianPiaoConfigDefine>();
		
		/// <summary>
		/// Same fallback rule as the AnJian lookup: returns def on a miss and logs only when def is
		/// null.
		/// </summary>
		public JianPiaoConfigDefine GetJianPiaoConfigBySringID(string SringID, JianPiaoConfigDefine def = null )
		{
			JianPiaoConfigDefine ret;
			if( _JianPiaoConfigBySringID.TryGetValue( SringID, out ret ) )
			{
				return ret;
			}
			if ( def == null )
			{
				TableLogger.ErrorLine("GetJianPiaoConfigBySringID failed, SringID: {0}", SringID );
			}
			return def;
		}
		
		private static DeserializeHandler<DataConfig_JianPiaoConfig> _DataConfig_JianPiaoConfigDeserializeHandler = null;	
		private static DeserializeHandler<DataConfig_JianPiaoConfig> DataConfig_JianPiaoConfigDeserializeHandler
		{
			get 
			{
				if( _DataConfig_JianPiaoConfigDeserializeHandler == null )
				{
					_DataConfig_JianPiaoConfigDeserializeHandler = new DeserializeHandler<DataConfig_JianPiaoConfig>(Deserialize);
				}
				return _DataConfig_JianPiaoConfigDeserializeHandler; 
			}
		}
		
		private static DeserializeHandler<JianPiaoConfigDefine> _JianPiaoConfigDefineDeserializeHandler = null;	
		private static DeserializeHandler<JianPiaoConfigDefine> JianPiaoConfigDefineDeserializeHandler
		{
			get 
			{
				if( _JianPiaoConfigDefineDeserializeHandler == null )
				{
					_JianPiaoConfigDefineDeserializeHandler = new DeserializeHandler<JianPiaoConfigDefine>(Deserialize);
				}
				return _JianPiaoConfigDefineDeserializeHandler; 
			}
		}
		
		public static void Deserialize(DataConfig_JianPiaoConfig ins, DataReader reader)
		{
			int tag = -1;
			while( -1 !=  ( tag = reader.ReadTag() ))
			{
				switch(tag)
				{
					case 0xA0000: // JianPiaoConfig
					{
						ins.JianPiaoConfig.Add( reader.ReadStruct<JianPiaoConfigDefine>( JianPiaoConfigDefineDeserializeHandler ) );
					}
					break;
				}
			}
			
			// Same unique-SringID rule as above: a repeated ID, including a repeated empty
			// default, makes Dictionary.Add throw.
			for(int i = 0;i < ins.JianPiaoConfig.Count;i++)
			{
				JianPiaoConfigDefine row = ins.JianPiaoConfig[i];
				ins._JianPiaoConfigBySringID.Add( row.SringID, row );
			}
		}
		
		/// <summary>
		/// Same field set and reader calls as the AnJian row overload.
		/// </summary>
		public static void Deserialize(JianPiaoConfigDefine ins, DataReader reader)
		{
			int tag = -1;
			while( -1 !=  ( tag = reader.ReadTag() ))
			{
				switch(tag)
				{
					case 0x60000: // SringID
					{
						ins.SringID = reader.ReadString();
					}
					break;
					case 0x60001: // Name
					{
						ins.Name = reader.ReadString();
					}
					break;
					case 0x10002: // Model
					{
						ins.Model = reader.ReadInt32();
					}
					break;
					case 0x50003: // PassTime
					{
						ins.PassTime = reader.ReadFloat();
					}
					break;
					case 0x20004: // PassPrice
					{
						ins.PassPrice = reader.ReadInt64();
					}
					break;
					case 0x20005: // CoinMin
					{
						ins.CoinMin = reader.ReadInt64();
					}
					break;
					case 0x20006: // UpPrice
					{
						ins.UpPrice = reader.ReadInt64();
					}
					break;
				}
			}
		}
	}
	/// <summary>
	/// Row of the JianPiao table, with the same fields and defaults as AnJianConfigDefine.
	/// </summary>
	[Serializable]
	public class JianPiaoConfigDefine
	{
		public string SringID = "";
		public string Name = "普通通道";
		public int Model = 1;
		public float PassTime = 1f;
		public long PassPrice = 1L;
		public long CoinMin = 1L;
		public long UpPrice = 1L;
	}
	
    /// <summary>
    /// Third table, built the same way. Its rows carry PosCount and PeoplePrice where the other two
    /// have PassTime and PassPrice.
    /// </summary>
    public class DataConfig_RailwayConfig
	{
		public Logger TableLogger = new Logger();

		public List<RailwayConfigDefine> RailwayConfig = new List<RailwayConfigDefine>();
		
		private Dictionary<string,RailwayConfigDefine> _RailwayConfigBySringID = new Dictionary<string, RailwayConfigDefine>();
		
		/// <summary>
		/// Returns def when no row has this SringID, logging only when def is null.
		/// </summary>
		public RailwayConfigDefine GetRailwayConfigBySringID(string SringID, RailwayConfigDefine def = null )
		{
			RailwayConfigDefine ret;
			if( _RailwayConfigBySringID.TryGetValue( SringID, out ret ) )
			{
				return ret;
			}
			if ( def == null )
			{
				TableLogger.ErrorLine("GetRailwayConfigBySringID failed, SringID: {0}", SringID );
			}
			return def;
		}
		
		private static DeserializeHandler<DataConfig_RailwayConfig> _DataConfig_RailwayConfigDeserializeHandler = null;	
		private static DeserializeHandler<DataConfig_RailwayConfig> DataConfig_RailwayConfigDeserializeHandler
		{
			get 
			{
				if( _DataConfig_RailwayConfigDeserializeHandler == null )
				{
					_DataConfig_RailwayConfigDeserializeHandler = new DeserializeHandler<DataConfig_RailwayConfig>(Deserialize);
				}
				return _DataConfig_RailwayConfigDeserializeHandler; 
			}
		}
		
		private static DeserializeHandler<RailwayConfigDefine> _RailwayConfigDefineDeserializeHandler = null;	
		private static DeserializeHandler<RailwayConfigDefine> RailwayConfigDefineDeserializeHandler
		{
			get 
			{
				if( _RailwayConfigDefineDeserializeHandler == null )
				{
					_RailwayConfigDefineDeserializeHandler = new DeserializeHandler<RailwayConfigDefine>(Deserialize);
				}
				return _RailwayConfigDefineDeserializeHandler; 
			}
		}
		
		public static void Deserialize(DataConfig_RailwayConfig ins, DataReader reader)
		{
			int tag = -1;
			while( -1 !=  ( tag = reader.ReadTag() ))
			{
				switch(tag)
				{
					case 0xA0000: // RailwayConfig
					{
						ins.RailwayConfig.Add( reader.ReadStruct<RailwayConfigDefine>( RailwayConfigDefineDeserializeHandler ) );
					}
					break;
				}
			}
			
			// Indexed only after the stream ends; each SringID must be unique or Dictionary.Add
			// throws.
			for(int i = 0;i < ins.RailwayConfig.Count;i++)
			{
				RailwayConfigDefine row = ins.RailwayConfig[i];
				ins._RailwayConfigBySringID.Add( row.SringID, row );
			}
		}
		
		/// <summary>
		/// Model and PosCount are read with ReadInt32, and the three price fields are read with
		/// ReadInt64.
		/// </summary>
		public static void Deserialize(RailwayConfigDefine ins, DataReader reader)
		{
			int tag = -1;
			while( -1 !=  ( tag = reader.ReadTag() ))
			{
				switch(tag)
				{
					case 0x60000: // SringID
					{
						ins.SringID = reader.ReadString();
					}
					break;
					case 0x60001: // Name
					{
						ins.Name = reader.ReadString();
					}
					break;
					case 0x10002: // Model
					{
						ins.Model = reader.ReadInt32();
					}
					break;
					case 0x10003: // PosCount
					{
						ins.PosCount = reader.ReadInt32();
					}
					break;
					case 0x20004: // PeoplePrice
					{
						ins.PeoplePrice = reader.ReadInt64();
					}
					break;
					case 0x20005: // CoinMin
					{
						ins.CoinMin = reader.ReadInt64();
					}
					break;
					case 0x20006: // UpPrice
					{
						ins.UpPrice = reader.ReadInt64();
					}
					break;
				}
			}
		}
	}
	/// <summary>
	/// Row of the Railway table. Any field whose tag is missing keeps the initializer below, so
	/// PosCount stays 2.
	/// </summary>
	[Serializable]
	public class RailwayConfigDefine
	{
		public string SringID = "";
		public string Name = "空中巴士";
		public int Model = 1;
		public int PosCount = 2;
		public long PeoplePrice = 1L;
		public long CoinMin = 1L;
		public long UpPrice = 1L;
	}
	
}
