/*
 * Contract for a view-model-style object that combines property-change notification and
 * IDataErrorInfo validation with change, selection, new, enabled and invalid flags. It adds
 * switchable change tracking and error messages per field or for the whole record. Most validation
 * members take a raiseNotification flag.
 */
using System.ComponentModel;

using Intel.NORLAVEX.Common.Extensions;

namespace Intel.NORLAVEX.Common.Interfaces
{
    public interface IObservableObject : INotifyPropertyChanged, IDataErrorInfo
    {
        bool HasChanges { get; set; }
        bool IsSelected { get; set; }
        bool IsNew { get; set; }
        bool IsEnabled { get; set; }

        bool IsInvalid { get; set; }
        void EnableTracking();
        void DisableTracking();
        bool IsTrackingProperty(string propertyName);

        /// <summary>
        /// Its signature matches PropertyChangedEventHandler, so it can be attached directly to a
        /// PropertyChanged event.
        /// </summary>
        void OnValidatingInputData(object sender, PropertyChangedEventArgs e);
        bool UpdateIsInvalid();
        void ValidateAll(bool raiseNotification = false);
        void Validate(string propertyName, bool raiseNotification = false);
        void ClearFieldDataError(string fieldName, bool raiseNotification);
        void SetFieldDataError( string fieldName, string error, bool raiseNotification );
        string GetFieldDataError( string fieldName );
        void SetRecordDataError( string error );
    }
}
