/*
 * Loads binary config tables on demand and answers lookups on them. Each table has a cached static
 * field and two getters: one finds a row by string id and one returns the whole row list.
 * Whichever getter runs first for a table reads the file through GetDataReader and deserializes it
 * into the field, and every later call reuses that field. Nothing is loaded up front, so the first
 * call for each table pays for the file read.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace IXRALIX
{
    public static class BinDataReader
    {
        /// <summary>
        /// One cached table per config file, null until its first getter call; the lookup and list
        /// getters of a table share the same field.
        /// </summary>
        static private DataBase.DataConfig_JianPiaoConfig _jianPiaoConfig;
        static private DataBase.DataConfig_AnJianConfig _anJianConfig;
        static private DataBase.DataConfig_RailwayConfig _railwayConfig;
        static private DataBase.DataConfig_RocketConfig _rocketConfig;
        static private DataBase.DataConfig_WorkerJianPiaoConfig _WorkerJianPiaoConfig;
        static private DataBase.DataConfig_WorkerAnJianConfig _WorkerAnJianConfig;
        #region get data reader from data config name
        /// <summary>
        /// Builds a reader over the bytes that ToolsManager loads from the TabtoyDataBaseBin folder
        /// under the given name, for example DataConfig_RocketConfig. The reader is returned only
        /// after its header reads successfully; otherwise a warning is logged and the caller gets
        /// null, which it passes straight on to Deserialize.
        /// </summary>
        static tabtoy.DataReader GetDataReader(string dataConfigName)
        {
            var bytes = ToolsManager.Instance.LoadDataConfig("TabtoyDataBaseBin/" + dataConfigName);
            MemoryStream stream = new MemoryStream(bytes);
            // Starts reading from the first byte so the header read sees the start of the file.
            stream.Position = 0;
            var data_reader = new tabtoy.DataReader(stream);
            if (data_reader.ReadHeader())
            {
                return data_reader;
            }
            else
            {
                Debug.LogWarning("#BinDataReader#Combine file corrupted!");
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Loads the JianPiao table on the first call, then looks up a row by string id through the
        /// table's own lookup.
        /// </summary>
        static public DataBase.JianPiaoConfigDefine GetJianPiaoConfigData(string id)
        {
            if (_jianPiaoConfig == null)
            {
                _jianPiaoConfig = new DataBase.DataConfig_JianPiaoConfig();
                DataBase.DataConfig_JianPiaoConfig.Deserialize(_jianPiaoConfig, GetDataReader("DataConfig_JianPiaoConfig"));
            }
            return _jianPiaoConfig.GetJianPiaoConfigBySringID(id);
        }
        /// <summary>
        /// Uses the same lazy load as the lookup above, so calling either one first fills the
        /// shared field.
        /// </summary>
        static public List<DataBase.JianPiaoConfigDefine> GetJianPiaoConfigList()
        {
            if (_jianPiaoConfig == null)
            {
                _jianPiaoConfig = new DataBase.DataConfig_JianPiaoConfig();
                DataBase.DataConfig_JianPiaoConfig.Deserialize(_jianPiaoConfig, GetDataReader("DataConfig_JianPiaoConfig"));
            }
            return _jianPiaoConfig.JianPiaoConfig;
        }

        /// <summary>
        /// AnJian table, loaded and queried the same way as the JianPiao pair above.
        /// </summary>
        static public DataBase.AnJianConfigDefine GetAnJianConfigData(string id)
        {
            if (_anJianConfig == null)
            {
                _anJianConfig = new DataBase.DataConfig_AnJianConfig();
                DataBase.DataConfig_AnJianConfig.Deserialize(_anJianConfig, GetDataReader("DataConfig_AnJianConfig"));
            }
            return _anJianConfig.GetAnJianConfigBySringID(id);
        }
        static public List<DataBase.AnJianConfigDefine> GetAnJianConfigList()
        {
            if (_anJianConfig == null)
            {
                _anJianConfig = new DataBase.DataConfig_AnJianConfig();
                DataBase.DataConfig_AnJianConfig.Deserialize(_anJianConfig, GetDataReader("DataConfig_AnJianConfig"));
            }
            return _anJianConfig.AnJianConfig;
        }

        /// <summary>
        /// Railway table, with the same lazy pattern.
        /// </summary>
        static public DataBase.RailwayConfigDefine GetRailwayConfigData(string id)
        {
            if (_railwayConfig == null)
            {
                _railwayConfig = new DataBase.DataConfig_RailwayConfig();
                DataBase.DataConfig_RailwayConfig.Deserialize(_railwayConfig, GetDataReader("DataConfig_RailwayConfig"));
            }
            return _railwayConfig.GetRailwayConfigBySringID(id);
        }
        static public List<DataBase.RailwayConfigDefine> GetRailwayConfigList()
        {
            if (_railwayConfig == null)
            {
                _railwayConfig = new DataBase.DataConfig_RailwayConfig();
                DataBase.DataConfig_RailwayConfig.Deserialize(_railwayConfig, GetDataReader("DataConfig_RailwayConfig"));
            }
            return _railwayConfig.RailwayConfig;
        }

        /// <summary>
        /// Rocket table; RocketCtrl queries it with ids built as building index plus one, an
        /// underscore and the level, so index 0 at level 2 asks for 1_2.
        /// </summary>
        static public DataBase.RocketConfigDefine GetRocketConfigData(string id)
        {
            if (_rocketConfig == null)
            {
                _rocketConfig = new DataBase.DataConfig_RocketConfig();
                DataBase.DataConfig_RocketConfig.Deserialize(_rocketConfig, GetDataReader("DataConfig_RocketConfig"));
            }
            return _rocketConfig.GetRocketConfigBySringID(id);
        }
        static public List<DataBase.RocketConfigDefine> GetRocketConfigList()
        {
            if (_rocketConfig == null)
            {
                _rocketConfig = new DataBase.DataConfig_RocketConfig();
                DataBase.DataConfig_RocketConfig.Deserialize(_rocketConfig, GetDataReader("DataConfig_RocketConfig"));
            }
            return _rocketConfig.RocketConfig;
        }

        /// <summary>
        /// WorkerJianPiao table, loaded on first use like the others.
        /// </summary>
        static public DataBase.WorkerJianPiaoConfigDefine GetWorkerJianPiaoConfigData(string id)
        {
            if (_WorkerJianPiaoConfig == null)
            {
                _WorkerJianPiaoConfig = new DataBase.DataConfig_WorkerJianPiaoConfig();
                DataBase.DataConfig_WorkerJianPiaoConfig.Deserialize(_WorkerJianPiaoConfig, GetDataReader("DataConfig_WorkerJianPiaoConfig"));
            }
            return _WorkerJianPiaoConfig.GetWorkerJianPiaoConfigBySringID(id);
        }
        static public List<DataBase.WorkerJianPiaoConfigDefine> GetWorkerJianPiaoConfigList()
        {
            if (_WorkerJianPiaoConfig == null)
            {
                _WorkerJianPiaoConfig = new DataBase.DataConfig_WorkerJianPiaoConfig();
                DataBase.DataConfig_WorkerJianPiaoConfig.Deserialize(_WorkerJianPiaoConfig, GetDataReader("DataConfig_WorkerJianPiaoConfig"));
            }
            return _WorkerJianPiaoConfig.WorkerJianPiaoConfig;
        }

        /// <summary>
        /// WorkerAnJian table, the last of the six cached tables.
        /// </summary>
        static public DataBase.WorkerAnJianConfigDefine GetWorkerAnJianConfigData(string id)
        {
            if (_WorkerAnJianConfig == null)
            {
                _WorkerAnJianConfig = new DataBase.DataConfig_WorkerAnJianConfig();
                DataBase.DataConfig_WorkerAnJianConfig.Deserialize(_WorkerAnJianConfig, GetDataReader("DataConfig_WorkerAnJianConfig"));
            }
            return _WorkerAnJianConfig.GetWorkerAnJianConfigBySringID(id);
        }
        static public List<DataBase.WorkerAnJianConfigDefine> GetWorkerAnJianConfigList()
        {
            if (_WorkerAnJianConfig == null)
            {
                _WorkerAnJianConfig = new DataBase.DataConfig_WorkerAnJianConfig();
                DataBase.DataConfig_WorkerAnJianConfig.Deserialize(_WorkerAnJianConfig, GetDataReader("DataConfig_WorkerAnJianConfig"));
            }
            return _WorkerAnJianConfig.WorkerAnJianConfig;
        }

    }
}
