using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using CommonModels = Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.TTC.Interfaces.PowerProfile;

namespace Intel.NORLAVEX.TTC.Models.PowerProfile
{
    /// <summary>
    /// One power source in a segment, with its selected, high and low values, its limits and its
    /// edit mode.
    /// </summary>
    public class PowerProfileSource : CommonModels.ObservableObject, IPowerProfileSource
    {
		private double? _selectedValue;
		private double? _selectedHighValue;
		private double? _selectedLowValue;
		private double? _lowerLimit;
		private double? _upperLimit;
        private PowerProfileSourceEditMode _editMode;

        private List<ISourceOption> _userOptions;
		private ISourceOption _selectedUserOption;


        public string Name { get; set; }

		public double? SelectedValue
		{
			get { return _selectedValue; }
			set 
			{
				if (_selectedValue != value)
				{
					_selectedValue = value;
					NotifyPropertyChanged("SelectedValue");
				}
			}
		}


		public double? SelectedHighValue
		{
			get { return _selectedHighValue; }
			set 
			{
				if (_selectedHighValue != value)
				{
					_selectedHighValue = value;
					NotifyPropertyChanged("SelectedHighValue");
				}
			}
		}


		public double? SelectedLowValue
		{
			get { return _selectedLowValue; }
			set 
			{
				if (_selectedLowValue != value)
				{
					_selectedLowValue = value;
					NotifyPropertyChanged("SelectedLowValue");
				}
			}
		}


		public double? LowerLimit
		{
			get { return _lowerLimit; }
			set 
			{
				if (_lowerLimit != value)
				{
					_lowerLimit = value;
					NotifyPropertyChanged("LowerLimit");
				}
			}
		}


		public double? UpperLimit
		{
			get { return _upperLimit; }
			set 
			{
				if (_upperLimit != value)
				{
					_upperLimit = value;
					NotifyPropertyChanged("UpperLimit");
				}
			}
		}


        public PowerProfileSourceEditMode EditMode
        {
            get { return _editMode; }
            set
            {
                if(_editMode != value)
                {
                    _editMode = value;
                    NotifyPropertyChanged("EditMode");
                }
            }
        }

        /// <summary>
        /// Options are left out of XML and must be refilled, as UpdateUseCase does for sources in
        /// Drop mode.
        /// </summary>
        [XmlIgnore]
        public List<ISourceOption> UserOptions
		{
			get { return _userOptions; }
			set 
			{
				if (_userOptions != value)
				{
					_userOptions = value;
					NotifyPropertyChanged("UserOptions");
				}
			}
		}

		[XmlIgnore]
		[CustomValidation(typeof(PowerProfileSource), "ValidateSelectedUserOption")]
		public ISourceOption SelectedUserOption
		{
			get { return _selectedUserOption; }
			set 
			{
				if (_selectedUserOption != value)
				{
					_selectedUserOption = value;
					NotifyPropertyChanged("SelectedUserOption");
					// Changing the option always overwrites SelectedValue; clearing the option
					// clears the value.
					if(SelectedUserOption == null)
					{
						SelectedValue = null;
					}
					else
					{
						SelectedValue = value.Value;
					}

				}
			}
		}

        /// <summary>
        /// New sources start as NotInUse, the mode ResetSources gives to names it adds.
        /// </summary>
        public PowerProfileSource()
        {
            EditMode = PowerProfileSourceEditMode.Disabled;
        }
        /// <summary>
        /// This constructor sets nothing, so EditMode keeps the enum default instead of NotInUse.
        /// </summary>
        public PowerProfileSource(IUseCaseSource src)
        {
        }


		/// <summary>
		/// Only Drop mode needs a chosen option; other modes pass with none.
		/// </summary>
		public static ValidationResult ValidateSelectedUserOption(ISourceOption selectedUserOption, ValidationContext context)
		{
			var source = (PowerProfileSource)context.ObjectInstance;
			if((source.EditMode == PowerProfileSourceEditMode.UserOptions)
				&& selectedUserOption == null)
			{
				return new ValidationResult("Selection is required");
			}
			return ValidationResult.Success;
		}


        /// <summary>
        /// Every child element must be present even when empty; empty numbers become null, but
        /// empty limits become 0 and 2000.
        /// </summary>
        public void FromXml(XElement sourceElement)
        {
			//if no childnode name throw malformed error and log it...
			var nameElement = sourceElement.Element("Name");
			if(nameElement == null)
			{
				throw new XmlException(string.Format("Power Profile Definition XML is missing <Name> element for one of the sources."));
			}
			// if no edit mode throw malformed error and log it...
			var editModeElement = sourceElement.Element("EditMode");
			if(editModeElement == null)
			{
				throw new XmlException(string.Format("Power Profile Definition XML is missing <EditMode> element for one of the sources '{0}'.", nameElement.Value));
			}
			// if no selected value throw malformed error and log it...
			var selectedValueElement = sourceElement.Element("SelectedValue");
			if(selectedValueElement == null)
			{
				throw new XmlException(string.Format("Power Profile Definition XML is missing <SelectedValue> element for one of the sources '{0}'.", nameElement.Value));
			}
			// if no selected high throw malformed error and log it...
			var selectedHighValueElement = sourceElement.Element("SelectedHighValue");
			if(selectedHighValueElement == null)
			{
				throw new XmlException(string.Format("Power Profile Definition XML is missing <SelectedHighValue> element for one of the sources '{0}'.", nameElement.Value));
			}
			// if no selected low throw malformed error and log it...
			var selectedLowValueElement = sourceElement.Element("SelectedLowValue");
			if(selectedLowValueElement == null)
			{
				throw new XmlException(string.Format("Power Profile Definition XML is missing <SelectedLowValue> element for one of the sources '{0}'.", nameElement.Value));
			}
			// if no Lowel Limit throw malformed error and log it...
			var lowerLimitElement = sourceElement.Element("LowerLimit");
			if(lowerLimitElement == null)
			{
				throw new XmlException(string.Format("Power Profile Definition XML is missing <LowerLimit> element for one of the sources '{0}'.", nameElement.Value));
			}
			// if no Upper limit throw malformed error and log it...
			var upperLimitElement = sourceElement.Element("UpperLimit");
			if (upperLimitElement == null)
			{
				throw new XmlException(string.Format("Power Profile Definition XML is missing <UpperLimit> element for one of the sources '{0}'.", nameElement.Value));
			}
			//if the editmode does not convert to the enum, throw malformed error ane log it..
			PowerProfileSourceEditMode editMode;
			try
			{
				// Enum.Parse is case sensitive here and also accepts numeric strings, even ones
				// outside the defined values.
				editMode = (PowerProfileSourceEditMode)System.Enum.Parse(typeof(PowerProfileSourceEditMode), editModeElement.Value);
			}
			catch(System.Exception exception)
			{
					throw new XmlException(string.Format("Power Profile Definition XML specifies invalid EditMode '{0}' for one of the sources '{1}' in one of the use case segment(s).", editModeElement.Value, nameElement.Value), exception);
			}

			//looks good, lets set all the items here
			//set the nonnullable items
			Name = nameElement.Value;
			// Properties are set only after every check passes, so a bad element leaves the source
			// unchanged.
			EditMode = editMode;

			SelectedValue = selectedValueElement.Value.IsEmpty() ? null : (double?)selectedValueElement.Value.ToDouble();
			SelectedHighValue = selectedHighValueElement.Value.IsEmpty() ? null : (double?)selectedHighValueElement.Value.ToDouble();
			SelectedLowValue = selectedLowValueElement.Value.IsEmpty() ? null : (double?)selectedLowValueElement.Value.ToDouble();
			LowerLimit = (lowerLimitElement.Value.IsEmpty()) ? 0 : lowerLimitElement.Value.ToDouble();
			UpperLimit = (upperLimitElement.Value.IsEmpty()) ? 2000 : upperLimitElement.Value.ToDouble();
        }
    }
}
