using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// Button showing an icon or text given as Content
    /// </summary>
    public class IconButton : Button
    {
    }
}
