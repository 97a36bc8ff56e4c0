using System.Windows.Controls;

namespace Intel.NORLAVEX.Common.Controls
{
    /// <summary>
    /// A button whose content is an image, given as its Content.
    /// </summary>
    public class ImageButton : Button
    {
    }
}
