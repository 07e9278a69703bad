/*
 * Keeps one game-data object in memory, loaded from and saved to a JSON file in Unity's persistent
 * data folder. Init builds the path first and then loads, and a missing file is created with
 * default data.
 */
using System.IO;
using LitJson;
using UnityEngine;
namespace Assets.Script.Core.Json
{
    public class JsonDataManager :Singleton<JsonDataManager>
    {
        public MNXD_GameData data;
        string defaultJsonPath;
        protected override void Init()
        {
            // The path must be set before ReadJsonData or SaveByJson runs, since both depend on
            // it.
            defaultJsonPath = Application.persistentDataPath + "/MNXD_Game_Data.json";
            Debug.Log(defaultJsonPath);
            data = ReadJsonData();
        }

        protected override void UnInit()
        {
            
        }

        //保存Json（将data包含信息存储至json）
        public void SaveByJson() {
            //将数据对象转成json格式的字符串
            string jsondata = JsonMapper.ToJson(data);
            // A StreamWriter opened with only a path overwrites any existing file, so each save
            // replaces the whole previous content.
            StreamWriter writer = new StreamWriter(defaultJsonPath);
            //存储数据
            writer.Write(jsondata);
            writer.Close();
        }

        //读取Json（从json文件中返回数据用于初始化游戏进度）
        public MNXD_GameData ReadJsonData() {
            //如果文件夹里面有，那就直接拿 
            if (File.Exists(defaultJsonPath)) {
                //读取数据
                StreamReader reader = new StreamReader(defaultJsonPath);
                string Json = reader.ReadToEnd();
                reader.Close();
                //返回Json数据 
                return JsonMapper.ToObject<MNXD_GameData>(Json);
    
            }
            //如果没有文件就返回空对象
            data = new MNXD_GameData();
            // Writing the default object here means the next start finds the file.
            SaveByJson();
            return new MNXD_GameData();
        }
    }
}
