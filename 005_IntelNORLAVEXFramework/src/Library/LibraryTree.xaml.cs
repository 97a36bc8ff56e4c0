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
        /// Tree items bind Children and Name, so the data context must expose Children and each
        /// item a Name.
        /// </summary>
        public LibraryTree()
        {
            InitializeComponent();
        }
    }
}
