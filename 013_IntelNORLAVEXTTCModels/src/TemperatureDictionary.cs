/*
 * Stores temperature arrays in three nested levels keyed by trace type, trace name and source
 * name, and each stored array is expected to hold exactly the size given to the constructor.
 * Setters create missing levels on demand through EnsureTraceNameExists and
 * EnsureSourceNameExists. Getters create them only when makeNew is true and otherwise expect the
 * keys to exist already. The iterator methods return the live key collections, so the dictionary
 * must not change while they are being enumerated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces;

namespace Intel.NORLAVEX.TTC.Models
{
    public class TemperatureDictionary : ITemperatureDictionary
    {
        private Dictionary<TransientTraceType, Dictionary<String, Dictionary<String, double[]>>> _data;
        private readonly int _arraySize;

        public TemperatureDictionary(int arraySize)
        {
            _arraySize = arraySize;
            _data = new Dictionary<TransientTraceType, Dictionary<string, Dictionary<string, double[]>>>();
        }

        public int GetArraySize()
        {
            return _arraySize;
        }

        public double GetFirstValue(TransientTraceType traceType, String traceName, String sourceName, bool makeNew = false)
        {
            return GetValues(traceType, traceName, sourceName, makeNew)[0];
        }

        public double[] GetValues(TransientTraceType traceType, String traceName, String sourceName, bool makeNew = false)
        {
            // Without makeNew, a missing key at any level throws KeyNotFoundException; with it, a
            // missing source gets a zero-filled array of the configured size.
            if (makeNew)
            {
                EnsureSourceNameExists(traceType, traceName, sourceName);
            }
            return _data[traceType][traceName][sourceName];
        }

        public void SetValues(TransientTraceType traceType, string traceName, String sourceName, double[] values)
        {
            if (values.Length != _arraySize)
            {
                throw new InvalidDataException(
                    String.Format("Incorrect array size (expected {0}, got {1})", _arraySize, values.Length));
            }
            EnsureSourceNameExists(traceType, traceName, sourceName);
            // Stores the caller's array itself, not a copy, so later changes to that array show
            // through.
            _data[traceType][traceName][sourceName] = values;
        }

        public void SetFirstValue(TransientTraceType traceType, String traceName, String sourceName, double value)
        {
            EnsureSourceNameExists(traceType, traceName, sourceName);
            // A new source starts as all zeros, so only index 0 is set here; with an array size of
            // 0 this indexing throws.
            _data[traceType][traceName][sourceName][0] = value;
        }

        public void SetValuesForTrace(TransientTraceType traceType, String traceName, Dictionary<String, double[]> values)
        {
            // All arrays are checked before anything is stored, so a size mismatch leaves the
            // dictionary unchanged.
            foreach (var kvp in values.Where(kvp => kvp.Value.Length != _arraySize))
            {
                throw new InvalidDataException(
                    String.Format("Incorrect array size for {0} (expected {1}, got {2})", kvp.Key, _arraySize, kvp.Value.Length));
            }
            EnsureTraceNameExists(traceType, traceName);
            // Replaces the trace's whole source map with the caller's dictionary, dropping any
            // sources stored before; the ensure call only makes sure the trace-type level exists.
            _data[traceType][traceName] = values;
        }

        /* Iterator methods */

        public IEnumerable<TransientTraceType> GetTraceTypes()
        {
            return _data.Keys;
        }

        public IEnumerable<String> GetTraceNames(TransientTraceType traceType)
        {
            return _data[traceType].Keys;
        }

        public IEnumerable<String> GetSourceNames(TransientTraceType traceType, String traceName)
        {
            return _data[traceType][traceName].Keys;
        }

        /* Internal helper methods */

        private void EnsureTraceNameExists(TransientTraceType traceType, string traceName)
        {
            if (!_data.ContainsKey(traceType))
            {
                _data[traceType] = new Dictionary<string, Dictionary<string, double[]>>();
            }
            if (!_data[traceType].ContainsKey(traceName))
            {
                _data[traceType][traceName] = new Dictionary<string, double[]>();
            }
        }

        private void EnsureSourceNameExists(TransientTraceType traceType, String traceName, String sourceName)
        {
            EnsureTraceNameExists(traceType, traceName);
            if (!_data[traceType][traceName].ContainsKey(sourceName))
            {
                _data[traceType][traceName][sourceName] = new double[_arraySize];
            }
        }
    }
}
