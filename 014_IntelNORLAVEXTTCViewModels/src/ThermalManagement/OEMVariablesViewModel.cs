/*
 * Declares a delegate type whose handlers receive the sending object and an ObjectRenamedEventArgs
 * carrying the rename details.
 */
using System.Windows;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Models.ThermalManagement;

namespace Intel.NORLAVEX.TTC.ViewModels.ThermalManagement
{
    public delegate void NameChangedEventHandler(object sender, ObjectRenamedEventArgs args);
}
