/*
 * Checks the six binary config tables through BinDataReader. One test reads a known row of each
 * table and compares every field. The other builds every key the game forms for a table and
 * requires each key to resolve to its own row, the row count to equal the key count, and an
 * out-of-range key to give null. Two switch helpers map a table name to the matching BinDataReader
 * getter, so the theory runs the same checks over all six tables.
 */
using System.Collections.Generic;
using DataBase;
using IXRALIX;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The six config tables in src/Resources/TabtoyDataBaseBin, read as the game reads them.
	/// </summary>
	public class ConfigTablesTests
	{
		/// <summary>
		/// These names must match the case labels in GameLookup and GameRowCount; any other name
		/// falls through to the WorkerAnJian getters via default.
		/// </summary>
		public static TheoryData<string> Tables = new TheoryData<string>
		{
			"JianPiao", "AnJian", "Railway", "Rocket", "WorkerJianPiao", "WorkerAnJian",
		};

		[Fact]
		public void OneRowOfEachTableReadsBackAsWritten()
		{
			JianPiaoConfigDefine jp = BinDataReader.GetJianPiaoConfigData("2_5");
			// Each row is compared as one tuple, so a failure prints every field together; the
			// float literals are compared exactly against the stored single-precision values.
			Assert.Equal(("2_5", "快速通道", 1, 2.68f, 73L, 1634L, 53800L), (jp.SringID, jp.Name, jp.Model, jp.PassTime, jp.PassPrice, jp.CoinMin, jp.UpPrice));

			AnJianConfigDefine aj = BinDataReader.GetAnJianConfigData("3_1");
			Assert.Equal(("3_1", "智能通道", 1, 3.5f, 135L, 2314L, 210000L), (aj.SringID, aj.Name, aj.Model, aj.PassTime, aj.PassPrice, aj.CoinMin, aj.UpPrice));

			RailwayConfigDefine rw = BinDataReader.GetRailwayConfigData("7");
			Assert.Equal(("7", "空中巴士", 1, 10, 76L, 760L, 52700L), (rw.SringID, rw.Name, rw.Model, rw.PosCount, rw.PeoplePrice, rw.CoinMin, rw.UpPrice));

			RocketConfigDefine rk = BinDataReader.GetRocketConfigData("1_11");
			Assert.Equal(("1_11", "宇宙飞船", 2, 7, 466L, 6524L, 121000L), (rk.SringID, rk.Name, rk.Model, rk.PosCount, rk.PeoplePrice, rk.CoinMin, rk.UpPrice));

			WorkerJianPiaoConfigDefine wj = BinDataReader.GetWorkerJianPiaoConfigData("4_20");
			Assert.Equal(("4_20", "小蓝", 1, 0.61f, 1670000000L), (wj.SringID, wj.Name, wj.Model, wj.AddCoin, wj.UpPrice));

			// A level-0 row: locked, no bonus, the unlock price.
			WorkerAnJianConfigDefine wa = BinDataReader.GetWorkerAnJianConfigData("1_0");
			Assert.Equal(("1_0", "大黑", 0, 0f, 3000L), (wa.SringID, wa.Name, wa.Model, wa.AddCoin, wa.UpPrice));
		}

		[Theory]
		[MemberData(nameof(Tables))]
		public void EveryKeyTheGameBuildsResolves_AMissingKeyGivesNull(string table)
		{
			// "<n>_<lv>" for the four buildings or staff posts; the railway's key is the level alone.
			List<string> keys = new List<string>();
			// Levels 0 to 20 inclusive give 21 levels, so Railway expects 21 keys and every other
			// table 84 (4 posts × 21).
			for (int lv = 0; lv <= 20; lv++)
			{
				if (table == "Railway")
				{
					keys.Add(lv.ToString());
				}
				else
				{
					for (int n = 1; n <= 4; n++)
					{
						keys.Add(n + "_" + lv);
					}
				}
			}
			foreach (string key in keys)
			{
				Assert.Equal(key, GameLookup(table, key));
			}
			// Every key resolving to a row with that same SringID, plus equal counts, means the
			// table holds exactly these keys and no extra rows.
			Assert.Equal(keys.Count, GameRowCount(table));
			// "5_0" lies past post 4, and for Railway it is not a plain level either, so every
			// table must answer null.
			Assert.Null(GameLookup(table, "5_0"));
		}

		// The row's SringID as BinDataReader answers the key, or null.
		static string GameLookup(string table, string key)
		{
			// The null-conditional turns a missing row into null instead of an exception; the
			// missing-key assertion relies on that.
			switch (table)
			{
				case "JianPiao":
					return BinDataReader.GetJianPiaoConfigData(key)?.SringID;
				case "AnJian":
					return BinDataReader.GetAnJianConfigData(key)?.SringID;
				case "Railway":
					return BinDataReader.GetRailwayConfigData(key)?.SringID;
				case "Rocket":
					return BinDataReader.GetRocketConfigData(key)?.SringID;
				case "WorkerJianPiao":
					return BinDataReader.GetWorkerJianPiaoConfigData(key)?.SringID;
				default:
					return BinDataReader.GetWorkerAnJianConfigData(key)?.SringID;
			}
		}

		/// <summary>
		/// Counts the full list behind each table, using the same name-to-getter mapping as
		/// GameLookup.
		/// </summary>
		static int GameRowCount(string table)
		{
			switch (table)
			{
				case "JianPiao":
					return BinDataReader.GetJianPiaoConfigList().Count;
				case "AnJian":
					return BinDataReader.GetAnJianConfigList().Count;
				case "Railway":
					return BinDataReader.GetRailwayConfigList().Count;
				case "Rocket":
					return BinDataReader.GetRocketConfigList().Count;
				case "WorkerJianPiao":
					return BinDataReader.GetWorkerJianPiaoConfigList().Count;
				default:
					return BinDataReader.GetWorkerAnJianConfigList().Count;
			}
		}
	}
}
