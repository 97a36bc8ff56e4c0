using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Linq;
using System.Diagnostics;
using System.Xml.Serialization;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Extensions;
using Intel.NORLAVEX.Common.Utilities;

namespace Intel.NORLAVEX.Common.Models
{
    /// <summary>
    /// Base class for all data-bound models.
    /// </summary>
    /// <remarks>
    /// Implements INotifyPropertyChanged and IDataErrorInfo
    /// </remarks>
    public abstract class ObservableObject : IObservableObject, INotifyPropertyChanged, IDataErrorInfo
    {
        #region Private Properties

        /// <summary>
        /// State for all bound models. Tracking stays off until EnableTracking is called. Change
        /// notifications are always raised, but validation runs on a change only while tracking is
        /// enabled.
        /// </summary>
        private bool _hasChanges;
        private bool _isNew;
        private bool _isEnabled = true;
        private bool _isSelected;
        private bool _isInvalid;
        private readonly List<ObservableObject> _children = new List<ObservableObject>();

        #endregion

        #region Constructors
        protected ObservableObject()
        {
            // Raised during construction, when there are no subscribers yet and tracking is off,
            // so this neither validates nor flags changes.
            IsNew = true;
        }
        #endregion

        #region State Objects

        /// <summary>
        /// Specifies whether the object has been modified since
        /// the last save operation. Not used for child objects.
        /// </summary>
        [XmlIgnore()]
        public bool HasChanges
        {
            get { return _hasChanges; }
            set
            {
                // Notifies only on a real change. HasChanges is in the IsTrackingProperty list, so
                // this notification never marks the object itself as changed.
                if (_hasChanges != value)
                {
                    _hasChanges = value;
                    NotifyPropertyChanged("HasChanges");
                }
            }
        }

        /// <summary>
        /// Specifies whether the object is new and has not 
        /// yet been saved in which case we don't run validations
        /// </summary>
        [XmlIgnore()]
        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                if (_isNew != value)
                {
                    _isNew = value;
                    NotifyPropertyChanged("IsNew");
                }
            }
        }

        /// <summary>
        /// Specifies whether the object is selected
        /// </summary>
        [XmlIgnore()]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Specifies whether the object is enabled
        /// </summary>
        [XmlIgnore()]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    NotifyPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// Specifies whether the object contains any invalidated fields
        /// </summary>
        [XmlIgnore()]
        public bool IsInvalid
        {
            get { return _isInvalid; }
            set
            {
                if (_isInvalid != value)
                {
                    _isInvalid = value;
                    NotifyPropertyChanged("IsInvalid");
                }
            }
        }

        /// <summary>
        /// Determines whether tracking property changes is enabled
        /// </summary>
        [XmlIgnore()]
        public bool TrackingEnabled { get; private set; }

        /// <summary>
        /// Collection of children to track
        /// </summary>
        protected List<ObservableObject> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Add child to be tracked
        /// </summary>
        /// <param name="child">Child object.</param>
        protected void SetupChildTracking(ObservableObject child)
        {
            // The Contains guard stops a second subscription, which would run the handler twice
            // for every child event.
            if (!Children.Contains(child))
            {
                child.PropertyChanged += ChildItem_OnPropertyChanged;
                Children.Add(child);
            }
        }

        /// <summary>
        /// Remove child tracking
        /// </summary>
        /// <param name="child">Child object.</param>
        protected void RemoveChildTracking(ObservableObject child)
        {
            if (Children.Contains(child))
            {
                child.PropertyChanged -= ChildItem_OnPropertyChanged;
                Children.Remove(child);
            }
        }

        /// <summary>
        /// Clear all tracked children
        /// </summary>
        protected void ClearChildTracking()
        {
            // Unsubscribe before clearing, or dropped children would keep raising HasChanges and
            // IsInvalid on this parent.
            Children.Apply(item => item.PropertyChanged -= ChildItem_OnPropertyChanged);
            Children.Clear();
        }

        /// <summary>
        /// Handle the PropertyChanged event from children to propagate the HasChanges and IsInvalid properties
        /// </summary>
        /// <param name="sender">Child that is changing.</param>
        /// <param name="e">Changed properties.</param>
        protected void ChildItem_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Throws InvalidCastException if this handler is attached to a source that is not an
            // ObservableObject.
            var child = (ObservableObject) sender;

            switch (e.PropertyName)
            {
                case "HasChanges":
                    // Changes only propagate upward as true. A child that clears its flag does not
                    // clear the parent; use ClearHasChanges for that.
                    if (child.HasChanges)
                        HasChanges = true;
                    break;
                case "IsInvalid":
                    // Recomputed from the whole child tree and this object's own errors. One child
                    // becoming valid does not clear the parent while another child is still
                    // invalid.
                    UpdateIsInvalid();
                    break;
            }
        }

        /// <summary>
        /// Enable tracking for the given list of children.
        /// </summary>
        /// <param name="children">Children to track.</param>
        /// <param name="parent">Parent to manage notifications.</param>
        public static void EnableTracking(IEnumerable<ObservableObject> children, ObservableObject parent)
        {
            // Each item gets tracking with no parent of its own and is then registered here. Items
            // that are already registered are not subscribed twice.
            children.Apply(item =>
            {
                item.EnableTracking();
                parent.SetupChildTracking(item);
            });
        }

        /// <summary>
        /// Disable tracking for the given list of children.
        /// </summary>
        /// <param name="children">Children to track.</param>
        /// <param name="parent">Parent that manages notifications.</param>
        public static void DisableTracking(IEnumerable<ObservableObject> children, ObservableObject parent)
        {
            children.Apply(item =>
            {
                item.DisableTracking();
                parent.RemoveChildTracking(item);
            });
        }

        /// <summary>
        /// Enable tracking of changes and validation
        /// </summary>
        public void EnableTracking()
        {
            EnableTracking(null);
        }

        /// <summary>
        /// Enable tracking of changes and validation against a parent
        /// </summary>
        protected void EnableTracking(ObservableObject parent)
        {
            // Set first so that notifications raised during child setup already validate. The
            // parent is registered before ValidateAll, so it hears this object's resulting
            // IsInvalid change.
            TrackingEnabled = true;

            this.PropertyChanged += ItemPropertyChanged;
            if (parent != null)
                parent.SetupChildTracking(this);
            EnableChildTracking(); // Tracking of this object and its children.
            // false records errors without raising per-field notifications. IsInvalid still
            // notifies when its value changes.
            ValidateAll(false);
        }

        /// <summary>
        /// Clears the whole tree, children first, then this object. Call it after a successful
        /// save.
        /// </summary>
        public void ClearHasChanges()
        {
            Children.Apply(item => item.ClearHasChanges());
            HasChanges = false;
        }

        /// <summary>
        /// Allow classes to enable tracking on child items as well as the immediate
        /// item; this method is invoked when EnableTracking is called.
        /// </summary>
        protected void EnableChildTracking(IEnumerable<ObservableObject> children)
        {
            // A null collection is allowed and ignored, so overrides can pass a child collection
            // that may not exist yet.
            if (children == null)
                return;
            children.Apply(item => item.EnableTracking(this));
        }

        /// <summary>
        /// Allow classes to disable tracking on child items as well as the immediate
        /// item; this method is invoked when DisableTracking is called.
        /// </summary>
        protected void DisableChildTracking(IEnumerable<ObservableObject> children)
        {
            if (children == null)
                return;
            children.Apply(item => item.DisableTracking(this));
        }

        /// <summary>
        /// Allow classes to enable tracking on child items of this class
        /// and provide notification to this parent.
        /// </summary>
        /// <remarks>
        /// If you need to track child models you can override this method
        /// in your class to activate this child objects to track changes
        /// and propagate state back to this parent (EnableChildTracking)
        ///
        /// </remarks>
        protected virtual void EnableChildTracking()
        {
            // override to enable child items that should be tracked as well
        }

        /// <summary>
        /// Disables tracking of changes and validation
        /// </summary>
        public void DisableTracking()
        {
            DisableTracking(null);
        }

        /// <summary>
        /// Disables tracking of changes and validation for a parent
        /// </summary>
        protected void DisableTracking(ObservableObject parent)
        {
            // Disabling discards the unsaved-changes flag.
            HasChanges = false;

            TrackingEnabled = false;
            PropertyChanged -= ItemPropertyChanged;
            // Children are disabled recursively and then unsubscribed from this parent.
            Children.Apply(item => item.DisableTracking());
            ClearChildTracking();
        }

        /// <summary>
        /// Determines if a property is excluded from change tracking and validation.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <returns>True if the property is not tracked.</returns>
        public virtual bool IsTrackingProperty(string propertyName)
        {
            // ReSharper disable once RedundantCaseLabel
            switch (propertyName)
            {
                // These bookkeeping names are never validated and never set HasChanges. IsNew and
                // IsEnabled are not listed, so changing them while tracking is on marks the object
                // as changed.
                case "HasChanges":
                case "IsSelected":
                case "IsInvalid":
                case "ValidationErrorMessage":
                case "DataErrors":
                case "Error":
                // The empty name is what SetRecordDataError raises. Without this case, a
                // record-level error refresh would set HasChanges.
                case "":
                    return true;
            }
            return false;
        }
        #endregion

        #region INotifyProperyChanged Implementation

        /// <summary>
        /// INotifyPropertyChanged implementation. Used to notify the UI that
        /// model property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Call this method to notify listeners of property changes
        /// </summary>
        /// <param name="propertyName">Property name that changed.</param>
        /// <remarks>
        /// Typically called inside a property's setter like this:
        /// NotifyListeners("CompanyName");
        ///
        /// Each call triggers the PropertyChanged event with a new 
        /// PropertyChangedEventArgs object which is time consuming.
        /// </remarks>
        protected void NotifyPropertyChanged(string propertyName)
        {
            // Validation runs before listeners are notified, so a binding that re-reads the
            // indexer sees the new error. Passing false keeps Validate from calling back into this
            // method.
            if (TrackingEnabled && IsValidationProperty(propertyName))
                Validate(propertyName, false);

            // The handler is copied to a local, so the null check and the invocation use the same
            // delegate.
            var handler = PropertyChanged;
            if (handler != null)
            {
                var pc = new PropertyChangedEventArgs(propertyName);
                handler(this, pc);
            }
        }

        /// <summary>
        /// Checks that the named property exists on this object.
        /// </summary>
        /// <param name="propertyName">Parameter name.</param>
        [Conditional("DEBUG")]
        private void CheckPropertyExists(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return;

            var type = GetType();
            if (type.GetProperty(propertyName) == null)
            {
                var message = string.Format(Resources.LogResources.DebugInvalidProperty, propertyName, type.FullName);
                Debug.Fail(message);
            }
        }
        #endregion

        #region Validation Code

        /// <summary>
        /// IDataErrorInfo Interface implementation properties and methods
        /// let indicate the validation errors. WPF uses these properties
        /// to determine whether fields are valid in the UI and to bind
        /// errors to the UI.
        /// </summary>
        [XmlIgnore()]
        public Dictionary<string, string> DataErrors => _dataErrors ?? (_dataErrors = new Dictionary<string, string>());

        /// <summary>
        /// IDataErrorInfo Interface memember - General error Error.Error
        /// </summary>
        public string Error => _dataError;

        /// <summary>
        /// IDataErrorInfo Interface item indexer implementation.
        /// </summary>
        /// <param name="fieldName">Field Name.</param>
        /// <returns>Data Error.</returns>
        public string this[string fieldName] => GetFieldDataError(fieldName);

        // ReSharper disable once InconsistentNaming
        private Dictionary<string, string> _dataErrors;

        // ReSharper disable once InconsistentNaming
        private string _dataError;

        /// <summary>
        /// Internally tracks when validation messages are being set
        /// to avoid endless validation messages from children.
        /// </summary>
        private bool _notifyingValidationError;

        /// <summary>
        /// Event to enable notification of validation handling
        /// </summary>
        public event PropertyValidatingEventHandler ValidatingInputData;

        /// <summary>
        /// Validation event handler delegate
        /// </summary>
        /// <param name="sender">Object sending event.</param>
        /// <param name="e">Event arguments.</param>
        public delegate void PropertyValidatingEventHandler(object sender, PropertyChangedEventArgs e);

        /// <summary>
        /// Internal method to fire the event notification
        /// </summary>
        /// <param name="sender">Object instance.</param>
        /// <param name="e">Event data.</param>
        public void OnValidatingInputData(object sender, PropertyChangedEventArgs e)
        {
            if (ValidatingInputData != null)
                ValidatingInputData(sender, e);
        }

        protected void SetIsInvalid()
        {
            // Reflects only this object's own errors. UpdateIsInvalid calls it only when no child
            // is invalid.
            IsInvalid = (DataErrors.Count > 0);

            if (!IsInvalid)
                _dataError = null;
        }

        /// <summary>
        /// Determines whether any child models are invalid
        /// </summary>
        /// <returns>True if any children are invalid.</returns>
        protected bool AreAnyChildrenInvalid()
        {
            // Depth-first over the whole tree. It runs on every child IsInvalid change, so its
            // cost grows with the size of the tree.
            return Children.Any(item => item.IsInvalid || item.AreAnyChildrenInvalid());
        }

        /// <summary>
        /// Checks whether any children and this object are in an invalid state.
        /// Updates the IsInvalid property accordingly.
        /// </summary>
        /// <returns>True if this object or any children are invalid.</returns>
        public bool UpdateIsInvalid()
        {
            if (AreAnyChildrenInvalid())
                IsInvalid = true;
            else
                SetIsInvalid();

            return IsInvalid;
        }

        /// <summary>
        /// Validates all properties and raises no external validation events
        /// </summary>
        /// <remarks>
        /// This merely sets the DataErrors collection with any validation errors.
        /// </remarks>
        public void ValidateAll(bool raiseNotification = false)
        {
            // Covers only public properties that carry a ValidationAttribute and are not
            // bookkeeping names.
            var type = GetType();
            var properties = type.GetProperties();

            properties.ToList().ForEach(item =>
            {
                if (IsValidationProperty(item.Name))
                    Validate(item.Name, raiseNotification);
            });
        }

        /// <summary>
        /// Validates a single property only and records or clears its error.
        /// </summary>
        /// <param name="propertyName">Name of the property to validate.</param>
        public void Validate(string propertyName, bool raiseNotification=false)
        {
            // *** Call Validation method
            string error = OnValidate(propertyName);

            // *** Validation succeeded ***
            if (string.IsNullOrEmpty(error))
                ClearFieldDataError(propertyName, raiseNotification);
            else
                // *** Validation failed ***
                SetFieldDataError(propertyName, error, raiseNotification);
        }

        /// <summary>
        /// Clear the Data Error for a single field.
        /// </summary>
        /// <param name="fieldName">Field Name.</param>
        /// <param name="raiseNotification">Raise notification of changes in data errors.</param>
        public void ClearFieldDataError(string fieldName, bool raiseNotification)
        {
            // *** Clear the error
            DataErrors.Remove(fieldName);

            // *** Reset invalid flag
            if (DataErrors.Count == 0)
            {
                IsInvalid = false;
                // Only this object's own errors decide here. The record error goes back to null
                // once the last field error is removed.
                SetRecordDataError(null);
            }

            // *** Force refresh of the field when validation completes
            if (raiseNotification)
                NotifyPropertyChanged(fieldName);
        }

        /// <summary>
        /// Sets a field's error
        /// </summary>
        /// <param name="fieldName">Name of the field to set the error for.</param>
        /// <param name="error">Error message to set.</param>
        /// <param name="raiseNotification">Determines whether we should raise notification.</param>
        public void SetFieldDataError(string fieldName, string error, bool raiseNotification)
        {
            // While this flag is set, the notifications raised below do not set HasChanges, so
            // refreshing an error is not counted as an edit. A nested call restores the outer value.
            var wasNotifying = _notifyingValidationError;
            _notifyingValidationError = true;
            if (string.IsNullOrEmpty(error))
            {
                ClearFieldDataError(fieldName, raiseNotification);
            }
            else
            {
                // Overwrites any earlier message, so a field holds one error at a time.
                DataErrors[fieldName] = error;
                // Every field error sets the same record-level text.
                SetRecordDataError(Resources.LogResources.DataErrorValueText);
                IsInvalid = true;
            }

            // *** Force refresh
            if (raiseNotification)
                NotifyPropertyChanged(fieldName);
            _notifyingValidationError = wasNotifying;
        }

        /// <summary>
        /// Gets a field's error (if set) from the DataErrors collection
        /// </summary>
        /// <param name="fieldName">Field Name.</param>
        /// <returns>Error message.</returns>
        public string GetFieldDataError(string fieldName)
        {
            string error;
            // Returns null for a field with no recorded error.
            DataErrors.TryGetValue(fieldName, out error);
            return error;
        }

        /// <summary>
        /// Sets the error description that applies to the entire
        /// object. Using the IDataErrorInfo interface this message
        /// can be displayed as part of the entire bu object display to
        /// indicate a validation error.
        /// </summary>
        /// <param name="error">Error message.</param>
        public void SetRecordDataError(string error)
        {
            // Repeated identical values raise nothing.
            if (_dataError == error) // No state change
                return;

            _dataError = error;
            // An empty property name tells WPF that all properties changed, so every binding
            // re-reads, including the error indexer.
            NotifyPropertyChanged(string.Empty);
        }
        #endregion

        #region Implementation



        /// <summary>
        /// Validates an individual property against its validation attributes.
        /// </summary>
        /// <param name="propertyName">Property/Field Name to validate.</param>
        /// <returns>error message</returns>
        string OnValidate(string propertyName)
        {
            // *** Use reflection to get value
            var type=GetType();
            PropertyInfo property=type.GetProperty(propertyName);

            // Validate is public, so an unknown name can reach this point. The notification path
            // checks IsValidationProperty first and never passes one.
            if (property == null)
                throw new ArgumentException(Resources.ErrorResources.InvalidPropertyNameText,propertyName);

            string cause=string.Empty;
            var value = property.GetValue(this, null);

            // *** Handle validation attributes
            var results = new List<ValidationResult>(1);
            // MemberName must be set for TryValidateProperty. It checks only the attributes on
            // this one property.
            bool result = Validator.TryValidateProperty(value,
                                            new ValidationContext(this, null, null) { MemberName = propertyName },
                                            results);
            if (!result)
            {
                // When several attributes fail, only the first message is kept.
                var singleResult = results.First();
                cause = singleResult.ErrorMessage;
            }

            return cause;
        }

        bool IsValidationProperty(string propertyName)
        {
            if (IsTrackingProperty(propertyName))
                return false;

            var type = GetType();
            PropertyInfo property = type.GetProperty(propertyName);

            if (property == null)
                return false;

            // *** if we have any validation attributes then this is a validation property
            var attributes = property.GetCustomAttributes(typeof(ValidationAttribute), true);
            if (attributes.Any())
                return true;
            return false;
        }

        /// <summary>
        /// Internal handler that flags changes when a tracked property changes
        /// </summary>
        protected void ItemPropertyChanged(object sender,PropertyChangedEventArgs e)
        {
            var obj = (ObservableObject)sender;
            // For this object's own events, the sender is this object.
            if (obj.IsTrackingProperty(e.PropertyName))
                return;

            // Set only while SetFieldDataError runs.
            if (_notifyingValidationError)
                return;

            if (IgnoreChanges(e.PropertyName))
                return;

            HasChanges = true;
        }

        bool IgnoreChanges(string propertyName)
        {
            var type = GetType();
            PropertyInfo property = type.GetProperty(propertyName);

            // A name with no matching property is not ignored, so it counts as a change.
            if (property == null)
                return false;

            // *** properties marked with IgnoreChanges don't flag changes
            var attributes = property.GetCustomAttributes(typeof(IgnoreChangesAttribute), true);
            if (attributes.Any())
                return true;
            return false;
        }
        #endregion
    }
}
