namespace IXRALIX
{
    /// <summary>
    /// 面板层级: the member name is the name of the canvas child the panel is placed under.
    /// </summary>
    public enum panelLevel
    {
        Normal,
        Tips,
        Window
    }

    /// <summary>
    /// 游戏状态: Empty means no round is running.
    /// </summary>
    public enum GameState
    {
        Empty,
        Stop
    }

    /// <summary>
    /// 建筑状态: locking at level 0, then noWork (idle) or work (serving someone).
    /// </summary>
    public enum BuildingState
    {
        locking,
        noWork,
        work
    }

    /// <summary>
    /// 铁路(火箭/车)状态: locking (not unlocked), wait (boarding), run (travelling).
    /// </summary>
    public enum State
    {
        locking,
        wait,
        run
    }

    /// <summary>
    /// 人的阶段: one heads for a ticket gate, two has passed it (security next), three has
    /// passed security.
    /// </summary>
    public enum PeopleState
    {
        one,
        two,
        three
    }

    /// <summary>
    /// 工作人员岗位
    /// </summary>
    public enum WorkerType
    {
        JianPiao,
        AnJian
    }

    /// <summary>
    /// 提示类型: (int)id is the child index of the UI/TipItem prefab, so the order must match it.
    /// </summary>
    public enum TipType
    {
        word,
        biaoQing,
        sld,
        coin,
        bigCoin
    }
}
