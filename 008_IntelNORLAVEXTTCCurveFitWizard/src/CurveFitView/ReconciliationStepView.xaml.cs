/*
 * Starts column reconciliation as soon as a ReconciliationStepViewModel becomes the view's data
 * context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel;

namespace Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitView
{
    /// <summary>
    /// Interaction logic for ReconciliationStepView.xaml
    /// </summary>
    public partial class ReconciliationStepView 
    {
        public ReconciliationStepView()
        {
	        // Subscribing before InitializeComponent means a data context assigned while the XAML
	        // loads also starts reconciliation.
	        DataContextChanged += ViewModelChanged;         // Invoke ViewModelChanged when setting a view model.
			InitializeComponent();
        }

        public void ViewModelChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ReconciliationStepViewModel viewmodel = null;
                // A data context of another type fails the cast and is ignored. Any other
                // exception raised while starting the call is reported through
                // ReconciliationDiagnostics with its message and type name.
                try
                {
                    viewmodel = (ReconciliationStepViewModel)e.NewValue;
                    // ReconcileColumnsInDataSets runs as the work delegate handed to AsyncCall
                    // along with an error caption. The result callback ignores its value, and the
                    // error callback returns the exception unchanged.
                    viewmodel.AsyncCall<int>(null, "Error reconciling data sets", () => { viewmodel.ReconcileColumnsInDataSets(); return 1; }, (int results) => {  }, (Exception error) => { return error; });
                }
                catch (System.InvalidCastException) { }
                catch (Exception ex)
                {
                    if (viewmodel != null)
                        viewmodel.ReconciliationDiagnostics =
                            String.Format("An exception occurred while processing the incoming data sets: {0} ({1})\r\nPlease check the source documents and try again.",
                                            ex.Message, ex.GetType().FullName);
                }
            }
        }
    }
}
