/*
 * Shows the wait cursor for the lifetime of a using block: construction saves Mouse.OverrideCursor
 * and replaces it, and Dispose restores the saved value.
 */
using System;
using System.Windows.Input;

namespace Intel.NORLAVEX.Common.Utilities
{
    public class WaitCursor : IDisposable
    {
        private Cursor mPrevCursor; // to store the prev cursor


        public WaitCursor()
        {
            this.mPrevCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = mPrevCursor;
        }
    }
}
