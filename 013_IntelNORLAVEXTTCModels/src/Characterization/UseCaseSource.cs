using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Enums;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    /// <summary>
    /// One power source of a use case. Its value is either fixed, a range, or a set of options, as
    /// decided by GetEditMode.
    /// </summary>
    public class UseCaseSource : IUseCaseSource
    {
        /// <summary>
        /// The name of the source represented by this object.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Whether this is a fluffy parameter
        /// </summary>
        [XmlIgnore]
        public bool IsDutyCycle { get; set; }

        /// <summary>
        /// The value assigned to the source.
        /// </summary>
        public double? Value { get; set; }

        /// <summary>
        /// The upper limit of the range the source runs in
        /// </summary>
        public double? UpperLimit { get; set; }

        /// <summary>
        /// The lower limit of the range the source runs in
        /// </summary>
        public double? LowerLimit { get; set; }

        /// <summary>
        /// List of options the source can run in
        /// </summary>
        public List<SourceOption> Options { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public UseCaseSource()
        {
            // The parameterless constructor is also the one XmlSerializer uses, so Options starts
            // empty rather than null.
            Options = new List<SourceOption>();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">The UseCaseSource object to copy</param>
        public UseCaseSource(IUseCaseSource other)
        {
            // IsDutyCycle is copied here, even though it is not serialized and is lost on a save
            // and load.
            this.Name = other.Name;
            this.IsDutyCycle = other.IsDutyCycle;
            this.Value = other.Value;
            this.UpperLimit = other.UpperLimit;
            this.LowerLimit = other.LowerLimit;
            // Each option is copied, so editing the copy's options does not touch the source
            // object.
            this.Options = other.GetOptions().Select(so => new SourceOption(so)).ToList();
        }

        /// <summary>
        /// Returns whether serialization should occur
        /// </summary>
        public bool ShouldSerializeValue()
        {
            // XmlSerializer calls the ShouldSerialize and Reset pairs by naming convention, so a
            // null value is left out of the XML instead of being written empty.
            return Value.HasValue;
        }

        /// <summary>
        /// Resets the value to null
        /// </summary>
        public void ResetValue()
        {
            Value = null;
        }

        /// <summary>
        /// Returns whether serialization should occur
        /// </summary>
        public bool ShouldSerializeLowerLimit()
        {
            return LowerLimit.HasValue;
        }

        /// <summary>
        /// Resets the value to null
        /// </summary>
        public void ResetLowerLimit()
        {
            LowerLimit = null;
        }

        /// <summary>
        /// Returns whether serialization should occur
        /// </summary>
        public bool ShouldSerializeUpperLimit()
        {
            return UpperLimit.HasValue;
        }

        /// <summary>
        /// Resets the value to null
        /// </summary>
        public void ResetUpperLimit()
        {
            UpperLimit = null;
        }

        /// <summary>
        /// A null Options, as left by deserialization, is returned as an empty list so callers need
        /// not check for null.
        /// </summary>
        public List<ISourceOption> GetOptions()
        {
            if (Options == null)
            {
                return new List<ISourceOption>();
            }

            return Options.Select(option => (ISourceOption)option).ToList();
        }

        /// <summary>
        /// Returns the edit mode the UI uses to display in different ways.
        /// </summary>
        /// <param name="isUseCaseSource">
        /// If true then this is a usecase and depends on the edit mode this object represents.
        /// Else it is a thermal usecase and the value is constant.</param>
        /// <returns>PowerProfileSourceEditMode</returns>
        public PowerProfileSourceEditMode GetEditMode(bool isUseCaseSource)
        {
            // The order of checks sets priority: thermal use case, then duty cycle, then a
            // constant value, then options, and only then range. A Value set together with options
            // gives Constant.
            if (isUseCaseSource == false)
            {
                return PowerProfileSourceEditMode.PresetValue;
            }

            if (IsDutyCycle)
            {
                return PowerProfileSourceEditMode.DutyCycle;
            }

            if (Value != null)
            {
                return PowerProfileSourceEditMode.PresetValue;
            }

            if (GetOptions().Count > 0)
            {
                return PowerProfileSourceEditMode.UserOptions;
            }

            return PowerProfileSourceEditMode.ValueRange;
        }

        /// <summary>
        /// Used to build a string formatted for clipboard copy/paste
        /// </summary>
        public List<string> ToClipboardString()
        {
            // The clipboard text depends on the edit mode. Duty cycle and thermal modes are
            // written as "0.0".
            List<string> clipboardData = new List<string>();
            PowerProfileSourceEditMode mode = GetEditMode(true);
            switch (mode)
            {
                case PowerProfileSourceEditMode.PresetValue:
                    clipboardData.Add(String.Format("{0:F4}", Value));
                    break;

                case PowerProfileSourceEditMode.ValueRange:
                    // A null limit formats as empty text. For example, a lower limit of 1.5 and no
                    // upper limit gives "1.5000-".
                    clipboardData.Add(String.Format("{0:F4}-{1:F4}", LowerLimit, UpperLimit));
                    break;

                case PowerProfileSourceEditMode.UserOptions:
                    // Writes one line per option as "name;value". For example, an option named Low
                    // with value 2 gives "Low;2.0000".
                    clipboardData.AddRange(Options.Select(o => String.Format("{0};{1:F4}", o.Name, o.Value)));
                    break;

                default:
                    clipboardData.Add("0.0");
                    break;
            }

            return clipboardData;
        }
    }
}
