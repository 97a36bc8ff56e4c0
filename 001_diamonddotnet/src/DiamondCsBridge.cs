/*
 * Wraps a native Diamond object in a disposable .NET class: the constructor allocates 56 bytes of
 * native memory and passes them to Module1.aef to get the object pointer, and explicit disposal
 * calls aeo.
 */
using System;
using System.Runtime.InteropServices;

namespace diamond_dotnet
{
    public partial class DiamondCsBridge : IDisposable
    {
        unsafe Diamond_NS.Diamond* diamondCpp;
        public unsafe DiamondCsBridge()
        {
            diamondCpp = null;
            try
            {
                Diamond_NS.Diamond* nativeObject;
                // If this allocation returns null, the object pointer stays null and aef is never
                // called.
                Diamond_NS.Diamond* memory = (Diamond_NS.Diamond*)Module1.@new(56ul);

                bool LoadSucceeded = false;
                try
                {
                    if (memory != null)
                    {
                        nativeObject = Module1.aef(memory);
                    }
                    else
                    {
                        nativeObject = null;
                    }
                    // This is set only after aef returns, so the finally block frees the memory
                    // only when aef throws.
                    LoadSucceeded = true;
                }
                finally
                {
                    if (!LoadSucceeded)
                    {
                        Module1.delete((void*)memory);
                    }
                }
                // Any exception is swallowed, which leaves diamondCpp null.
                diamondCpp = nativeObject;
            }
            catch (Exception)
            {
            }
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool @explicit)
        {
            if (@explicit)
            {
                // aeo runs only when Dispose is called explicitly; a false argument does nothing.
                aeo();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
