using UnityEngine;

namespace IXRALIX
{
    /// <summary>
    /// 日志: one place the game's own messages go through.
    /// </summary>
    public static class LogMag
    {
        public static void Log(string str)
        {
            __Log(str);
        }

        private static void __Log(string str)
        {
            Debug.Log(str);
        }
    }
}
