/*
 * Holds the values written to and read from the JSON save. RemoveAtAll sets each list to null
 * rather than emptying it, so later code must check for null.
 */
using System.Collections.Generic;

namespace Assets.Script.Core.Json
{
    public class MNXD_GameData : JsonDataManager
    {
        public int aa;
        public List<double[]> ListPos;
        public List<double[]> ListRota;
        public List<int> ListType;

        public void RemoveAtAll()
        {
            ListPos = null;
            ListRota = null;
            ListType = null;
        }
    }
}
