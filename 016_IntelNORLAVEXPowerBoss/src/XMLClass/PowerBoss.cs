/*
 * Maps the PowerBoss XML document onto plain classes for XmlSerializer, and loads and saves that
 * document through a ConfigFile. PowerBossData is the root. Its Page holds one property per
 * top-level section, and each section class binds child elements, attributes or element text by
 * the names in its attributes, keeping every leaf value as a string. LoadModelInstance reads the
 * config contents, deserializes them through XMLSerializer, stamps the file name and source, and
 * records the result on the config. SaveModelInstance writes either a serialized PowerBossData or
 * the text of a PowerBoss.xml file beside the assembly, and wraps any failure in an exception that
 * names the config.
 */
namespace Intel.NORLAVEX.PowerBoss.XMLClass
{
    using Intel.NORLAVEX.Common.Models;
    using Intel.NORLAVEX.Common.Utilities;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Collections.Generic;

    /// <summary>
    /// When this type sits inside Page, the XmlElement name on the Page property decides which tag
    /// it reads; XmlRoot only matters if ChargerType is serialized as a document root on its own.
    /// </summary>
    [XmlRoot(ElementName = "ChargerType")]
    public class ChargerType
    {
        [XmlElement(ElementName = "Items")]
        public Items Items { get; set; }
        /// <summary>
        /// IsEnabled and Visiability are kept as raw attribute text; nothing in these classes turns
        /// them into booleans, and an absent attribute leaves the property null.
        /// </summary>
        [XmlAttribute(AttributeName = "IsEnabled")]
        public string IsEnabled { get; set; }
        /// <summary>
        /// The attribute name must match the XML letter for letter, so changing the spelling on
        /// either side stops the value from binding, and it silently comes back null.
        /// </summary>
        [XmlAttribute(AttributeName = "Visiability")]
        public string Visiability { get; set; }
    }

    /// <summary>
    /// Inside this namespace the name Version resolves to this class rather than System.Version,
    /// because types declared in the namespace are found before types brought in by using
    /// directives.
    /// </summary>
    [XmlRoot(ElementName = "Version")]
    public class Version
    {
        [XmlElement(ElementName = "Items")]
        public Items Items { get; set; }
    }

    [XmlRoot(ElementName = "ACPI")]
    public class ACPI
    {
        [XmlElement(ElementName = "Items")]
        public Items Items { get; set; }
    }

    /// <summary>
    /// FailSafeMode, SOCSKU, MathFunction and MultipleACSources each hold only an Items child and
    /// differ just in the element name they bind.
    /// </summary>
    [XmlRoot(ElementName = "FailSafeMode")]
    public class FailSafeMode
    {
        [XmlElement(ElementName = "Items")]
        public Items Items { get; set; }
    }

    [XmlRoot(ElementName = "SOCSKU")]
    public class SOCSKU
    {
        [XmlElement(ElementName = "Items")]
        public Items Items { get; set; }
    }

    [XmlRoot(ElementName = "PsysEnabled")]
    public class PsysEnabled
    {
        [XmlElement(ElementName = "Items")]
        public Items Items { get; set; }
        /// <summary>
        /// ToolTip is a child element here, whereas EffTDC and EffIccmax read their ToolTip from an
        /// attribute, so the two shapes are not interchangeable in the XML.
        /// </summary>
        [XmlElement(ElementName = "ToolTip")]
        public string ToolTip { get; set; }
    }

    [XmlRoot(ElementName = "MathFunction")]
    public class MathFunction
    {
        [XmlElement(ElementName = "Items")]
        public Items Items { get; set; }
    }

    [XmlRoot(ElementName = "MultipleACSources")]
    public class MultipleACSources
    {
        [XmlElement(ElementName = "Items")]
        public Items Items { get; set; }
    }

    [XmlRoot(ElementName = "SOCTDP")]
    public class SOCTDP
    {
        [XmlAttribute(AttributeName = "IsEnabled")]
        public string IsEnabled { get; set; }
        [XmlAttribute(AttributeName = "Visiability")]
        public string Visiability { get; set; }
        /// <summary>
        /// With XmlText the element's inner text lands in Text while its attributes fill the other
        /// two properties; for example, an SOCTDP element with IsEnabled set and inner text 15
        /// gives Text "15".
        /// </summary>
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "SOCTargetPL1")]
    public class SOCTargetPL1
    {
        [XmlAttribute(AttributeName = "IsEnabled")]
        public string IsEnabled { get; set; }
        [XmlAttribute(AttributeName = "Visiability")]
        public string Visiability { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "SOCTargetPL2")]
    public class SOCTargetPL2
    {
        [XmlAttribute(AttributeName = "IsEnabled")]
        public string IsEnabled { get; set; }
        [XmlAttribute(AttributeName = "Visiability")]
        public string Visiability { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "SOCTargetPL3")]
    public class SOCTargetPL3
    {
        [XmlAttribute(AttributeName = "IsEnabled")]
        public string IsEnabled { get; set; }
        [XmlAttribute(AttributeName = "Visiability")]
        public string Visiability { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "SOCTargetPL4")]
    public class SOCTargetPL4
    {
        [XmlAttribute(AttributeName = "IsEnabled")]
        public string IsEnabled { get; set; }
        [XmlAttribute(AttributeName = "Visiability")]
        public string Visiability { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "ChargerEff")]
    public class ChargerEff
    {
        [XmlAttribute(AttributeName = "IsEnabled")]
        public string IsEnabled { get; set; }
        [XmlAttribute(AttributeName = "Visiability")]
        public string Visiability { get; set; }
        [XmlText]
        public string Text { get; set; }
        /// <summary>
        /// ChargerEff carries two separate tooltip attributes, one for NVDC and one for HPB,
        /// alongside the shared IsEnabled, Visiability and text value.
        /// </summary>
        [XmlAttribute(AttributeName = "ToolTipNVDC")]
        public string ToolTipNVDC { get; set; }
        [XmlAttribute(AttributeName = "ToolTipHPB")]
        public string ToolTipHPB { get; set; }
    }

    /// <summary>
    /// FGType combines an Items child with the same IsEnabled and Visiability attributes as
    /// ChargerType.
    /// </summary>
    [XmlRoot(ElementName = "FGType")]
    public class FGType
    {
        [XmlElement(ElementName = "Items")]
        public Items Items { get; set; }
        [XmlAttribute(AttributeName = "IsEnabled")]
        public string IsEnabled { get; set; }
        [XmlAttribute(AttributeName = "Visiability")]
        public string Visiability { get; set; }
    }

    [XmlRoot(ElementName = "EffTDC")]
    public class EffTDC
    {
        [XmlAttribute(AttributeName = "IsEnabled")]
        public string IsEnabled { get; set; }
        [XmlAttribute(AttributeName = "Visiability")]
        public string Visiability { get; set; }
        [XmlText]
        public string Text { get; set; }
        [XmlAttribute(AttributeName = "ToolTip")]
        public string ToolTip { get; set; }
    }

    [XmlRoot(ElementName = "EffIccmax")]
    public class EffIccmax
    {
        [XmlAttribute(AttributeName = "IsEnabled")]
        public string IsEnabled { get; set; }
        [XmlAttribute(AttributeName = "Visiability")]
        public string Visiability { get; set; }
        [XmlText]
        public string Text { get; set; }
        [XmlAttribute(AttributeName = "ToolTip")]
        public string ToolTip { get; set; }
    }

    /// <summary>
    /// BatteryRow reads Column1 to Column3, while Row reads Col1 to Col7, so rows written for one
    /// class do not bind to the other.
    /// </summary>
    [XmlRoot(ElementName = "BatteryRow")]
    public class BatteryRow
    {
        [XmlElement(ElementName = "Heading")]
        public string Heading { get; set; }
        [XmlElement(ElementName = "Column1")]
        public string Column1 { get; set; }
        [XmlElement(ElementName = "Column2")]
        public string Column2 { get; set; }
        [XmlElement(ElementName = "Column3")]
        public string Column3 { get; set; }
    }

    /// <summary>
    /// Row is shared by MainGrid and ROP, so any change to its element names affects both sections.
    /// </summary>
    [XmlRoot(ElementName = "Row")]
    public class Row
    {
        [XmlElement(ElementName = "Heading")]
        public string Heading { get; set; }
        [XmlElement(ElementName = "Col1")]
        public string Col1 { get; set; }
        [XmlElement(ElementName = "Col2")]
        public string Col2 { get; set; }
        [XmlElement(ElementName = "Col3")]
        public string Col3 { get; set; }
        [XmlElement(ElementName = "Col4")]
        public string Col4 { get; set; }
        [XmlElement(ElementName = "Col5")]
        public string Col5 { get; set; }
        [XmlElement(ElementName = "Col6")]
        public string Col6 { get; set; }
        [XmlElement(ElementName = "Col7")]
        public string Col7 { get; set; }
    }

    [XmlRoot(ElementName = "MainGrid")]
    public class MainGrid
    {
        /// <summary>
        /// XmlElement on a list, without XmlArray, means each Row element sits directly inside
        /// MainGrid with no wrapper element, giving one list entry per Row in document order.
        /// </summary>
        [XmlElement(ElementName = "Row")]
        public List<Row> Row { get; set; }
    }

    [XmlRoot(ElementName = "BatteryMainGrid")]
    public class BatteryMainGrid
    {
        [XmlElement(ElementName = "BatteryRow")]
        public List<BatteryRow> BatteryRow { get; set; }
    }

    [XmlRoot(ElementName = "SubItems")]
    public class SubItems
    {
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "SOCTDP")]
        public SOCTDP SOCTDP { get; set; }
        [XmlElement(ElementName = "SOCTargetPL1")]
        public SOCTargetPL1 SOCTargetPL1 { get; set; }
        [XmlElement(ElementName = "SOCTargetPL2")]
        public SOCTargetPL2 SOCTargetPL2 { get; set; }
        [XmlElement(ElementName = "SOCTargetPL3")]
        public SOCTargetPL3 SOCTargetPL3 { get; set; }
        [XmlElement(ElementName = "SOCTargetPL4")]
        public SOCTargetPL4 SOCTargetPL4 { get; set; }
        [XmlElement(ElementName = "ChargerEff")]
        public ChargerEff ChargerEff { get; set; }
        [XmlElement(ElementName = "EffTDC")]
        public EffTDC EffTDC { get; set; }
        [XmlElement(ElementName = "EffIccmax")]
        public EffIccmax EffIccmax { get; set; }
        /// <summary>
        /// Each SubItems entry carries its own MainGrid, so every sub-item has a separate grid of
        /// rows next to its PL, efficiency and TDP values.
        /// </summary>
        [XmlElement(ElementName = "MainGrid")]
        public MainGrid MainGrid { get; set; }
    }

    [XmlRoot(ElementName = "MainItems")]
    public class MainItems
    {
        [XmlElement(ElementName = "SubItems")]
        public List<SubItems> SubItems { get; set; }
        /// <summary>
        /// Selected is kept as attribute text; these classes do not link it to any entry of
        /// SubItems.
        /// </summary>
        [XmlAttribute(AttributeName = "Selected")]
        public string Selected { get; set; }
    }

    [XmlRoot(ElementName = "SOCPLSettingRecommendCustom")]
    public class SOCPLSettingRecommendCustom
    {
        [XmlElement(ElementName = "MainItems")]
        public MainItems MainItems { get; set; }
    }

    [XmlRoot(ElementName = "ROP")]
    public class ROP
    {
        /// <summary>
        /// ROP mixes repeated Row elements with four single peak-power values that are held as
        /// text.
        /// </summary>
        [XmlElement(ElementName = "Row")]
        public List<Row> Row { get; set; }
        [XmlElement(ElementName = "SubPeakPower")]
        public string SubPeakPower { get; set; }
        [XmlElement(ElementName = "MaxPeakPower")]
        public string MaxPeakPower { get; set; }
        [XmlElement(ElementName = "SubPeakPowerEff")]
        public string SubPeakPowerEff { get; set; }
        [XmlElement(ElementName = "MaxPeakPowerEff")]
        public string MaxPeakPowerEff { get; set; }
    }

    [XmlRoot(ElementName = "ACsourceNominalRating")]
    public class ACsourceNominalRating
    {
        /// <summary>
        /// DisplayText is an attribute and the value is the element text; every member of
        /// ACSubItems except Heading has this same two-part shape.
        /// </summary>
        [XmlAttribute(AttributeName = "DisplayText")]
        public string DisplayText { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "ACsourcePeakPower")]
    public class ACsourcePeakPower
    {
        [XmlAttribute(AttributeName = "DisplayText")]
        public string DisplayText { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "SmallestARTG")]
    public class SmallestARTG
    {
        [XmlAttribute(AttributeName = "DisplayText")]
        public string DisplayText { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "SmallestAVOL")]
    public class SmallestAVOL
    {
        [XmlAttribute(AttributeName = "DisplayText")]
        public string DisplayText { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "SmallestACUR")]
    public class SmallestACUR
    {
        [XmlAttribute(AttributeName = "DisplayText")]
        public string DisplayText { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "VoltageDerateFactor")]
    public class VoltageDerateFactor
    {
        [XmlAttribute(AttributeName = "DisplayText")]
        public string DisplayText { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "VoltageDerateFactorPeakPower")]
    public class VoltageDerateFactorPeakPower
    {
        [XmlAttribute(AttributeName = "DisplayText")]
        public string DisplayText { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "ACSubItems")]
    public class ACSubItems
    {
        [XmlElement(ElementName = "Heading")]
        public string Heading { get; set; }
        [XmlElement(ElementName = "ACsourceNominalRating")]
        public ACsourceNominalRating ACsourceNominalRating { get; set; }
        [XmlElement(ElementName = "ACsourcePeakPower")]
        public ACsourcePeakPower ACsourcePeakPower { get; set; }
        [XmlElement(ElementName = "SmallestARTG")]
        public SmallestARTG SmallestARTG { get; set; }
        [XmlElement(ElementName = "SmallestAVOL")]
        public SmallestAVOL SmallestAVOL { get; set; }
        [XmlElement(ElementName = "SmallestACUR")]
        public SmallestACUR SmallestACUR { get; set; }
        [XmlElement(ElementName = "VoltageDerateFactor")]
        public VoltageDerateFactor VoltageDerateFactor { get; set; }
        [XmlElement(ElementName = "VoltageDerateFactorPeakPower")]
        public VoltageDerateFactorPeakPower VoltageDerateFactorPeakPower { get; set; }
    }

    [XmlRoot(ElementName = "ACSource")]
    public class ACSource
    {
        /// <summary>
        /// Each ACSubItems element becomes one list entry, so several AC source blocks can sit
        /// under a single ACSource.
        /// </summary>
        [XmlElement(ElementName = "ACSubItems")]
        public List<ACSubItems> ACSubItems { get; set; }
    }

    [XmlRoot(ElementName = "ChargeItems")]
    public class ChargeItems
    {
        [XmlElement(ElementName = "Column1")]
        public string Column1 { get; set; }
        [XmlElement(ElementName = "Column2")]
        public string Column2 { get; set; }
        [XmlElement(ElementName = "Column3")]
        public string Column3 { get; set; }
        [XmlElement(ElementName = "Column4")]
        public string Column4 { get; set; }
    }

    [XmlRoot(ElementName = "InputListChargeItems")]
    public class InputListChargeItems
    {
        [XmlElement(ElementName = "InputListCol1")]
        public string InputListCol1 { get; set; }
        [XmlElement(ElementName = "InputListCol2")]
        public string InputListCol2 { get; set; }
        [XmlElement(ElementName = "InputListCol3")]
        public string InputListCol3 { get; set; }
    }

    [XmlRoot(ElementName = "ChargingState")]
    public class ChargingState
    {
        /// <summary>
        /// ChargingState and InputListChargingState repeat their item elements directly, with four
        /// and three columns per item respectively.
        /// </summary>
        [XmlElement(ElementName = "ChargeItems")]
        public List<ChargeItems> ChargeItems { get; set; }
    }

    [XmlRoot(ElementName = "InputListChargingState")]
    public class InputListChargingState
    {
        [XmlElement(ElementName = "InputListChargeItems")]
        public List<InputListChargeItems> InputListChargeItems { get; set; }
    }

    /// <summary>
    /// Page groups every section. A section missing from the XML leaves its property null, so
    /// readers need to check it before dereferencing.
    /// </summary>
    [XmlRoot(ElementName = "Page")]
    public class Page
    {
        [XmlElement(ElementName = "FormFactor")]
        public FormFactor FormFactor { get; set; }
        [XmlElement(ElementName = "SOCFamily")]
        public SOCFamily SOCFamily { get; set; }
        [XmlElement(ElementName = "ChargerType")]
        public ChargerType ChargerType { get; set; }
        /// <summary>
        /// Only ElementName binds here. The properties are called PowerBossVersion and ACPIObjects
        /// but read the Version and ACPI elements, and this Version element is separate from
        /// PowerBossData's own string Version.
        /// </summary>
        [XmlElement(ElementName = "Version")]
        public Version PowerBossVersion { get; set; }
        [XmlElement(ElementName = "ACPI")]
        public ACPI ACPIObjects { get; set; }
        [XmlElement(ElementName = "FailSafeMode")]
        public FailSafeMode FailSafeMode { get; set; }
        /// <summary>
        /// PowerFailSafe and EOLDerating are plain string elements, unlike FailSafeMode, which
        /// wraps an Items object.
        /// </summary>
        [XmlElement(ElementName = "PowerFailSafe")]
        public string PowerFailSafe { get; set; }
        [XmlElement(ElementName = "SOCSKU")]
        public SOCSKU SOCSKU { get; set; }
        [XmlElement(ElementName = "PsysEnabled")]
        public PsysEnabled PsysEnabled { get; set; }
        [XmlElement(ElementName = "MathFunction")]
        public MathFunction MathFunction { get; set; }
        [XmlElement(ElementName = "MultipleACSources")]
        public MultipleACSources MultipleACSources { get; set; }
        [XmlElement(ElementName = "SOCPLSettingRecommendCustom")]
        public SOCPLSettingRecommendCustom SOCPLSettingRecommendCustom { get; set; }
        [XmlElement(ElementName = "ROP")]
        public ROP ROP { get; set; }
        [XmlElement(ElementName = "ACSource")]
        public ACSource ACSource { get; set; }
        [XmlElement(ElementName = "EOLDerating")]
        public string EOLDerating { get; set; }
        [XmlElement(ElementName = "FGType")]
        public FGType FGType { get; set; }
        [XmlElement(ElementName = "ChargingState")]
        public ChargingState ChargingState { get; set; }
        [XmlElement(ElementName = "InputListChargingState")]
        public InputListChargingState InputListChargingState { get; set; }
        [XmlElement(ElementName = "BatteryMainGrid")]
        public BatteryMainGrid BatteryMainGrid { get; set; }
    }

    /// <summary>
    /// The SOC Power Budget Configurations
    /// </summary>
    [XmlRootAttribute(ElementName = "PowerBossData")]
    public class PowerBossData
    {
        /// <summary>
        /// The version of the PowerBoss Characterization
        /// </summary>
        [XmlElement(ElementName = "Version")]
        public string Version { get; set; }

        /// <summary>
        /// The PowerBoss data
        /// </summary>
        [XmlElement(ElementName = "Page")]
        public Page Page { get; set; }

        /// <summary>
        /// Gets the filename.
        /// </summary>
        [XmlIgnore]
        public string Filename { get; set; }

        /// <summary>
        /// Gets the source.
        /// </summary>
        [XmlIgnore]
        public FileSource Source { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        [XmlIgnore]
        public string Name { get; set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        [XmlIgnore]
        public string Description { get; set; }

        /// <summary>
        /// Gets the date.
        /// </summary>
        [XmlIgnore]
        public string Date { get; set; }

        /// <summary>
        /// Tos the XML.
        /// </summary>
        /// <param name="characterization">The characterization.</param>
        /// <returns>Return xml string</returns>
        private static string ToXml(PowerBossData characterization)
        {
            // The template path is built from the executing assembly's folder; for example, an
            // assembly in folder bin gives bin\XMLClass\PowerBoss.xml.
            var currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var xmlfilePath = Path.Combine(currentPath, "XMLClass", "PowerBoss.xml");
            // If the file or its folder is missing, File.ReadAllText throws, and SaveModelInstance
            // reports that as a general save error naming the config.
            string str = File.ReadAllText(xmlfilePath);
            return str;
        }

        /// <summary>
        /// Fromes the XML.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns></returns>
        private static PowerBossData FromXml(string xml)
        {
            // The contents returned by the config file are parsed, so a load gives that file's data;
            // malformed text fails in the serializer as an InvalidOperationException.
            var newCharacterization = XMLSerializer.Deserialize<PowerBossData>(xml);
            return newCharacterization;
        }

        /// <summary>
        /// Saves the model instance.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="powerBossData">Represents SOC PowerBudget Configuration</param>
        /// <param name="checkThermalManagementDevices">Checks the thermal management devices.</param>
        public void SaveModelInstance(ConfigFile config, PowerBossData powerBossData = null, bool checkThermalManagementDevices = true)
        {
            try
            {
                // dynamic lets one variable hold either result and defers binding of the
                // SaveContents call to run time, so its overload is chosen from the actual value's
                // type.
                dynamic xml;
                // A supplied object is serialized. With none supplied, the saved text is the
                // template file's content rather than the serialized state of this instance.
                if (powerBossData != null)
                {
                    xml = SerializationUtilities.XmlSerialize<PowerBossData>(powerBossData);
                }
                else
                {
                    xml = ToXml(this);
                }

                // ModelInstance is set to this instance, not to powerBossData, and before
                // SaveContents runs, so it stays assigned even when the save then throws.
                config.ModelInstance = this;
                config.SaveContents(xml);
            }
            catch (Exception ex)
            {
                // XML faults are recognised either by an XmlException inside the exception or by
                // an InvalidOperationException at the top. The rethrow carries ex.InnerException,
                // dropping the outer wrapper, and that inner exception is null when the top
                // exception has none.
                if (ex.InnerException is System.Xml.XmlException || ex is InvalidOperationException)
                    throw new Exception(
                        string.Format("Error saving '{0}' Characterization: XML is incorrect.", config.Name),
                        ex.InnerException);
                // Any other failure, such as a missing template file, keeps the whole original
                // exception as the inner one.
                throw new Exception(string.Format("Error saving '{0}' Characterization", config.Name), ex);
            }
        }

        /// <summary>
        /// Loads the model instance.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <returns>Returns powerbossdata</returns>
        public static PowerBossData LoadModelInstance(ConfigFile config)
        {
            // Exceptions from reading, parsing or the assignments that follow all land in the
            // catch below.
            try
            {
                // A failure reading the config file surfaces here.
                var newCharacterization = FromXml(config.LoadContents());
                // Filename, Source, Name, Description and Date are XmlIgnore, so none of them come
                // from the file; only the first two are filled here, and the other three stay null
                // after a load.
                newCharacterization.Filename = config.Name;
                // When the config has no Source, one is built from its Location instead.
                newCharacterization.Source = config.Source ?? new FileSource(config.Location);
                config.ModelInstance = newCharacterization;
                return newCharacterization;
            }
            catch (Exception ex)
            {
                // This uses the same classification as the save path. The XML-format message omits
                // ex.Message, while the general message appends it after a line break.
                if (ex.InnerException is System.Xml.XmlException || ex is InvalidOperationException)
                    throw new Exception(string.Format("Error loading '{0}' characterization: incorrect XML format.", config.Name),
                        ex.InnerException);
                throw new Exception(string.Format("Error loading '{0}' characterization:\n{1}", config.Name, ex.Message), ex);
            }
        }
    }
}
