namespace Intel.NORLAVEX.Common.Behaviors {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;

    /// <summary>
    /// Class that scrolls the contents of a textbox to the end.
    /// </summary>
    public class ScrollToEndBehavior : Behavior<TextBox> {
        /// <summary>
        /// The textbox.
        /// </summary>
        private TextBox _textBox;

        /// <summary>
        /// Called before the behavior will be attached to the AssociatedObject.
        /// </summary>
        protected override void OnAttached() {
            base.OnAttached();

            // AssociatedObject is kept so OnDetaching unsubscribes from the same textbox it
            // subscribed to.
            this._textBox = this.AssociatedObject;

            if (this._textBox == null) {
                return;
            }

            // TextChanged follows new text; Loaded and SizeChanged repeat the scroll once layout
            // sets or changes the visible width.
            this._textBox.Loaded += this.OnScrollToEnd;
            this._textBox.TextChanged += this.OnScrollToEnd;
            this._textBox.SizeChanged += this.OnScrollToEnd;
        }

        /// <summary>
        /// Called after the behavior are detached from its AssociatedObject.
        /// </summary>
        protected override void OnDetaching() {
            base.OnDetaching();

            if (this._textBox == null) {
                return;
            }

            this._textBox.Loaded -= this.OnScrollToEnd;
            this._textBox.TextChanged -= this.OnScrollToEnd;
            this._textBox.SizeChanged -= this.OnScrollToEnd;
        }

        /// <summary>
        /// Scrolls to the end.
        /// </summary>
        private void OnScrollToEnd(object sender, RoutedEventArgs routedEventArgs) {
            // While focused, the user's caret placement and editing are left alone.
            if (this._textBox.IsFocused) {
                return;
            }

            this._textBox.CaretIndex = this._textBox.Text.Length;
            var rect = this._textBox.GetRectFromCharacterIndex(this._textBox.CaretIndex);
            // Only the horizontal offset changes, to the right edge of the last character; the
            // vertical scroll position is not touched.
            this._textBox.ScrollToHorizontalOffset(rect.Right);
        }
    }
}
