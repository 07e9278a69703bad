/*
 * Serializable save record whose constructor supplies first-run defaults for the settings, the
 * level, the flags and the nested level lists. Coin keeps its value as a private string and
 * exposes it through the long-typed Coin property, which parses on every read and formats on every
 * write.
 */
using System;
using System.Collections.Generic;


namespace IXRALIX
{
    [Serializable]
    public class GameData
    {

        public double yinYueValue;
        public double yinXiaoValue;
        public bool isNewPlayer;
        public int currentLV;
        // 震动开关
        public bool isShake;
        private string coin;
        public List<int> JianPiaoKouLvList;
        public List<int> AnJianKouLvList;
        /// <summary>
        /// Default holds four inner lists, where the third has a single entry and the others have
        /// four.
        /// </summary>
        public List<List<int>> AllBuildingLvList;
        public List<int> JianPiaoPeopleLvList;
        public List<int> AnJianPeopleLvList;
        public long Coin
        {
            get
            {
                // Parses on each read, so the stored string must stay within long range.
                return long.Parse(coin);
            }

            set
            {
                coin = value.ToString();
            }
        }

        /// <summary>
        /// 重置值
        /// </summary>
        public GameData()
        {
            // Every new instance starts from these values; GameDataHandle relies on them when no
            // save file exists yet.
            yinYueValue = 1;
            yinXiaoValue = 1;
            isNewPlayer = true;
            isShake = true;
            coin = 618683329 + ""; 
            JianPiaoKouLvList = new List<int>() { 1, 0 };
            AnJianKouLvList = new List<int>() { 1, 0 };
            AllBuildingLvList = new List<List<int>>() { new List<int>() { 1, 0, 0, 0 }, new List<int>() { 1, 0, 0, 0 } , new List<int>(){ 1 }, new List<int>() { 1, 0, 0, 0 } };
            JianPiaoPeopleLvList = new List<int>() { 0, 0, 0, 0 };
            AnJianPeopleLvList = new List<int>() { 0, 0, 0, 0 };
        }
    }
}
