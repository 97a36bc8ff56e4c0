/*
 * One-way copying of named public properties or fields from an INotifyPropertyChanged source to
 * any destination object, using reflection. Each binding is checked and copied once when added,
 * then recorded under its source name. On PropertyChanged, every target registered for that name
 * is copied again, passing through its converter if it has one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Data;

namespace Intel.NORLAVEX.Common.Utilities.Binding
{
    /// <summary>
    /// One source-to-destination member pair with an optional converter; the single-name
    /// constructor uses the same name on both sides.
    /// </summary>
    public class PropertyBinding
    {
        public string SourceProperty;
        public string DestProperty;
        public IValueConverter Converter;
        
        public PropertyBinding(string s, string d, IValueConverter converter = null)
        {
            this.SourceProperty = s;
            this.DestProperty = d;
            this.Converter = converter;

        }

        public PropertyBinding(string p)
            : this(p, p, null)
        {

        }
    }

    public class CustomBinding
    {
        public readonly INotifyPropertyChanged Source;
        public readonly object Destination;
        
        public CustomBinding(INotifyPropertyChanged src, object dst)
        {
            Source = src;
            Destination = dst;
            _Properties = new Dictionary<string, List<TargetProperty>>();
            src.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Throws ArgumentException before changing anything if either name is missing. Otherwise
        /// it copies the current value at once so the destination starts in sync. Adding the same
        /// pair twice keeps both, and each change then copies twice.
        /// </summary>
        public void AddPropertyBinding(string SourceProperty, string DestProperty, IValueConverter Converter = null)
        {
            if (!PropertyExist(Source, SourceProperty))
            {
                throw new ArgumentException("There is no such field or property named " + SourceProperty + " in " + Source.GetType().ToString());
            }
            if (!PropertyExist(Destination, DestProperty))
            {
                throw new ArgumentException("There is no such field or property named " + DestProperty + " in " + Destination.GetType().ToString());
            }
            
            TargetProperty NewProp = new TargetProperty(DestProperty, Converter);

            UpdateProperty(SourceProperty, NewProp);

            if (_Properties.ContainsKey(SourceProperty))
            {
                _Properties[SourceProperty].Add(NewProp);
            }
            else
            {
                List<TargetProperty> t = new List<TargetProperty>();
                t.Add(NewProp);
                _Properties.Add(SourceProperty, t);
            }
        }

        public void AddPropertyBinding(string Property, IValueConverter Converter = null)
        {
            AddPropertyBinding(Property, Property, Converter);
        }

        /// <summary>
        /// Removes every target with that destination name under the source key, leaving a possibly
        /// empty list; an unknown source name does nothing.
        /// </summary>
        public void RemovePropertyBinding(string SourcProperty, string DestProperty)
        {
            if (_Properties.ContainsKey(SourcProperty) && _Properties[SourcProperty] != null)
                _Properties[SourcProperty].RemoveAll(tp => tp.PropertyName == DestProperty);
        }

        public void RemovePropertyBinding(string Property)
        {
            RemovePropertyBinding(Property, Property);
        }

        /// <summary>
        /// The getter builds a new list each time, so editing it does not change the bindings. The
        /// setter clears all bindings and re-adds them, copying each value again; a missing name
        /// throws partway, keeping the ones already added.
        /// </summary>
        public IEnumerable<PropertyBinding> Properties
        {
            get
            {
                List<PropertyBinding> l = new List<PropertyBinding>();
                foreach (var s in _Properties.Keys)
                {
                    foreach (var p in _Properties[s])
                    {
                        l.Add(new PropertyBinding(s, p.PropertyName, p.Converter));
                    }
                }
                return l;
            }
            set
            {
                _Properties.Clear();
                foreach (var p in value)
                {
                    AddPropertyBinding(p.SourceProperty, p.DestProperty, p.Converter);
                }
            }

        }

        /// <summary>
        /// The converter gets the destination object's type as targetType, not the member's type,
        /// with null parameter and culture.
        /// </summary>
        private void UpdateProperty(string SourcePropertyName, TargetProperty tp)
        {
            if (tp.Converter != null)
            {
                SetObjectValue(Destination,
                    tp.Converter.Convert(GetObjectValue(Source, SourcePropertyName),
                    Destination.GetType(),null,null), tp.PropertyName);
            }
            else
            {
                SetObjectValue(Destination, GetObjectValue(Source, SourcePropertyName), tp.PropertyName);
            }
        }

        /// <summary>
        /// A public property wins over a field of the same name; AddPropertyBinding has already
        /// checked that one of them exists.
        /// </summary>
        private static void SetObjectValue(object dst, object value, string PropertyName)
        {
            if (dst.GetType().GetProperty(PropertyName) != null)
                dst.GetType().GetProperty(PropertyName).SetValue(dst, value);
            else dst.GetType().GetField(PropertyName).SetValue(dst, value);
        }

        private static object GetObjectValue(object obj, string PropertyName)
        {
            if (obj.GetType().GetProperty(PropertyName) != null)
            {
                return obj.GetType().GetProperty(PropertyName).GetValue(obj);
            }
            else
            {
                return obj.GetType().GetField(PropertyName).GetValue(obj);
            }
        }


        /// <summary>
        /// Uses the same property-then-field lookup as the getter and setter, so validation matches
        /// what they will access.
        /// </summary>
        private static bool PropertyExist(object obj, string PropertyName)
        {
            if (obj.GetType().GetProperty(PropertyName) != null)
                return true;
            if (obj.GetType().GetField(PropertyName) != null)
                return true;

            return false;
        }

        /// <summary>
        /// Only an exact match on a bound source name triggers copying; other names are ignored.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_Properties.ContainsKey(e.PropertyName))
            {
                foreach (var p in _Properties[e.PropertyName])
                {
                    UpdateProperty(e.PropertyName, p);
                }
            }
        }

        #region Internal
        private class TargetProperty
        {
            public string PropertyName;
            public IValueConverter Converter;
            public TargetProperty(string name, IValueConverter converter = null)
            {
                Converter = converter;
                PropertyName = name;
            }
        }

        /// <summary>
        /// Maps a source member name to all its targets, so one source value can feed several
        /// destination members.
        /// </summary>
        private Dictionary<string, List<TargetProperty>> _Properties;
        #endregion
    }
}
