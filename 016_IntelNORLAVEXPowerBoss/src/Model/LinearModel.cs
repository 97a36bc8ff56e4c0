/*
 * Holds a linear model: a named list of per-sensor settings plus intercept, ambient reference,
 * sampling time, solution method and filter type. SetCoeff, SetLPF and SetSMA each look up a
 * sensor by exact name through GetSensor. When the name is missing, GetSensor creates the sensor
 * and appends it, so setting one value for a new name also registers that sensor with 0 for its
 * other two settings.
 */
using System;
using System.Collections.Generic;

namespace Intel.NORLAVEX.PowerBoss.Model
{
    public class LinearModel
    {
        public String Name { get; set; }
        public List<SensorCoeff> Sensors { get; set; }

        public LinearModel()
        {
            Sensors = new List<SensorCoeff>();
        }

        public SolutionMethod SolutionMethod;
        public FilterType Filter;

        public double SamplingTime;

        public double Intercept;
        public double AmbientRef;

        public void SetCoeff(String name, double value)
        {
            GetSensor(name).Coeff = value;
        }
        public void SetLPF(String name, double value)
        {
            GetSensor(name).LPF = value;
        }
        public void SetSMA(String name, int value)
        {
            GetSensor(name).SMA = value;
        }

        protected SensorCoeff GetSensor(string name)
        {
            // Find returns the first match; if the list holds duplicate names, only the first of
            // them is updated through these methods.
            SensorCoeff c = Sensors.Find(x => x.Name == name);
            if (c == null)
            {
                c = new SensorCoeff();
                c.Name = name;
                Sensors.Add(c);
            }
            return c;
        }

        public class SensorCoeff
        {
            public string Name { get; set; }
            public double Coeff { get; set; }
            public double LPF { get; set; }
            public int SMA { get; set; }

        }
    }

}
