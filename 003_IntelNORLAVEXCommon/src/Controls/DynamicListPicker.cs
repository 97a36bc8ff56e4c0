using System.Windows.Controls;

namespace Intel.NORLAVEX.Common.Controls
{
    /// <summary>
    /// Picks one item of a list that may change while it is shown (bind ItemsSource and
    /// SelectedItem).
    /// </summary>
    public class DynamicListPicker : ListBox
    {
    }
}
