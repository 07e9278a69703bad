namespace IXRALIX
{
    /// <summary>
    /// 音效索引, as AudioHandle numbers its clips.
    /// </summary>
    public static class AudioConst
    {
        public const int btn = 0;   //按钮
        public const int upLv = 3;  //升级
        public const int tips = 4;  //提示(金币不足)
    }
}
