/*
 * Pairs a name with a numeric value; ToString returns only the Name, and the copy constructor
 * accepts any ISourceOption.
 */
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    public class SourceOption : ISourceOption
    {
        public string Name { get; set; }

        public double Value { get; set; }

        public SourceOption()
        {
            
        }

        public SourceOption(ISourceOption other)
        {
            Name = other.Name;
            Value = other.Value;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
