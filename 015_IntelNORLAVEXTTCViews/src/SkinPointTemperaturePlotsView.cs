namespace Intel.NORLAVEX.TTC.Views
{
    using Common.Views;
    using Intel.NORLAVEX.TTC.ViewModels;

    using DataModel = TTC.ViewModels.SkinPointTemperaturePlotsViewModel;
    using Intel.NORLAVEX.TTC.Interfaces.Results;

    /// <summary>
    /// Main interface to be composed by trace plots tool
    /// </summary>
    public partial class SkinPointTemperaturePlotsView : ViewBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SkinPointTemperaturePlotsView"/> class.
        /// </summary>
        public SkinPointTemperaturePlotsView(ICalculatedResults calculatedResults)
        {
            // The results are placed on the view model before it is set and before
            // InitializeComponent, so bindings made during initialization already see them.
            var dataModel = new SkinPointTemperaturePlotsViewModel
            {
                CalculatedResults = calculatedResults,
            };
            this.SetViewModel(dataModel);

            this.InitializeComponent();

            // The view hides itself whenever the view model reports an error.
            dataModel.ErrorOccured += delegate { this.HideView(); };
        }

        /// <summary>
        /// Gets the data model for this view.
        /// </summary>
        /// <value>
        /// The data model.
        /// </value>
        public SkinPointTemperaturePlotsViewModel SkinPointContourPlotsViewModel
        {
            get { return this.ViewModel as DataModel; }
        }
    }
}
