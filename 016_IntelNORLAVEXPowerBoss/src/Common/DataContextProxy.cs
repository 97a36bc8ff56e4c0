using System.Windows;

namespace Intel.NORLAVEX.PowerBoss.Common
{
    // A Freezable class enables to bypass the Visual Tree for the Data Context in a Binding.
    public class DataContextProxy : System.Windows.Freezable
    {
        /// <summary>
        /// Registered without metadata, so Data has no default value and no change callback;
        /// bindings read whatever was last set.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
        "Data", typeof(object), typeof(DataContextProxy));

        /// <summary>
        /// Freezable requires this override so WPF can clone the proxy; returning a fresh instance
        /// keeps clones of the same type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new DataContextProxy();
        }

        public object Data
        {
            get { return (object)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
