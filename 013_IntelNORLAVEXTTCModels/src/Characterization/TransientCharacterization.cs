/*
 * Holds one transient thermal characterization that is loaded from and saved to XML: its thermal
 * sensors, its thermal, group and dependent sources, its front and back skin points, its
 * power-profile use cases and its transient constant paths. LoadModelInstance deserializes a
 * config file's contents, attaches the file name and source, stores the model on the config and
 * then relinks group members through RestoreGroups. SaveModelInstance runs Validate before
 * serializing, so a model that fails validation is never written. Lookup helpers map a trace name
 * to its location category, list the names in each category, and resolve sources and constant
 * paths by name. Interface-typed getters return empty lists when a collection is null.
 */
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Models;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Interfaces;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Intel.NORLAVEX.TTC.Enums;

namespace Intel.NORLAVEX.TTC.Models.Characterization
{
    /// <summary>
    /// Names are matched by exact, case-sensitive string equality throughout. Most name lists are
    /// rebuilt from their collections on every read, so they reflect edits made after loading.
    /// </summary>
    public class TransientCharacterization : ITransientCharacterization
    {
        /// <summary>
        /// A null backing value means the image name is derived from Filename, and assigning null
        /// later restores that default.
        /// </summary>
        private string _frontLayoutImageName;
        private string _backLayoutImageName;

        /// <summary>
        /// Every collection except PowerProfileUseCases starts empty, so lookups work on a new
        /// model. PowerProfileUseCases stays null until it is set, which is why the use-case code
        /// checks it for null.
        /// </summary>
        public TransientCharacterization()
        {
            ThermalSources = new List<ThermalSource>();
            DependentSources = new List<DependentSource>();
            GroupSources = new List<GroupSource>();
            ThermalSensors = new List<string>();
            FrontSkinPoints = new List<TemperaturePoint>();
            BackSkinPoints = new List<TemperaturePoint>();
            TransientCharacterizationInformation = new TransientCharacterizationInformation();
            TransientConstantList = new List<TransientConstants>();
        }

        public TransientCharacterizationInformation TransientCharacterizationInformation { get; set; }
        /// <summary>
        /// Read-only alias that returns the same object as TransientCharacterizationInformation, so
        /// a change made through either name is seen through both.
        /// </summary>
        public TransientCharacterizationInformation Information { get { return TransientCharacterizationInformation; } }

        public string FrontLayoutImageName
        {
            // For example, with Filename "phone" and nothing assigned, this yields
            // "phone_front.png"; the back image follows the same rule with "_back.png".
            get { return _frontLayoutImageName ?? Filename + "_front.png"; }
            set { _frontLayoutImageName = value; }
        }

        public string BackLayoutImageName
        {
            get { return _backLayoutImageName ?? Filename + "_back.png"; }
            set { _backLayoutImageName = value; }
        }

        public List<PowerProfileUseCase> PowerProfileUseCases { get; set; }

        [XmlIgnore]
        public List<string> ThermalSourceNames { get { return ThermalSources.Select(item => item.Name).ToList(); } }
        public List<ThermalSource> ThermalSources { get; set; }

        public List<DependentSource> DependentSources { get; set; }

        public List<GroupSource> GroupSources { get; set; }
        public List<string> GroupSourceNames { get { return GroupSources.Select(item => item.Name).ToList(); } }

        [XmlIgnore]
        public List<string> FrontSkinPointNames { get { return FrontSkinPoints.Select(item => item.Name).ToList(); } }

        [XmlIgnore]
        public List<string> BackSkinPointNames { get { return BackSkinPoints.Select(item => item.Name).ToList(); } }

        [XmlIgnore]
        public List<string> ThermalSensorNames { get { return ThermalSensors; } }
        public List<string> ThermalSensors { get; set; }

        public List<TemperaturePoint> FrontSkinPoints { get; set; }
        public List<TemperaturePoint> BackSkinPoints { get; set; }

        public List<TransientConstants> TransientConstantList { get; set; }

        /// <summary>
        /// Checks the categories in a fixed order: sensors, thermal sources, front skin points,
        /// then back skin points. A name present in more than one category is reported as the first
        /// one found. Group and dependent sources are not searched, and an unmatched name gives
        /// null.
        /// </summary>
        public TransientTraceType? FindTraceType(string traceName)
        {
            if (ThermalSensorNames.Contains(traceName))
                return TransientTraceType.ThermalSensors;

            if (ThermalSourceNames.Contains(traceName))
                return TransientTraceType.ThermalSources;

            if (FrontSkinPointNames.Contains(traceName))
                return TransientTraceType.FrontSkinPoints;

            if (BackSkinPointNames.Contains(traceName))
                return TransientTraceType.BackSkinPoints;

            return null;
        }

        /// <summary>
        /// Maps each of the four location categories to its name list; any other enum value falls
        /// through to a new empty list. For sensors, the returned list is the model's own
        /// ThermalSensors.
        /// </summary>
        public List<string> GetLocationNames(TransientTraceType locationType)
        {
            switch (locationType)
            {
                case TransientTraceType.ThermalSensors:
                    return ThermalSensorNames;
                case TransientTraceType.ThermalSources:
                    return ThermalSourceNames;
                case TransientTraceType.FrontSkinPoints:
                    return FrontSkinPointNames;
                case TransientTraceType.BackSkinPoints:
                    return BackSkinPointNames;
            }

            return new List<string>();
        }

        /// <summary>
        /// The interface getters below share one pattern: a null collection gives a new empty list,
        /// and otherwise the result is a new list of the same elements typed as the interface.
        /// </summary>
        public List<IDependentSource> GetDependentSources()
        {
            if (DependentSources == null)
                return new List<IDependentSource>();

            return DependentSources.Select(source => source as IDependentSource).ToList();
        }

        /// <summary>
        /// The two entries appended here are built anew on every call and are never added to
        /// PowerProfileUseCases. For example, with two stored use cases and three thermal sources,
        /// the result has four entries. The last two are "Custom" and "Duty Cycle", each with three
        /// sources whose Value is null.
        /// </summary>
        public List<IPowerProfileUseCase> GetPowerProfileUseCases()
        {
            var useCases = PowerProfileUseCases != null
                ? PowerProfileUseCases.Select(useCase => useCase as IPowerProfileUseCase).ToList()
                : new List<IPowerProfileUseCase>();
            useCases.Add(new PowerProfileUseCase
            {
                Name = "Custom",
                UseCaseSources = ThermalSourceNames.Select(source => new UseCaseSource { Name = source, Value = null }).ToList()
            });
            // Same as Custom, except that both the use case and each of its sources are flagged as
            // duty cycle.
            useCases.Add(new PowerProfileUseCase
            {
                Name = "Duty Cycle",
                IsDutyCycle = true,
                UseCaseSources = ThermalSourceNames.Select(source => new UseCaseSource { Name = source, Value = null, IsDutyCycle = true}).ToList()
            });
            return useCases;
        }

        public List<IGroupSource> GetGroupSources()
        {
            if (GroupSources == null)
                return new List<IGroupSource>();

            return GroupSources.Cast<IGroupSource>().ToList();
        }

        public List<IThermalSource> GetThermalSources()
        {
            if (ThermalSources == null)
                return new List<IThermalSource>();

            return ThermalSources.Select(source => source as IThermalSource).ToList();
        }

        public List<ITemperaturePoint> GetFrontSkinPoints()
        {
            if (FrontSkinPoints == null)
                return new List<ITemperaturePoint>();

            return FrontSkinPoints.Select(source => source as ITemperaturePoint).ToList();
        }

        public List<ITemperaturePoint> GetBackSkinPoints()
        {
            if (BackSkinPoints == null)
                return new List<ITemperaturePoint>();

            return BackSkinPoints.Select(source => source as ITemperaturePoint).ToList();
        }

        /// <summary>
        /// Searches thermal sources, then group sources, then dependent sources, and returns the
        /// first element whose Name equals the argument. A name defined in several collections
        /// resolves to the thermal source first, and no match returns null.
        /// </summary>
        public ISource GetSource(string name)
        {
            ISource source = null;

            source = ThermalSources.FirstOrDefault(x => x.Name == name);
            if (source != null)
                return source;

            source = GroupSources.FirstOrDefault(x => x.Name == name);
            if (source != null)
                return source;

            source = DependentSources.FirstOrDefault(x => x.Name == name);
            return source;
        }

        /// <summary>
        /// Filename and Source are marked XmlIgnore, so LoadModelInstance sets them after this
        /// returns.
        /// </summary>
        private static TransientCharacterization FromXml(string xml)
        {
            return SerializationUtilities.XmlDeserialize<TransientCharacterization>(xml);
        }

        private static string ToXml(TransientCharacterization characterization)
        {
            var xml = SerializationUtilities.XmlSerialize<TransientCharacterization>(characterization);
            return xml;
        }

        [XmlIgnore]
        public string Filename { get; set; }

        [XmlIgnore]
        public FileSource Source { get; set; }

        public ITransientCharacterizationInformation GetInformation()
        {
            return Information;
        }

        /// <summary>
        /// Copies the information elements into a dictionary keyed by ElementName; when two
        /// elements share a name, the later value overwrites the earlier one. Missing information,
        /// or information with no elements, yields an empty dictionary.
        /// </summary>
        public Dictionary<string, string> GetInformationElements()
        {
            var elements = new Dictionary<string, string>();

            if (Information != null && Information.InformationElements != null && Information.InformationElements.Count > 0)
            {
                foreach (var infoElement in Information.InformationElements)
                {
                    elements[infoElement.ElementName] = infoElement.ElementValue;
                }
            }

            return elements;
        }

        /// <summary>
        /// The constants set is chosen by comparing its Name to the enum member's name text
        /// together with an exact Type; for example, TransientTraceType.FrontSkinPoints matches a
        /// set named "FrontSkinPoints". The first matching set is used, then its first path with
        /// the given location. If either lookup fails, the method throws rather than returning
        /// null, with a message pointing at the characterization file.
        /// </summary>
        public ITransientConstantPath GetConstantPath(TransientTraceType constantsName, TransientConstantsType type, string location)
        {
            var constants = TransientConstantList.Find(item => item.Name == constantsName.ToString() && item.Type == type);
            if (constants == null)
                throw new Exception(string.Format("Unable to find '{0}' constants of type '{1}'.\nPlease check the characterization file.", constantsName, type));

            var path = constants.Paths.FirstOrDefault(item => item.Location == location);
            if (path == null)
                throw new Exception(string.Format("Unable to find path for location '{0}' in constants: '{1}/{2}'.\nPlease check the characterization file.", location, constantsName, type));

            return path;
        }

        public static ITransientCharacterization LoadModelInstance(ConfigFile config)
        {
            try
            {
                // Order matters here. Filename and Source are set after deserialization because
                // they are excluded from the XML. RestoreGroups runs last, so config.ModelInstance
                // already refers to the model if a group names an undefined source.
                var characterization = FromXml(config.LoadContents());
                characterization.Filename = config.Name;
                // When the config carries no source, one is built from its Location.
                characterization.Source = config.Source ?? new FileSource(config.Location);
                config.ModelInstance = characterization;
                characterization.RestoreGroups();
                return characterization;
            }
            catch (Exception exception)
            {
                // A parse failure wrapped by the serializer, or any InvalidOperationException, is
                // reported as bad XML with the inner exception as the cause. Every other error,
                // such as the missing-source exception from RestoreGroups, is wrapped with its
                // message included.
                if (exception.InnerException is System.Xml.XmlException || exception is InvalidOperationException)
                    throw new Exception(string.Format("Error loading '{0}' characterization: incorrect XML format.", config.Name), exception.InnerException);

                throw new Exception(string.Format("Error loading '{0}' characterization:\n{1}", config.Name, exception.Message), exception);
            }
        }

        public void SaveModelInstance(ConfigFile config, bool checkThermalManagementDevices = true)
        {
            try
            {
                // Validation runs with use-case checks on and before anything is serialized. A
                // ValidationException therefore stops the save and is rewrapped by the catch
                // below, and config.ModelInstance is only updated once serialization has
                // succeeded.
                Validate(Filename, checkThermalManagementDevices, true);

                var xml = ToXml(this);
                config.ModelInstance = this;
                config.SaveContents(xml);
            }
            catch (Exception exception)
            {
                // Same error mapping as loading, with wording for saving. The second branch keeps
                // the original exception as the inner exception but does not copy its message into
                // the new one.
                if (exception.InnerException is System.Xml.XmlException || exception is InvalidOperationException)
                    throw new Exception(string.Format("Error saving '{0}' Characterization: XML is incorrect.", config.Name), exception.InnerException);

                throw new Exception(string.Format("Error saving '{0}' Characterization", config.Name), exception);
            }
        }
    
        /// <summary>
        /// For each group, replaces every listed thermal source, in place by index, with the entry
        /// of the same name from the top-level ThermalSources, so after loading the group members
        /// and top-level sources are the same objects. A group naming a source that is not defined
        /// at the top level throws, naming both the source and the group.
        /// </summary>
        protected void RestoreGroups()
        {
            foreach (GroupSource group in GroupSources)
            {
                List<ThermalSource> sources = group.ThermalSources;
                for (int i = 0; i < sources.Count; i++)
                {
                    string src_name = sources[i].Name;
                    ThermalSource src = this.ThermalSources.FirstOrDefault(x => x.Name == src_name);
                    if (src == null)
                    {
                        throw new Exception("Missing thermal source definition for " + src_name + " used in group " + group.Name);
                    }
                    sources[i] = src;
                }
            }
        }

        //This method will validate the characterization(to be sure we have complete data for later export process)
        public void Validate(string characterizationName, bool usingThermalManagement = false, bool validateUseCase = false)
        {
            string messagePrefix = string.Format("Characterization '{0}'", characterizationName);

            if (validateUseCase)
            {
                // When use-case checking is requested but there are no use cases, the method
                // returns here. In that case the sensor, source, skin point and dependent-source
                // checks further down are not run for that call.
                if (PowerProfileUseCases == null || PowerProfileUseCases.Count == 0)
                {
                    return;
                }

                // Each use case needs a name and at least one source. Each source must name an
                // existing thermal source and may carry limits and options, which are checked
                // below.
                PowerProfileUseCases.Apply(useCase =>
                {
                    if (useCase.Name == null)
                        throw new ValidationException(string.Format("{0} has a PowerProfileUseCase which is missing the Name", messagePrefix));

                    if (useCase.UseCaseSources == null || useCase.UseCaseSources.Count == 0)
                        throw new ValidationException(string.Format("{0} has PowerProfileUseCase '{1}' that has no UseCaseSources", messagePrefix, useCase.Name));

                    // Taken once per use case, since ThermalSourceNames builds a new list on every
                    // read.
                    var validSources = ThermalSourceNames.ToList();
                    useCase.UseCaseSources.Apply(source =>
                    {
                        if (source.Name == null)
                            throw new ValidationException(string.Format("{0} has PowerProfileUseCase '{1}' that has a UseCaseSource missing the name", messagePrefix, useCase.Name));

                        if (!validSources.Contains(source.Name))
                            throw new ValidationException(string.Format("{0} has PowerProfileUseCase '{1}' that has UseCaseSource '{2}' which is not a valid source", messagePrefix, useCase.Name, source.Name));

                        // A limit that is present must be zero or more; a null limit is skipped.
                        if (source.LowerLimit != null && source.LowerLimit < 0 && source.LowerLimit.HasValue)
                            throw new ValidationException(string.Format("PowerProfileUseCase '{0}' has UseCaseSource '{1}' that has an invalid LowerLimit", useCase.Name, source.Name));

                        if (source.UpperLimit != null && source.UpperLimit < 0 && source.UpperLimit.HasValue)
                            throw new ValidationException(string.Format("PowerProfileUseCase '{0}' has UseCaseSource '{1}' that has an invalid UpperLimit", useCase.Name, source.Name));

                        // The ordering check needs both limits to be present: LowerLimit 5 with
                        // UpperLimit 3 throws, while LowerLimit 5 with no UpperLimit passes.
                        if (source.LowerLimit != null && source.UpperLimit != null &&
                            source.LowerLimit > source.UpperLimit && source.LowerLimit.HasValue & source.UpperLimit.HasValue)
                            throw new ValidationException(string.Format("UseCaseSource '{0}' has LowerLimit that is greater than UpperLimit", source.Name));

                        // A source without options passes; this return exits only the current
                        // source's lambda.
                        if (source.Options == null || source.Options.Count == 0)
                            return;

                        source.Options.Apply(option =>
                        {
                            if (option.Name == null)
                                throw new ValidationException(string.Format("UseCaseSource '{0}' has a SourceOption that is missing the Name", source.Name));

                            // An option value of double.MinValue is treated as unset and rejected.
                            if (option.Value == double.MinValue)
                                throw new ValidationException(string.Format("UseCaseSource '{0}' has a SourceOption that has an invalid Value", source.Name));
                        });
                    });
                });
            }

            // A characterization needs at least one thermal sensor and one thermal source,
            // whatever the use-case setting.
            if (ThermalSensorNames == null || ThermalSensorNames.Count == 0)
                throw new ValidationException(string.Format("{0} has no ThermalSensors", messagePrefix));

            if (ThermalSourceNames == null || ThermalSourceNames.Count == 0)
                throw new ValidationException(string.Format("{0} has no Sources", messagePrefix));


            //Check the TemperaturePoints: with TemperaturePlotInformation all points need XValue and YValue; without it no point may have both
            if (Information != null)
            {
                if (Information.TemperaturePlotInformation != null)
                {
                    // With plot information, every front and back skin point also needs a name.
                    FrontSkinPoints.Apply(source =>
                    {
                        if (source.Name == null)
                            throw new ValidationException(string.Format("{0} has a FrontSkinPoint that is missing the name", messagePrefix));

                        if (source.XValue == null)
                            throw new ValidationException(string.Format("{0} has a FrontSkinPoint '{1}' that is missing the XValue", messagePrefix, source.Name));

                        if (source.YValue == null)
                            throw new ValidationException(string.Format("{0} has a FrontSkinPoint '{1}' that is missing the YValue", messagePrefix, source.Name));
                    });

                    BackSkinPoints.Apply(source =>
                    {
                        if (source.Name == null)
                            throw new ValidationException(string.Format("{0} has a BackSkinPoint that is missing the name", messagePrefix));

                        if (source.XValue == null)
                            throw new ValidationException(string.Format("{0} has a BackSkinPoint '{1}' that is missing the XValue", messagePrefix, source.Name));

                        if (source.YValue == null)
                            throw new ValidationException(string.Format("{0} has a BackSkinPoint '{1}' that is missing the YValue", messagePrefix, source.Name));
                    });
                }
                else
                {
                    // Without plot information, a point that has only one of the two coordinates,
                    // or neither, is accepted.
                    FrontSkinPoints.Apply(source =>
                    {
                        if (source.XValue != null)
                        {
                            if (source.YValue != null)
                            {
                                throw new ValidationException(string.Format("{0} has FrontSkinPoint '{1}' that has XValue and YValue. Information is missing TemperaturePlotInformation", messagePrefix, source.Name));
                            }
                        }
                    });

                    BackSkinPoints.Apply(source =>
                    {
                        if (source.XValue != null)
                        {
                            if (source.YValue != null)
                            {
                                throw new ValidationException(string.Format("{0} has BackSkinPoint '{1}' that has XValue and YValue. Information is missing TemperaturePlotInformation", messagePrefix, source.Name));
                            }
                        }
                    });
                }
            }

            //The resistance networks must contain definitions for use case Dependent Sources
            var dependentSources = GetDependentSources()
                            .SelectMany(source => source.GetContributingSources().Select(item => item.SourceName))
                            .ToList();

            // Collects the Source of every node in every path of every constants set, with
            // duplicates removed. Each contributing name of a dependent source must appear among
            // these, and contributing names that repeat stay repeated in the missing list.
            var resistanceSources = TransientConstantList
                            .SelectMany(paths => paths.GetTransientConstantPathList().SelectMany(nodes => nodes.GetNodes().Select(item => item.Source)))
                            .Distinct()
                            .ToList();

            //Find the missing sources(missing in the resistance networks)
            List<string> missingSources = dependentSources.Where(source => !resistanceSources.Contains(source)).ToList();

            //if list is empty, this check passes.
            if (missingSources.Count == 0)
                return;

            //OTHERWISE, we should throw the error: see names of missing sources:
            string missingMessage = string.Format("'{0}' has Dependent source(s) that don't exist in the resistance networks", messagePrefix);
            //pretty this up to have names of the missing sources:
            StringBuilder messageMissingSources = new StringBuilder();
            // For example, contributing sources "CPU" and "GPU" with only "CPU" in the networks
            // produce a detail line of "Extra Sources:" followed by GPU. This detail text travels
            // as the inner exception's message, not in the main message.
            messageMissingSources.AppendFormat("Extra Sources: {0}", missingSources.ToDelimited(", "));
            messageMissingSources.AppendLine();
            throw new ValidationException(missingMessage, new Exception(messageMissingSources.ToString()));
        }
    }
}
