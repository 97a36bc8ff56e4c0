/*
 * Holds one fitted linear model: a named set of per-sensor terms plus model-wide settings. Each
 * sensor's linear coefficient, low-pass filter value and moving-average length sit together in one
 * SensorCoeff entry. The Set methods find the entry by name, adding it on first use, so values for
 * one sensor can be set in any order.
 */
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;

namespace Intel.NORLAVEX.PTherm.Model {
  public class LinearModel {
    public string Name { get; set; }
    public class SensorCoeff {
      public string Name { get; set; }
      public double Coeff { get; set; }
      public double LPF { get; set; }
      public int SMA { get; set; }
      public SensorCoeff() { }
    }
    public List<SensorCoeff> Sensors { get; set; }
    public LinearModel() {
      Sensors = new List<SensorCoeff>();
    }

    //
    // encoded data
    // 
    public SolutionMethod SolutionMethod;
    public FilterType Filter;
    public double SamplingTime;
    public double Intercept;
    public double AmbientRef;

    public void SetCoeff(string name, double value) {
      GetSensor(name).Coeff = value;
    }
    public void SetLPF(string name, double value) {
      GetSensor(name).LPF = value;
    }
    public void SetSMA(string name, int value) {
      GetSensor(name).SMA = value;
    }

    /// <summary>
    /// Uses a linear search by exact, case-sensitive name. A missing sensor is appended with zeroed
    /// values and returned, so the caller's setter then fills in the one field it owns.
    /// </summary>
    protected SensorCoeff GetSensor(string name) {
      SensorCoeff item = Sensors.Find(x => x.Name == name);
      if (item == null) {
        item = new SensorCoeff();
        item.Name = name;
        Sensors.Add(item);
      }
      return item;
    }
  }
}
