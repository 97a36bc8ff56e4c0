using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using Intel.NORLAVEX.Framework;

namespace Intel.NORLAVEX
{
    /// <summary>
    /// The Welcome page: the activities the modules registered, by priority within each category,
    /// a category placed by its first activity. A new instance each time the page is opened, as a
    /// closed page's view stays the content of its old tab.
    /// </summary>
    [Export(typeof(WelcomeView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class WelcomeView : UserControl
    {
        [ImportingConstructor]
        public WelcomeView(IActivityManager activities)
        {
            InitializeComponent();

            DataContext = activities.Activities
                .OrderBy(x => x.Priority)
                .GroupBy(x => x.Category, (category, items) => new { Category = category, Activities = items.ToList() })
                .ToList();
        }
    }
}
