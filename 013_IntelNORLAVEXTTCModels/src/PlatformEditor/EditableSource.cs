/*
 * Wraps one named source for editing in three forms at once: a thermal, a dependent and a group
 * source. Type says which form is current. Each constructor either copies an existing source into
 * its matching slot or starts from a fresh one, and builds fresh objects for the other two slots.
 * It then sets Name and Type through their setters so every slot carries the same name. Name
 * changes go into all three objects, so switching Type keeps the name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Intel.NORLAVEX.TTC.Enums;
using Intel.NORLAVEX.TTC.Interfaces.Characterization;
using Intel.NORLAVEX.TTC.Models.Characterization;

namespace Intel.NORLAVEX.TTC.Models.PlatformEditor
{
    public class EditableSource : INotifyPropertyChanged
    {
        public TransientCharacterization Characterization;

        public event PropertyChangedEventHandler PropertyChanged;

        private string _name;
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                // The equality check stops a repeated assignment of the same name from raising
                // PropertyChanged. Because _name starts null, any non-null first assignment in a
                // constructor passes this check and reaches all three objects.
                if (_name != value)
                {
                    _name = value;
                    EditableThermalSource.Name = value;
                    EditableDependentSource.Name = value;
                    EditableGroupSource.Name = value;
                    this.NotifyPropertyChanged("Name");
                }
            }
        }

        public string ListDisplayName
        {
            get
            {
                // Only the dependent form is tagged: a dependent source named Fan shows as "Fan
                // (Dependent)", while thermal and group sources show the bare name.
                return this.Name + (this.Type == EditableSourceType.Dependent ? " (Dependent)" : "");
            }
        }

        private EditableSourceType _type;
        public EditableSourceType Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    // TypeChanged is raised before PropertyChanged, so its handlers run first and
                    // already see the new Type stored.
                    NotifyTypeChanged();

                    NotifyPropertyChanged("Type");
                }
            }
        }

        public ThermalSource EditableThermalSource { get; set; }
        public DependentSource EditableDependentSource { get; set; }

        public List<ThermalSource> GroupSources
        {
            get
            {
                // Returns the group object's own list, or null when no group object is set.
                if (EditableGroupSource != null) return EditableGroupSource.ThermalSources;
                return null;
            }

            set
            {
                // A value is stored and announced only when its list reference differs from the
                // current one. Assignments are ignored when EditableGroupSource is null.
                if (EditableGroupSource != null && value != EditableGroupSource.ThermalSources)
                {
                    EditableGroupSource.ThermalSources = value;
                    this.NotifyPropertyChanged("GroupSources");
                }
            }
        }
        public GroupSource EditableGroupSource { get; set; }

        public EditableSource(TransientCharacterization characterization, string name, EditableSourceType type)
        {
            this.Characterization = characterization;
            this.EditableThermalSource = new ThermalSource() { Name = name };
            this.EditableDependentSource = new DependentSource() { Name = name };
            this.EditableGroupSource = new GroupSource() { Name = name };
            this.Name = name;
            this.Type = type;
        }

        public EditableSource(TransientCharacterization characterization)
        {
            this.Characterization = characterization;
            // Name is still null here, so these slots start unnamed; the Name assignment below
            // gives all three "Untitled".
            this.EditableThermalSource = new ThermalSource() { Name = this.Name };
            this.EditableDependentSource = new DependentSource() { Name = this.Name };
            this.EditableGroupSource = new GroupSource() { Name = this.Name };
            this.Name = "Untitled";
            this.Type = EditableSourceType.Thermal;
        }

        public EditableSource(TransientCharacterization characterization, IThermalSource thermalSource)
        {
            this.Characterization = characterization;
            // The as cast gives null rather than throwing if Copy returns something that is not a
            // ThermalSource.
            this.EditableThermalSource = thermalSource.Copy() as ThermalSource;
            this.EditableDependentSource = new DependentSource() { Name = this.Name };
            this.EditableGroupSource = new GroupSource() { Name = this.Name };
            this.Name = thermalSource.Name;
            this.Type = EditableSourceType.Thermal;
        }

        public EditableSource(TransientCharacterization characterization, IDependentSource dependentSource)
        {
            this.Characterization = characterization;
            this.EditableThermalSource = new ThermalSource() { Name = this.Name };
            this.EditableDependentSource = dependentSource.Copy() as DependentSource;
            this.EditableGroupSource = new GroupSource() { Name = this.Name };
            this.Name = dependentSource.Name;
            this.Type = EditableSourceType.Dependent;
        }

        public EditableSource(TransientCharacterization characterization, IGroupSource groupSource)
        {
            this.Characterization = characterization;
            this.EditableThermalSource = new ThermalSource() { Name = this.Name };
            this.EditableDependentSource = new DependentSource() { Name = this.Name };
            this.EditableGroupSource = groupSource.Copy() as GroupSource;
            this.Name = groupSource.Name;
            this.Type = EditableSourceType.Group;
        }

        /// <summary>
        /// A plain delegate field, not an event. It is still null while the constructors set Type,
        /// so constructing an object never raises TypeChanged.
        /// </summary>
        public TypeChangedHandler TypeChanged;

        private void NotifyTypeChanged()
        {
            if (this.TypeChanged != null)
            {
                EditableSourceTypeChangedEventArgs args = new EditableSourceTypeChangedEventArgs();
                this.TypeChanged(this, args);
            }
        }

        /// <summary>
        /// Rebuilds the dependent source's contributing list against the given thermal sources, and
        /// does nothing for other types. Entries whose SourceName matches a thermal source keep
        /// their coefficient and order, the others are dropped, and each thermal source not yet
        /// present is appended with Coef 0. For example, existing A (2) and B (3) with thermal
        /// sources B and C give B (3), C (0).
        /// </summary>
        public void UpdateContributingSourceList(List<ThermalSource> thermalSources)
        {
            if (this.Type == EditableSourceType.Dependent)
            {
                var newList = (
                    from cs in EditableDependentSource.GetContributingSources()
                    let src = thermalSources.FirstOrDefault(s => s.Name.Equals(cs.SourceName))
                    where src != null
                    select cs as ContributingSource).ToList();

                // The query is deferred, so each lookup in newList sees entries added earlier in
                // this loop. A name listed twice in thermalSources is therefore appended once.
                foreach (var newSource in (
                    from eachSource in thermalSources
                    let oldContributingSource = newList.FirstOrDefault(src => src.SourceName.Equals(eachSource.Name))
                    where oldContributingSource == null
                    select new ContributingSource()
                    {
                        SourceName = eachSource.Name,
                        Coef = 0
                    }))
                {
                    newList.Add(newSource);
                }

                // The rebuilt list replaces the old one as a new object instead of editing it in
                // place.
                EditableDependentSource.ContributingSources = newList;
            }
        }

        private void NotifyPropertyChanged(string p)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(p));
            }
        }

        /// <summary>
        /// Lists that show the object without a display member therefore show its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
