/*
 * Declares two enums, one for line dash patterns and one for point marker shapes; each starts with
 * None, the zero default value.
 */
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement;
using Intel.NORLAVEX.TTC.Interfaces.ThermalManagement.DPTF;
using Intel.NORLAVEX.TTC.Interfaces.RCNetwork;
using MathNet.Numerics.LinearAlgebra;

namespace Intel.NORLAVEX.TTC.Interfaces
{
    public enum LineStyle { None, Solid, DashDot, LongDashDOtDot}
    public enum ScatterStyle { None, Diamond, Circle, Square}
}
