/*
 * Shows the details of a transient characterization. Setting Characterization triggers
 * GenerateContent through OnPropertyChanged, and GenerateContent fills a set of string and Uri
 * dependency properties that the XAML can bind to. When the characterization or its information is
 * missing, every display property gets a placeholder such as "Unknown" or the relative image
 * nolayout.png. The UseCases and ThermalSources setters also refresh the Visibility binding of
 * their value blocks, and IsUseCasesMode and IsThermalSourceMode report whether those strings are
 * non-empty. A second constructor attaches a view model built from a ConfigFile before the XAML is
 * loaded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common.ViewModels;
using Intel.NORLAVEX.Common.Views;
using ViewBase = Intel.NORLAVEX.Common.Views.ViewBase;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.ViewModels;
using Intel.NORLAVEX.TTC.Models.Characterization;
using MessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;

namespace Intel.NORLAVEX.TTC.Views
{
    /// <summary>
    /// Interaction logic for CharacterizationInfoView.xaml
    /// </summary>
    public partial class CharacterizationInfoView : ViewBase
    {
        /// <summary>
        /// Changing this property is what drives GenerateContent, through the OnPropertyChanged
        /// override below.
        /// </summary>
        public static readonly DependencyProperty CharacterizationProperty = DependencyProperty.Register(
            "Characterization", typeof (ITransientCharacterization), typeof (CharacterizationInfoView));

        public ITransientCharacterization Characterization
        {
            get { return (ITransientCharacterization) GetValue(CharacterizationProperty); }
            set { SetValue(CharacterizationProperty, value); }
        }

        /// <summary>
        /// Returns an empty list rather than null when there is no characterization or it has no
        /// information, so a bound list simply shows nothing.
        /// </summary>
        public System.Collections.Generic.IEnumerable<InformationElement> InformationElements
        {
            get
            {
                if (Characterization == null) return new System.Collections.Generic.List<InformationElement>();
                // The information is cast to the concrete TransientCharacterizationInformation
                // type because InformationElements is read from that type, not from the interface.
                var info = (TransientCharacterizationInformation) Characterization.GetInformation();
                if (info == null) return new System.Collections.Generic.List<InformationElement>();
                return info.InformationElements;
            }
        }


        public CharacterizationInfoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model is set before InitializeComponent so bindings created while loading the
        /// XAML find it.
        /// </summary>
        public CharacterizationInfoView(ConfigFile cfile)
        {
            //  Create the ViewModel to use for this View
            SetViewModel(new CharacterizationInfoViewModel(cfile));
            InitializeComponent();
        }

        /// <summary>
        /// Any change of Characterization, including a change to null, rebuilds every display
        /// property at once.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == CharacterizationProperty) GenerateContent();
        }

        public static DependencyProperty CharacterizationNameProperty = DependencyProperty.Register(
            "CharacterizationName", typeof (string), typeof (CharacterizationInfoView), 
            new PropertyMetadata(string.Empty));

        public string CharacterizationName
        {
            get { return (string)GetValue(CharacterizationNameProperty); }
            set { SetValue(CharacterizationNameProperty, value); }
        }

        public static DependencyProperty DescriptionProperty = DependencyProperty.Register(
            "Description", typeof(string), typeof(CharacterizationInfoView),
            new PropertyMetadata(string.Empty));

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        /// <summary>
        /// Registered under the name "Info", which matches the Info wrapper below rather than the
        /// field's name.
        /// </summary>
        public static DependencyProperty CharInfoProperty = DependencyProperty.Register(
            "Info", typeof(string), typeof(CharacterizationInfoView),
            new PropertyMetadata(string.Empty));

        public string Info
        {
            get { return (string)GetValue(CharInfoProperty); }
            set { SetValue(CharInfoProperty, value); }
        }

        public static DependencyProperty DateProperty = DependencyProperty.Register(
            "Date", typeof(string), typeof(CharacterizationInfoView),
            new PropertyMetadata(string.Empty));

        public string Date
        {
            get { return (string)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }
   
        public static DependencyProperty DimensionsProperty = DependencyProperty.Register(
            "Dimensions", typeof(string), typeof(CharacterizationInfoView),
            new PropertyMetadata(string.Empty));
        public string Dimensions
        {
            get { return (string)GetValue(DimensionsProperty); }
            set { SetValue(DimensionsProperty, value); }
        }

        public static DependencyProperty UseCasesProperty = DependencyProperty.Register(
            "UseCases", typeof(string), typeof(CharacterizationInfoView),
            new PropertyMetadata(string.Empty));
        public string UseCases
        {
            get { return (string)GetValue(UseCasesProperty); }
            set { SetValue(UseCasesProperty, value);
                // Refreshes the Visibility binding of UseCaseValueBlock right after the value
                // changes; a plain SetValue call made elsewhere skips this refresh.
                UseCaseValueBlock.GetBindingExpression(UIElement.VisibilityProperty).UpdateTarget();
            }
        }

        public static DependencyProperty ThermalSourcesProperty = DependencyProperty.Register(
            "ThermalSources", typeof(string), typeof(CharacterizationInfoView),
            new PropertyMetadata(string.Empty));
        public string ThermalSources
        {
            get { return (string)GetValue(ThermalSourcesProperty); }
            set { SetValue(ThermalSourcesProperty, value);
                // Same refresh as for UseCases, applied to ThermalSourceValueBlock.
                ThermalSourceValueBlock.GetBindingExpression(UIElement.VisibilityProperty).UpdateTarget();
            }
        }

        public static DependencyProperty ThermalSensorsProperty = DependencyProperty.Register(
            "ThermalSensors", typeof(string), typeof(CharacterizationInfoView),
            new PropertyMetadata(string.Empty));
        public string ThermalSensors
        {
            get { return (string)GetValue(ThermalSensorsProperty); }
            set { SetValue(ThermalSensorsProperty, value); }
        }

        /// <summary>
        /// The default is computed once, when the class is initialized, from an empty
        /// characterization name.
        /// </summary>
        public static DependencyProperty FrontLayoutImageUriProperty = DependencyProperty.Register(
            "FrontLayoutImageUri",
            typeof(Uri),
            typeof(CharacterizationInfoView),
            new PropertyMetadata(Utilities.LayoutUriFromCharacterization("")));

        // Indicates where the front layout image is

        public Uri FrontLayoutImageUri
        {
            get { return (Uri)GetValue(FrontLayoutImageUriProperty); }
            set { SetValue(FrontLayoutImageUriProperty, value); }
        }

        public static DependencyProperty BackLayoutImageUriProperty = DependencyProperty.Register(
            "BackLayoutImageUri",
            typeof(Uri),
            typeof(CharacterizationInfoView),
            new PropertyMetadata(Utilities.LayoutUriFromCharacterization("")));

        // Indicates where the back layout image is
        public Uri BackLayoutImageUri
        {
            get { return (Uri)GetValue(BackLayoutImageUriProperty); }
            set { SetValue(BackLayoutImageUriProperty, value); }
        }

        /// <summary>
        /// True for any non-empty string. With no information, UseCases is "Unknown", so this is
        /// true; a characterization that has no use cases yields "" and false.
        /// </summary>
        public bool IsUseCasesMode
        {
            get { if (UseCases != null && UseCases != "") return true; return false; }
        }

        public bool IsThermalSourceMode
        {
            get { if (ThermalSources != null && ThermalSources != "") return true; return false; }
        }

        /// <summary>
        /// Reads Characterization.GetInformation once and fills every display property from it. The
        /// CLR setters are used, so the UseCases and ThermalSources visibility refreshes run.
        /// </summary>
        public void GenerateContent()
        {
            ITransientCharacterizationInformation characterizationInfo = null;
            if (Characterization != null)
                characterizationInfo = Characterization.GetInformation();
            if (characterizationInfo == null)
            {
                CharacterizationName = "";
                Description = "";
                Info = "(No information provided)";
                Date = "";
                // Both layout images fall back to the same relative placeholder image.
                FrontLayoutImageUri = BackLayoutImageUri = new Uri("nolayout.png", UriKind.Relative);
                Dimensions = "Unknown";
                UseCases = "Unknown";
                ThermalSources = "Unknown";
                ThermalSensors = "Unknown";
            }
            else
            {
                // A null description or date becomes an empty string, and Info is the information
                // object's own text form.
                CharacterizationName = Characterization.Filename;
                Description = characterizationInfo.Description ?? "";
                Info = characterizationInfo.ToString();
                Date = characterizationInfo.Date ?? "";
                // Each layout image is resolved against the source file's full path only when its
                // name is set; otherwise the placeholder image is used, as in the no-information
                // case.
                FrontLayoutImageUri = Characterization.FrontLayoutImageName != null
                                              ? Utilities.LayoutUriFromCharacterization(
                                                  Characterization.Source.FullPath,
                                                  Characterization.FrontLayoutImageName)
                                              : new Uri("nolayout.png", UriKind.Relative);
                BackLayoutImageUri = Characterization.BackLayoutImageName != null
                                             ? Utilities.LayoutUriFromCharacterization(
                                                 Characterization.Source.FullPath,
                                                 Characterization.BackLayoutImageName)
                                             : new Uri("nolayout.png", UriKind.Relative);
                // For example, a width of 120 and a height of 80 gives "120 x 80 mm"; without
                // temperature plot information the value stays "Unknown".
                var platformInfo = characterizationInfo.GetTemperaturePlotInformation();
                Dimensions = platformInfo != null
                                 ? string.Format("{0} x {1} mm", platformInfo.PlatformWidth,
                                                 platformInfo.PlatformHeight)
                                 : "Unknown";
                // Names are joined with "; ", so use cases Idle and Video give "Idle; Video", and
                // an empty sequence gives an empty string.
                UseCases = string.Join("; ", Characterization.GetPowerProfileUseCases().Select(x => x.Name));
                ThermalSources = string.Join("; ", Characterization.ThermalSourceNames);
                ThermalSensors = string.Join("; ", Characterization.ThermalSensorNames);
            }
        }
    }
}
