/*
 * Holds a named power profile use case and its list of use case sources, and raises NameChanged
 * only when the name actually changes. Equality and hashing depend on the name alone. The copy
 * constructor rebuilds each source through UseCaseSource's copy constructor.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    public class PowerProfileUseCase : IPowerProfileUseCase
    {
        public event PropertyChangedEventHandler NameChanged;

        [XmlIgnore]
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                // Assigning the same value raises no event.
                if (_name != value)
                {
                    _name = value;

                    if (NameChanged != null)
                    {
                        NameChanged(this, new PropertyChangedEventArgs("Name"));
                    }
                }
            }
        }

        /// <summary>
        /// Left out of XML, so a deserialized instance always has IsDutyCycle false.
        /// </summary>
        [XmlIgnore]
        public bool IsDutyCycle { get; set; }
        public List<UseCaseSource> UseCaseSources { get; set; }

        public PowerProfileUseCase()
        {
        }

        public PowerProfileUseCase(IPowerProfileUseCase other)
        {
            Name = other.Name;
            IsDutyCycle = other.IsDutyCycle;
            // When the source's UseCaseSources is null, GetUseCaseSources returns an empty list,
            // so the copy gets an empty, non-null list.
            UseCaseSources = other.GetUseCaseSources().Select(ucs => new UseCaseSource(ucs)).ToList();
        }

        public List<IUseCaseSource> GetUseCaseSources()
        {
            if (UseCaseSources == null)
            {
                return new List<IUseCaseSource>();
            }
            // A new list is built on every call, so adding to or removing from the result leaves
            // UseCaseSources unchanged.
            return UseCaseSources.Select(source => (IUseCaseSource)source).ToList();
        }

        public override string ToString()
        {
            return Name;
        }

        protected bool Equals(PowerProfileUseCase other)
        {
            // Names are compared ordinally and case-sensitively, and two null names count as
            // equal.
            return string.Equals(_name, other._name);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so a derived instance never equals a base
            // instance with the same name.
            if (obj.GetType() != GetType()) return false;
            return Equals((PowerProfileUseCase)obj);
        }

        public override int GetHashCode()
        {
            // A null name hashes to 0, which matches Equals treating null names as equal.
            return _name == null ? 0 : _name.GetHashCode();
        }
    }
}
