/*
 * Seven chart series kinds, Area through Scatter, with implicit values 0 to 6.
 */
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Resources;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.Common.Models
{
    public enum ObservableSeriesType
    {
        Area,
        Bar,
        Bubble,
        Column,
        Line,
        Pie,
        Scatter,

    }
}
