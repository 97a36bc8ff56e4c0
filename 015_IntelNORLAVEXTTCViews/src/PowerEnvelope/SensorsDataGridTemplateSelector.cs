using System.Windows;
using System.Windows.Controls;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.TTC.Views.PowerEnvelope
{
    /// <summary>
    /// Class to distinguish the new row DataGridRow from all other DataGridRows in the SensorsDataGrid.
    /// Applied to the row in the XAML.
    /// </summary>
    public class SensorsDataGridTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NewSensorRowTemplate
        {
            get;
            set;
        }

        public DataTemplate DefaultSensorRowTemplate
        {
            get;
            set;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The cell's container is walked up to its owning DataGridRow.
            DataGridRow dataGridRow = WPFUtils.FindAncestor<DataGridRow>(container);

            if (dataGridRow == null)
            {
                // Outside a DataGridRow, selection falls back to the base behaviour.
                return base.SelectTemplate(item, container);
            }

            // The placeholder row for adding items gets the sensor ComboBox; every real row gets
            // the delete template.
            if (dataGridRow.IsNewItem)
            {
                return NewSensorRowTemplate;
            }

            return DefaultSensorRowTemplate;
        }
    }
}
