/*
 * Class attribute holding display hints; DefaultExpanded reads true until it is set, and the
 * nullable property shows whether it was set.
 */
namespace Intel.NORLAVEX.Framework.DocumentModel
{
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class WorkspaceItemDisplayAttribute : System.Attribute
    {
        public bool DefaultExpanded
        {
            get { return DefaultExpandedAttribute ?? true; }
            set { DefaultExpandedAttribute = value; }
        }

        public bool? DefaultExpandedAttribute { get; set; }
    }
}
