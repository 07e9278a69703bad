/*
 * Holds shared constants: the ad slot names, the tip texts that UITipCol.TxtId looks up by index,
 * and a helper that turns a second count into a zero-padded minutes:seconds string.
 */
using System.Collections.Generic;

namespace IXRALIX
{
    public static class Const
    {
        public static List<string> AdList = new List<string>() { "banner", "game_chapin", "game_video", "express" };
        public static List<string> tipList = new List<string>() { "金币不足！", "暂无金币可领取", "回答错误", "解锁新激光！", "获得金币", "获得十倍金币", "获得双倍奖励", "正在进行中", "请先选择数字", "未达到提现条件", "寻宝次数+1", "已达到满级", "爱心不足，请补充爱心" };
        /// <summary>
        /// Example: 125 gives 2 minutes and 5 seconds, so the result is "02:05"; minutes are not
        /// wrapped into hours, so 3600 gives "60:00".
        /// </summary>
        public static string StringForTime(int inputTime)
        {
            int Minutes = inputTime / 60;  //取整，得到分钟
            int Seconds = inputTime % 60;  //取余，得到秒
            string textMin = null;
            if (Minutes < 10)
            {
                textMin = "0" + Minutes;
            }
            else
            {
                textMin = Minutes.ToString();
            }
            string textSec = null;
            if (Seconds < 10)
            {
                textSec = "0" + Seconds;
            }
            else
            {
                textSec = Seconds.ToString();
            }
            return textMin + ":" + textSec;
        }
    }
}
