/*
 * Holds estimation settings, the code that applies a fitted linear model to logged CSV data, and
 * an event base for engines. Config and PreSiConfig both take their skin, ambient, filter and
 * period defaults from ConfigBase. DataUtils.Evaluate finds the time, ambient and sensor columns,
 * optionally resamples each one to the model's sampling time, smooths it with SMA or EMA, and
 * combines the sensors through the model's coefficients into one estimated series. A missing
 * column or a sampling time of zero or less makes Evaluate print a message and return null.
 * EngineBase lets subclasses raise progress and completion events to subscribers.
 */
using Intel.NORLAVEX.Common.Utilities;

using System;
using System.Collections.Generic;
using System.Linq;

//////////////////////////////////////////////////////////////////////////////////
namespace Intel.NORLAVEX.PTherm.Model
{
  //////////////////////////////////////////////////////////////////////////////////
  public class Config : ConfigBase
  {
    public Config() : base()
    {
      // Both column indexes start at -1, the same value that the IndexOf lookups in this file
      // treat as not found.
      InputDir = "";
      AmbColumn = -1;
      TimeColumn = -1;
      Hotspots = new List<uint>();
      AmbSensors = new List<uint>();
      SkinSensors = new List<uint>();
      AmbSensors = new List<uint>();
    }

    public string InputDir { get; set; }
    public int AmbColumn { get; set; }
    public int TimeColumn { get; set; }
    public List<uint> Hotspots { get; set; }
    public List<uint> AmbSensors { get; set; }
    public List<uint> SkinSensors { get; set; }

  }

  public class PreSiConfig : ConfigBase
  {
    public PreSiConfig()
    {

    }

    public Intel.NORLAVEX.TTC.Interfaces.Characterization.ITransientCharacterization Platform { get; set; }
    public string DataDirectory { get; set; }
  }

  //////////////////////////////////////////////////////////////////////////////////
  public class ConfigBase
  {
    //////////////////////////////////////////////////////////////////////////////////
    protected ConfigBase()
    {
      Hotspots2 = new List<string>();
      SkinSensors2 = new List<string>();
      AmbSensors2 = new List<string>();
      DoSkin = false;
      DoAmbient = false;
      // Both sensor periods default to 30 and the steady period to 10; the skin side defaults to
      // the single-sensor method and the ambient side to the multiple-sensor method, both with
      // recursive filtering.
      SkinSensorPeriod = 30;
      AmbSensorPeriod = 30;
      SkinSolutionMethod = SolutionMethod.SINGLE;
      AmbSolutionMethod = SolutionMethod.MULTIPLE;
      SkinFilterType = FilterType.RECURSIVE;
      AmbFilterType = FilterType.RECURSIVE;
      ReferenceAmbient = 25.0f;
      SteadyPeriod = 10;
      KFoldEvalSteady = true;
      KFoldEvalFull = false;
      DynamicEstimation = false;
    }

    //////////////////////////////////////////////////////////////////////////////////
    // Input data
    public bool DoSkin { get; set; }
    public bool DoAmbient { get; set; }
    public List<string> Hotspots2 { get; set; }
    public List<string> SkinSensors2 { get; set; }
    public List<string> AmbSensors2 { get; set; }

    public SolutionMethod SkinSolutionMethod { get; set; }
    public SolutionMethod AmbSolutionMethod { get; set; }
    public uint SkinSensorPeriod { get; set; }
    public uint AmbSensorPeriod { get; set; }
    public FilterType SkinFilterType { get; set; }
    public FilterType AmbFilterType { get; set; }
    public float ReferenceAmbient { get; set; }
    public uint SteadyPeriod { get; set; }
    public bool KFoldEvalSteady { get; set; }
    public bool KFoldEvalFull { get; set; }
    public bool DynamicEstimation { get; set; }
  }

  //////////////////////////////////////////////////////////////////////////////////
  public static class DataUtils
  {
    /// <summary>
    /// Pairs the time axis (X) with the estimated values (Y); Evaluate fills both arrays with the
    /// same length.
    /// </summary>
    public class VectorPair
    {
      public double[] X;
      public double[] Y;
    }

    /// <summary>
    /// Returns null when the model lists no sensors, because the result is created only when the
    /// first sensor is processed.
    /// </summary>
    public static VectorPair Evaluate(CSVFileData data, string time_col, string amb_col, LinearModel model)
    {
      VectorPair res = null;

      // Find index of the time axis and slave columns in the data
      int i_time = data.IndexOf(time_col);
      if (i_time < 0)
      {
        Console.WriteLine("Couldn't find time column \"" + time_col + "\" in the data");
        return null;
      }

      List<double> t_amb = null;

      // Get ambient values and subtract reference
      if (model.SolutionMethod == SolutionMethod.SINGLE)
      {
        // Only the single method reads an ambient column; a null or empty name counts as not
        // found.
        int i_amb = string.IsNullOrEmpty(amb_col) ? -1 : data.IndexOf(amb_col);
        if (i_amb < 0)
        {
          Console.WriteLine("Couldn't find ambient column \"" + amb_col + "\" in the data");
          return null;
        }

        if (model.Filter != FilterType.NONE)
        {
          if (model.SamplingTime <= 0)
          {
            Console.WriteLine("Incorrect sampling time for RC filter: " + model.SamplingTime);
            return null;
          }

          List<double> dummy_time;
          // Ambient uses the same time column and period as the sensors, so its resampled series
          // has the same length; the resampled times themselves are discarded.
          Resample(data.GetColumn(i_time), data.GetColumn(i_amb), model.SamplingTime, out dummy_time, out t_amb);
        }
        else
        {
          t_amb = data.GetColumn(i_amb);
        }

        // Ambient is shifted by the reference: with a reference of 25, a reading of 30 becomes 5.
        double ref_amb = model.AmbientRef;
        for (int i = 0; i < t_amb.Count; ++i)
          t_amb[i] -= ref_amb;
      }

      // Calculate the temperature reading of the predicted sensor according to the model
      foreach (var s in model.Sensors)
      {
        // Locate this sensor data
        int i_sensor = data.IndexOf(s.Name);
        if (i_sensor < 0)
        {
          Console.WriteLine("Coulnd't find sensor \"" + s.Name + "\" in the data");
          return null;
        }

        // Resample and align (if required)
        List<double> t, x;
        if (model.Filter != FilterType.NONE)
        {
          if (model.SamplingTime <= 0)
          {
            Console.WriteLine("Incorrect sampling time for RC filter: " + model.SamplingTime);
            return null;
          }

          Resample(data.GetColumn(i_time), data.GetColumn(i_sensor), model.SamplingTime, out t, out x);
        }
        else
        {
          t = data.GetColumn(i_time);
          x = data.GetColumn(i_sensor);
        }

        // The first sensor fixes the output time axis and zero-fills Y; every later sensor must
        // yield the same number of samples, or Evaluate returns null.
        if (res == null)
        {
          res = new VectorPair();
          res.X = t.ToArray();
          res.Y = Enumerable.Repeat(0.0, t.Count).ToArray();
        }
        else if (res.X.Length != t.Count)
        {
          Console.WriteLine("Internal error: X axis mismatch in resample");
          return null;
        }

        // Apply LPF to align different sensors
        if (model.Filter == FilterType.RECURSIVE)
        {
          // Each sensor carries its own smoothing setting, LPF for EMA and a window for SMA, so
          // sensors with different response speeds can be aligned before they are combined.
          x = EMA(x, s.LPF);
        }
        else if (model.Filter == FilterType.SMA)
        {
          x = SMA(x, s.SMA);
        }

        // Calculate estimation
        if (model.SolutionMethod == SolutionMethod.MULTIPLE)
        {
          // Multiple method: Y is the sum of coefficient times smoothed reading over all sensors,
          // with no intercept or ambient term.
          double a = s.Coeff;
          for (int i = 0; i < x.Count; ++i)
            res.Y[i] += a * x[i];
        }
        else if (model.SolutionMethod == SolutionMethod.SINGLE)
        {
          double a = s.Coeff;
          double b = model.Intercept;

          for (int i = 0; i < x.Count; ++i)
          {
            double t_a = (t_amb != null) ? t_amb[i] : 0.0;
            // Single method: Y = a*(x - amb) + b + amb, using the shifted ambient; for a = 0.8, x
            // = 45, amb = 5 and b = 2 this gives 0.8*40 + 2 + 5 = 39. Y is assigned rather than
            // added, so each sensor overwrites what the previous one wrote.
            res.Y[i] = a * (x[i] - t_a) + b + t_a;
          }
        }
      }

      return res;

    }

    /// <summary>
    /// Resamples to a fixed period starting at the first timestamp, interpolating linearly between
    /// neighbouring samples; timeCol must be non-empty and increasing. Example: times 0,1,2,3 with
    /// values 0,10,20,30 and period 1.5 give times 0,1.5,3 and values 0,15,30. No tick is produced
    /// past the last original time.
    /// </summary>
    public static void Resample(List<double> timeCol, List<double> resCol, double newPeriod, out List<double> newTimeCol, out List<double> newResCol)
    {
      newTimeCol = new List<double>();
      newResCol = new List<double>();

      // A new tick within 1e-6 of an original timestamp takes that sample directly instead of
      // interpolating.
      double EPS = 0.000001;
      // Write first ticks
      newTimeCol.Add(timeCol[0]);
      newResCol.Add(resCol[0]);

      double newTick = newTimeCol[0] + newPeriod;

      int i = 1;
      while (i < timeCol.Count)
      {
        // new tick is greater than or equal to current tick of original data
        if (timeCol[i] < newTick)
        {
          ++i;
        }
        else if (Math.Abs(newTick - timeCol[i]) < EPS)
        {
          // new tick is equal to !i
          newTimeCol.Add(timeCol[i]);
          newResCol.Add(resCol[i]);
          newTick += newPeriod;

          ++i;
        }
        else
        {
          // new tick is greater than !i
          double dt1 = timeCol[(i - 1)];
          double dt2 = timeCol[(i)];
          // Fraction of the way from sample i-1 to sample i; i is not advanced here, so several
          // new ticks can fall inside one original interval.
          double x = ((newTick - dt1) / (dt2 - dt1));
          double newRes = (1 - x) * resCol[(i - 1)] + x * resCol[(i)];


          newTimeCol.Add(newTick);
          newResCol.Add(newRes);

          newTick += newPeriod;

          continue;
        }
      }

    }

    //---------------------------------------------------------------------------
    // window is taken to the past
    public static List<double> SMA(List<double> values, int window)
    {
      // A window below 2, or fewer than two values, returns an unchanged copy.
      if (window < 2 || values.Count < 2) return new List<double>(values);      // Nothing to do

      var res = new List<double>(values);

      // Simple moving average
      double s = res[0];
      // Running sum that adds the newest value and drops the one a full window back, with the
      // first value filling any history before the series starts; for window 3 and values 3,6,9,12
      // the result is 3,4,6,9.
      for (int t = 1; t < values.Count; ++t)
      {
        int t0 = t-window;
        if (t0 < 0) t0 = 0;
        s += (values[t] - values[t0])/window;
        res[t] = s;
      }

      return res;
    }

    //---------------------------------------------------------------------------
    public static List<double> EMA(List<double> values, double coeff)
    {
      // Exponential moving average (aka recursive, aka RC)
      var res = new List<double>(values);
      // Each output blends the new input with the previous output: coeff 0.5 on 0,10,10 gives
      // 0,5,7.5, and coeff 1 returns the input unchanged.
      for (int t = 1; t < values.Count; ++t)
        res[t] = coeff*res[t] + (1 - coeff)*res[t - 1];

      return res;
    }

  }

  //////////////////////////////////////////////////////////////////////////////////
  public class EngineBase
  {
    public event ProgressHandler Progress;
    public event RunHandler Finished;

    protected EngineBase()
    {
    }

    /// <summary>
    /// Removes every subscriber from both events, so a reused engine does not notify earlier
    /// listeners.
    /// </summary>
    protected void ResetEvents()
    {
      Progress = null;
      Finished = null;
    }

    protected void OnProgress(double value, string message)
    {
      // Each event is raised only when it has a subscriber, so calling these helpers with none
      // attached does nothing.
      if (Progress != null)
        Progress(this, value, message);
    }

    protected void OnFinished(bool status, Results results)
    {
      if (Finished != null)
        Finished(this, status, results);
    }

    public delegate void ProgressHandler(object sender, double progress, string message);
    public delegate void RunHandler(object sender, bool status, Results results);
  }
}
//////////////////////////////////////////////////////////////////////////////////
