/*
 * Holds one parsed profile row: its time, its ambient temperature and one value per named source,
 * with lookup, update and copy helpers.
 */
using System.Collections.Generic;
using System.Linq;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;

namespace Intel.NORLAVEX.TTC.Models.PowerProfile
{
	public class PowerProfileRow : IPowerProfileRow
	{

		private Dictionary<string, double> _sourceValues = new Dictionary<string, double>();

		public double Time { get; set; }
		public double AmbientTemperature { get; set; }

		public List<string> Sources { get { return _sourceValues.Keys.ToList(); } }

		/// <summary>
		/// A name already present keeps its first value; later adds for that name are ignored.
		/// </summary>
		public void AddSourceValue(string source, double value)
		{
			if(!_sourceValues.ContainsKey(source))
			{
				_sourceValues.Add(source, value);
			}
		}
		public double? GetSourceValue(string source)
		{
			if(!_sourceValues.ContainsKey(source))
			{
				return null;
			}
			return _sourceValues[source];
		}
		/// <summary>
		/// The copy gets its own dictionary, so setting values on it leaves this row unchanged.
		/// </summary>
		public IPowerProfileRow Copy()
		{
			PowerProfileRow row = new PowerProfileRow()
			{
				Time = Time,
				AmbientTemperature = AmbientTemperature,
				_sourceValues = new Dictionary<string, double>(_sourceValues)
			};
			return row;
		}

		/// <summary>
		/// Only updates names that already exist; an unknown name is ignored rather than added.
		/// </summary>
		public void SetSourceValue(string source, double value)
		{
			if(_sourceValues.ContainsKey(source))
			{
				_sourceValues[source] = value;
			}
		}
	}

}
