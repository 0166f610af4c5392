namespace SydaTia.Controls
{
    /// <summary>
    /// A control hosted by a window; the host calls Init() to load its data before showing it
    /// </summary>
    public interface IControlBase
    {
        void Init();
    }
}
