/*
 * Maps each menu region to the controls a provider contributes there; being a plain Dictionary,
 * each region holds one group of controls.
 */
using System.Collections.Generic;

using Intel.NORLAVEX.Common.Extensions;
using System.Windows;
using System.Collections;

namespace Intel.NORLAVEX.Framework
{
    public class MenuContainer : Dictionary<MenuRegions, IEnumerable<System.Windows.Controls.Control>> 
    {
        #region Constructors
        public MenuContainer()
            : base()
        {
        } 
        #endregion
    }
}
