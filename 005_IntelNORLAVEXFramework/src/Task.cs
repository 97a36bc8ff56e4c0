/*
 * Tracks one task's title, status and progress for data binding, raising PropertyChanged when they
 * change, and signals the end through TaskFinished. A task is running from construction; Cancel
 * only forwards to CancelCommand, while Finish records the cancel flag and then clears Running.
 */
#region

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

#endregion

namespace Intel.NORLAVEX.Framework {
	public class Task : ITask, INotifyPropertyChanged {
		public event TaskHandler TaskFinished;
		public Action<ITask> CancelCommand { get; set; }

		private bool _Running;
		private double _Progress;
		private string _Title;
		private string _Status;

		public string Title {
			get { return _Title; }
			set { _Title = value; OnPropertyChanged( "Title" ); }
		}

		public string Status {
			get { return _Status; }
			set { _Status = value; OnPropertyChanged( "Status" ); }
		}

		public double Progress {
			get { return _Progress; }
			set { _Progress = value; OnPropertyChanged( "Progress" ); }
		}

		public bool Running {
			get { return _Running; }
			set {
				// Ignoring unchanged values means TaskFinished fires only on a true-to-false
				// change, so a second Finish call raises nothing.
				if ( value == _Running ) return;
				_Running = value;
				if ( !value && TaskFinished != null )
					TaskFinished( this );
			}
		}

		public bool Canceled { get; set; }


		public void Cancel() {
			if ( CancelCommand != null )
				CancelCommand( this );
		}

		public void Finish( bool canceled = false ) {
			// Set before Running so TaskFinished handlers read the final Canceled value.
			Canceled = canceled;
			Running = false;
		}

		public Task( string title, string status )
			: this() {
			Title = title;
			Status = status;
		}


		public Task() {
			Canceled = false;
			// No handler can be subscribed yet, so this raises no event.
			Running = true;
			Progress = 0;
		}

		protected virtual void OnPropertyChanged( string propertyName ) {
			if ( PropertyChanged != null ) {
				PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
