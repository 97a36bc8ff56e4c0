/*
 * Builds a grid of auto-sized rows and columns whose count is fixed when it is constructed, then
 * places one bordered text cell for each Add call. Whether a cell is drawn as a header depends
 * only on the row and column where it starts.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Intel.NORLAVEX.Common.Controls
{
    /// <summary>
    /// A grid of text cells with ruled borders. Cells in the first headerRows rows or the first
    /// headerCols columns are shown bold on a grey background.
    /// </summary>
    public class SimpleTable : Grid
    {
        private readonly int mHeaderRows;
        private readonly int mHeaderCols;

        /// <summary>
        /// rows and cols fix the grid size once; a cell placed past them is put by Grid in the last
        /// row or column.
        /// </summary>
        public SimpleTable(int rows, int cols, int headerRows, int headerCols)
        {
            mHeaderRows = headerRows;
            mHeaderCols = headerCols;
            HorizontalAlignment = HorizontalAlignment.Left;
            for (int r = 0; r < rows; r++)
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int c = 0; c < cols; c++)
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        }

        public void Add(string text, int row, int col)
        {
            Add(text, row, col, 1, 1);
        }

        public void Add(string text, int row, int col, int rowSpan, int colSpan)
        {
            // Example: with headerRows 1 and headerCols 1, cells (0,3) and (2,0) are headers and
            // (2,3) is not; a spanning cell is judged only by its top-left position.
            bool header = row < mHeaderRows || col < mHeaderCols;
            // Each cell has a 0.5 border, so two neighbouring cells together draw a rule one unit
            // wide.
            var cell = new Border
            {
                BorderBrush = Brushes.LightGray,
                BorderThickness = new Thickness(0.5),
                Background = header ? new SolidColorBrush(Color.FromArgb(255, 244, 244, 244)) : Brushes.White,
                Child = new TextBlock
                {
                    Text = text,
                    Margin = new Thickness(5),
                    FontWeight = header ? FontWeights.Bold : FontWeights.Normal,
                    HorizontalAlignment = header ? HorizontalAlignment.Center : HorizontalAlignment.Left
                }
            };
            SetRow(cell, row);
            SetColumn(cell, col);
            // The short Add passes spans of 1, which are also Grid's defaults.
            SetRowSpan(cell, rowSpan);
            SetColumnSpan(cell, colSpan);
            Children.Add(cell);
        }
    }
}
