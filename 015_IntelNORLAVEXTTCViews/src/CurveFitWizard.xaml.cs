/*
 * Hosts the curve-fit wizard for a transient characterization. The constructor sets a
 * CurveFitWizardViewModel and then replaces the control's content with a WizardView. That view's
 * data context is a WizardViewModel over one CurveFitConfiguration, which holds the platform and
 * is shared by all six step view models. Configuration changes named WizardCancelled or
 * WizardFinished are turned into the WizardFinished event, where true means canceled. Closing the
 * parent window is refused while the wizard model reports that it cannot cancel.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using Intel.NORLAVEX.Common.ViewModels;
using Intel.NORLAVEX.Common.Views;
using Intel.NORLAVEX.TTC.ViewModels;
using Intel.NORLAVEX.TTC.Models.Characterization;
using Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitModel;
using Intel.NORLAVEX.TTC.CurveFitWizard.CurveFitView;
using Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl;
using Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl.Models;
using Intel.NORLAVEX.TTC.CurveFitWizard.WizardControl.Views;

namespace Intel.NORLAVEX.TTC.Views
{
	/// <summary>
	/// Interaction logic for CurveFitWizard.xaml
	/// </summary>
	public partial class CurveFitWizard : ViewBase
	{
	    /// <summary>
	    /// The flag is true when the wizard was cancelled and false when it finished normally.
	    /// </summary>
	    public delegate void FinishedEventHandler(bool canceled);

	    public event FinishedEventHandler WizardFinished;

		private WizardViewModel<CurveFitConfiguration> _WizardModel;

		public CurveFitWizard(TransientCharacterization platform)
		{
		    ViewModel = new CurveFitWizardViewModel(platform);
			InitializeComponent();
			// This is set after InitializeComponent, so the code-built wizard view takes the place
			// of any content loaded from the XAML.
			this.Content = GetCurveFitWizardView(platform);
		}

		private WizardView GetCurveFitWizardView(TransientCharacterization platform)
		{
			// The platform is set and the property handler is attached before the steps are
			// created, so every step view model receives a configuration that already holds the
			// platform.
			_WizardModel = new WizardViewModel<CurveFitConfiguration>();
			_WizardModel.BusinessObject.Platform = platform;
			_WizardModel.BusinessObject.PropertyChanged += BusinessObjectPropertyChanged;
			_WizardModel.ProvideSteps(CreateCurveFitSteps(_WizardModel.BusinessObject));


			return new WizardView
			       	{
			       		DataContext = _WizardModel,
			       		HorizontalAlignment = HorizontalAlignment.Stretch,
			       		VerticalAlignment = VerticalAlignment.Stretch
			       	};
		}

		/// <summary>
		/// Each step pairs a view model with the view type shown for it, and all view models share
		/// the same configuration object. The steps are given in the order intro, files,
		/// reconciliation, sensor, curve fit, completed.
		/// </summary>
		private static List<CompleteStep<CurveFitConfiguration>> CreateCurveFitSteps(CurveFitConfiguration config)
		{
			var introViewModel = new IntroStepViewModel(config);
			var filesViewModel = new FilesStepViewModel(config);
            var reconciliationViewModel = new ReconciliationStepViewModel(config);
            var sensorViewModel = new SensorStepViewModel(config);
            var curveFitViewModel = new CurveFitStepViewModel(config);
            var completedViewModel = new CompletedStepViewModel(config);

            return new List<CompleteStep<CurveFitConfiguration>>
			       	{
					       	new CompleteStep<CurveFitConfiguration>
			       					{
			       						// Only the intro step starts marked as visited.
			       						ViewModel = introViewModel,
			       						ViewType = typeof (IntroStepView),
			       						Visited = true,
			       					},
					       	new CompleteStep<CurveFitConfiguration>
			       					{
			       						ViewModel = filesViewModel,
			       						ViewType = typeof (FilesStepView),
			       					},
					       	new CompleteStep<CurveFitConfiguration>
			       					{
			       						ViewModel = reconciliationViewModel,
			       						ViewType = typeof (ReconciliationStepView),
			       					},
					       	new CompleteStep<CurveFitConfiguration>
			       					{
			       						ViewModel = sensorViewModel,
			       						ViewType = typeof (SensorStepView),
			       					},
					       	new CompleteStep<CurveFitConfiguration>
			       					{
			       						ViewModel = curveFitViewModel,
			       						ViewType = typeof (CurveFitStepView),
			       					},
							new CompleteStep<CurveFitConfiguration>
							{
								ViewModel = completedViewModel,
								ViewType = typeof(CompletedStepView),
							},
			       	};
		}

		void BusinessObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            // Other property names are ignored, and when there is no subscriber nothing happens.
            if (e.PropertyName == "WizardCancelled")
            {
                if (WizardFinished != null)
                    WizardFinished(true);
            }
            else if (e.PropertyName == "WizardFinished")
            {
                if (WizardFinished != null)
                    WizardFinished(false);
            }
		}

        /// <summary>
        /// Returning false keeps the window open when the wizard model reports it cannot cancel;
        /// otherwise the base class decides.
        /// </summary>
        public override bool OnParentWindowClosing()
        {
            if (!_WizardModel.CanCancel())
                return false;

            return base.OnParentWindowClosing();
        }
	}
}
