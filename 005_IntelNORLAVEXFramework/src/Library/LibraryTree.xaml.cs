using System.Windows.Controls;
using System.Windows;

namespace Intel.NORLAVEX.Framework.Library
{
    /// <summary>
    /// Interaction logic for LibraryTree.xaml
    /// </summary>
    public partial class LibraryTree : TreeView
    {
        /// <summary>
        /// The tree binds Libraries and its items Children, Name, IsSelected and IsExpanded, so the
        /// data context must expose Libraries and each item those members.
        /// </summary>
        public LibraryTree()
        {
            InitializeComponent();
        }
    }
}
