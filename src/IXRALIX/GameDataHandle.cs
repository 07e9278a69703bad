/*
 * Loads and saves one GameData as JSON at GameData.json under Unity's persistent data path. Init
 * sets the path and reads the file, writing the defaults there on first run. GetCoin adds to the
 * coin total, caps it, and saves at once.
 */
using LitJson;
using System.IO;
using UnityEngine;

namespace IXRALIX
{
    public class GameDataHandle
    {
        public GameData m_GameData;
        MainMono Com;
        //数据存储文件夹
        private string m_GameDataPath;
        //数据初始化
        public void SetCom(MainMono com)
        {
            Com = com;
        }
        public void Init()
        {
            __Init();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        public void SaveJson_GameData()
        {
            __SaveJson_GameData();
        }

        public void GetCoin(long coin)
        {
            __GetCoin(coin);
        }
        void __Init()
        {
            m_GameDataPath = Application.persistentDataPath + "/GameData.json";
            m_GameData = __ReadJson_GameData();
            Debug.Log(m_GameDataPath + "存储数据地址");
        }

        void __GetCoin(long coin)
        {
            m_GameData.Coin += coin;
            // Clamps at 9e18, kept below long.MaxValue, and every call writes the file immediately
            // afterwards.
            if (m_GameData.Coin >= 9000000000000000000)
            {
                m_GameData.Coin = 9000000000000000000;
            }
            SaveJson_GameData();
        }
        GameData __ReadJson_GameData()
        {
            if (File.Exists(m_GameDataPath))
            {
                //有读档：有的话进行读取！
                StreamReader sr = new StreamReader(m_GameDataPath);
                string jsonStr = sr.ReadToEnd();
                sr.Close();
                return JsonMapper.ToObject<GameData>(jsonStr);
            }
            else
            {
                // m_GameData is assigned first because __SaveJson_GameData serializes that field;
                // the returned object is a separate new instance with the same defaults, which
                // __Init then stores.
                m_GameData = new GameData();

                __SaveJson_GameData();
                return new GameData();
            }
            
        }
        void __SaveJson_GameData()
        {
            //序列化，转变成字符串
            string jsonStr = JsonMapper.ToJson(m_GameData);
            // StreamWriter with just a path replaces the file's contents instead of appending.
            StreamWriter sw = new StreamWriter(m_GameDataPath);
            sw.Write(jsonStr);
            sw.Close();
        }

        void __RemoveAtAll()
        {
           
        }
    }
}
