/*
 * Enumerations that select the smoothing filter and the model form DataUtils.Evaluate applies.
 */
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.PTherm.Model;


namespace Intel.NORLAVEX.PTherm.Model
{
  public enum FilterType
  {
    NONE = 0,
    SMA = 1,
    RECURSIVE = 2
  }

  public enum SolutionMethod
  {
    SINGLE = 0,
    MULTIPLE = 1
  }
}
