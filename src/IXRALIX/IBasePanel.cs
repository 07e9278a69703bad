namespace IXRALIX
{
    /// <summary>
    /// Marks a UI panel. BasePanel implements it; nothing calls through it.
    /// </summary>
    public interface IBasePanel
    {
    }
}
