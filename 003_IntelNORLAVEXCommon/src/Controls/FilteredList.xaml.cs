using System;
using System.Collections;
using System.Windows.Controls;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.Common.Controls
{
    /// <summary>
    /// A list box with a filter box above it. Only items whose text matches the filter are shown;
    /// StringConveter gives an item's text (by default the text of strings and text elements).
    /// </summary>
    public partial class FilteredList : ListBox
    {
        private readonly SimpleFilter mFilter = new SimpleFilter();
        private Func<object, string> mStringConverter;

        public Func<object, string> StringConveter
        {
            get { return mStringConverter; }
            set
            {
                mStringConverter = value;
                mFilter.Converter = (value != null) ? new SimpleFilter.ConverterType(value) : WPFUtils.GetTextFrom;
            }
        }

        public FilteredList()
        {
            InitializeComponent();
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            Items.Filter = mFilter.IsMatch;
        }

        private void OnFilterChanged(object sender, TextChangedEventArgs e)
        {
            mFilter.Filter = ((TextBox)sender).Text;
            Items.Filter = mFilter.IsMatch;
        }
    }
}
