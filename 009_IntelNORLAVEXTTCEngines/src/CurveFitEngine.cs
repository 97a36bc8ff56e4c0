/*
 * Runs a curve fit in the background and reports on it through bindable properties. RunCurveFit
 * resets Progress, Status and Cancel, then starts a BackgroundWorker that calls the driver's
 * DotNetDriver with the input directory and this engine, both wrapped as MATLAB arrays. When the
 * worker finishes, its result is passed on through Completed.
 */
using CurveFitterDriver;
using MathWorks.MATLAB.NET.Arrays;
using System;
using System.ComponentModel;

namespace Intel.NORLAVEX.TTC.Engines
{
    public class CurveFitEngine:INotifyPropertyChanged
    {
        #region PropertyChanged (INotifyPropertyChanged)
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Completed (AsyncCompletedEventHandler)
        public event AsyncCompletedEventHandler Completed;
        #endregion

        #region Progress (Double)
        private double _Progress;
        public double Progress
        {
            get { return _Progress; }
            set
            {
                // Notifies only on a real change, so setting 0 while Progress is already 0 raises
                // nothing.
                if (_Progress != value)
                {
                    _Progress = value;
                    NotifyPropertyChanged("Progress");
                }
            }
        }
        #endregion

        #region Status (String)
        private string _Status;
        public string Status
        {
            get { return _Status; }
            set
            {
                if (value != _Status)
                {
                    _Status = value;
                    NotifyPropertyChanged("Status");
                }
            }
        }
        #endregion

        #region Cancel (Boolean)
        /// <summary>
        /// This class only stores and announces the flag; nothing here reads it or stops the
        /// worker.
        /// </summary>
        private bool _Cancel;
        public bool Cancel
        {
            get { return _Cancel; }
            set
            {
                if (value != _Cancel)
                {
                    _Cancel = value;
                    NotifyPropertyChanged("Cancel");
                }
            }
        }
        #endregion

        #region Methods
        public void RunCurveFit(string input_dir)
        {
            // A repeat run notifies only for values that differ, so Status stays silent if it
            // still reads "Initializing...".
            this.Progress = 0d;
            this.Status = "Initializing...";
            this.Cancel = false;

            // The driver is created on the calling thread, and the DoWork lambda captures it.
            var driver = CurveFitterDriverFactory.CreateInstance();
            var work = new BackgroundWorker();
            work.DoWork += (sender, args) => driver.DotNetDriver(new MWCharArray(input_dir), new MWObjectArray(this));
            work.RunWorkerCompleted += OnEngineCompleted;
            // Returns at once without waiting, and each call builds its own worker and driver.
            work.RunWorkerAsync();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// RunWorkerCompletedEventArgs derives from AsyncCompletedEventArgs, so it passes straight
        /// through, and its Error carries any exception thrown by DotNetDriver.
        /// </summary>
        private void OnEngineCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Completed != null)
                Completed(this, e);
        }

        private void NotifyPropertyChanged(string prop)
        {
            // With no subscribers nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        #endregion
    }
}
