/*
 * Scope object for batching plot changes: creating one raises the model's DisableInvalidateCounter
 * and Dispose lowers it. Only the Dispose that brings the counter to zero calls Invalidate, so
 * nested scopes redraw once.
 */
using System;

namespace Intel.NORLAVEX.Common.PlotUtils
{
    public class DisableAutoInvalidate : IDisposable
    {
        private PlotModel Model;

        public DisableAutoInvalidate(PlotModel Model)
        {
            this.Model = Model;
            Model.DisableInvalidateCounter++;
        }

        public void Dispose()
        {
            if (Model.DisableInvalidateCounter > 0)
            {
                Model.DisableInvalidateCounter--;
            }
            if (Model.DisableInvalidateCounter == 0)
            {
                Model.Invalidate();
            }
        }
    }
}
