// Stand-in for the MATLAB runtime's MWArray assembly (MathWorks.MATLAB.NET.Arrays), which no registry serves.
// The array types hold the .NET values they are built from.
using System;

namespace MathWorks.MATLAB.NET.Arrays
{
    public abstract class MWArray : IDisposable
    {
        /// <summary>The value this array holds, as a .NET array or object.</summary>
        public abstract Array ToArray();

        public void Dispose() { }
    }

    public class MWCharArray : MWArray
    {
        public MWCharArray(string value) { Value = value; }

        public string Value { get; private set; }

        public override Array ToArray() { return Value.ToCharArray(); }

        public override string ToString() { return Value; }
    }

    public class MWObjectArray : MWArray
    {
        public MWObjectArray(object value) { Value = value; }

        public object Value { get; private set; }

        public override Array ToArray() { return new[] { Value }; }
    }

    public class MWNumericArray : MWArray
    {
        private readonly Array _value;

        public MWNumericArray(double[,] value) { _value = value; }

        public MWNumericArray(int value) { _value = new double[,] { { value } }; }

        /// <summary>An array of any rank, as the runtime's functions return them.</summary>
        internal MWNumericArray(Array value) { _value = value; }

        public override Array ToArray() { return _value; }
    }
}
