/*
 * Builds a read-only results view from a Results object. The constructor calls Display, which
 * checks which kinds of data the results hold and adds one Expander section for each kind to the
 * MainArea grid, in a fixed order: skin, ambient, error evaluation, training errors. Each section
 * is a SimpleTable filled cell by cell by row and column index, with header rows above the data
 * rows. The same mResults field supplies the plot event, the save and copy handlers, and the
 * editor members. CanClose saves the results before it allows the view to close.
 */
using Intel.NORLAVEX.Common;
using Intel.NORLAVEX.Common.Controls;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.PTherm.Model;
using System;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Intel.NORLAVEX.PTherm
{
  /// <summary>
  /// Interaction logic for ResultsView.xaml
  /// </summary>
  public partial class ResultsView : UserControl, IEditor, ISavableElement, IClosableElement, INotifyPropertyChanged
  {
    /// <summary>
    /// Raised by OnPlot with the results currently shown; if no handler is attached, a plot request
    /// does nothing.
    /// </summary>
    public delegate void PlotRequestedHandler(Results results);
    public event PlotRequestedHandler PlotRequested;

    /// <summary>
    /// Set by Display and read by every command handler and editor member. Display adds sections
    /// without removing existing ones, so calling it a second time appends more sections below the
    /// earlier ones.
    /// </summary>
    protected Results mResults;

    /// <summary>
    /// Holds a model name with its steady-state and total evaluations, so DisplayErrorReports can
    /// collect all values before it lays out the table.
    /// </summary>
    class ErrorReportRow
    {
      public string Name { get; set; }
      public Results.Evaluation SteadyState { get; set; }
      public Results.Evaluation Total { get; set; }
    }

    /// <summary>
    /// Holds three parallel arrays of statistics for one name, each of the same length.
    /// </summary>
    class TrainingErrorRow
    {
      public string Name { get; set; }
      public double[] Mean { get; set; }
      public double[] StdDev { get; set; }
      public double[] Max { get; set; }
      
      /// <summary>
      /// Each array is allocated with size zero-valued entries.
      /// </summary>
      public TrainingErrorRow(string name, int size)
      {
        Name = name;
        Mean = new double[size]; StdDev = new double[size]; Max = new double[size];
      }
    }
    

    public ResultsView(Results results)
    {
      InitializeComponent();
      Display(results);

    }

    /// <summary>
    /// The checks are independent, so any mix of sections can appear, and each present section
    /// always appears in this order.
    /// </summary>
    public void Display(Results results)
    {
      mResults = results;

      if(mResults.HasSkin())
      {
        DisplaySkin(mResults);
      }
      if(mResults.HasAmbient())
      {
        DisplayAmb(mResults);
      }
      if(mResults.HasErrorReports())
      {
        DisplayErrorReports(mResults);
      }
      if(mResults.HasTrainingErrors())
      {
        DisplayTrainingErrors(mResults);
      }
    }

    /// <summary>
    /// Sorts the skin models by name, ignoring case, then chooses a layout from the first model
    /// only. All models are treated as sharing its solution method. An empty array throws at
    /// models[0].
    /// </summary>
    protected void DisplaySkin(Results results)
    {
      StackPanel vbox = new StackPanel()
      {
        Orientation = Orientation.Vertical,
        Margin = new Thickness(22, 5, 0, 0)
      };

      LinearModel[] models = results.SkinModels;
      Array.Sort<LinearModel>(models, (LinearModel left, LinearModel right) => { return string.Compare(left.Name, right.Name, true); });
      // A MULTIPLE model gets a coefficient matrix with one column per sensor. Any other method
      // gets one row per model showing its single sensor, coefficient and intercept.
      UIElement grid = (models[0].SolutionMethod == SolutionMethod.MULTIPLE) ? MultiSensorGrid(models) : SingleSensorGrid(models);

      Label info = new Label()
      {
        Content = GetModelDetails(models[0]),
        FontStyle = FontStyles.Italic,
        FontSize = 13.0
      };

      vbox.Children.Add(grid);
      vbox.Children.Add(info);

      var section = new Expander()
      {
        Header = "Skin Hotspot Estimation",
        IsExpanded = true,
        Content = vbox
      };

      AddSection(section);
    }


    /// <summary>
    /// Wraps the single ambient model in a one-element array, so it always uses the multi-sensor
    /// layout, whatever its SolutionMethod is.
    /// </summary>
    protected void DisplayAmb(Results results)
    {
      StackPanel vbox = new StackPanel()
      {
        Orientation = Orientation.Vertical,
        Margin = new Thickness(22, 5, 0, 0)
      };

      UIElement grid = MultiSensorGrid(new LinearModel[] { results.AmbModel });
      Label info = new Label()
      {
        Content = GetModelDetails(results.AmbModel),
        FontStyle = FontStyles.Italic,
        FontSize = 13.0
      };

      vbox.Children.Add(grid);
      vbox.Children.Add(info);

      var section = new Expander()
      {
        Header = "Ambient Temperature Estimation",
        IsExpanded = true,
        Content = vbox
      };

      AddSection(section);
    }

    protected void DisplayErrorReports(Results results)
    {
      // The ambient column, if present, comes first, followed by the sorted hotspot names, so
      // table rows follow this order.
      string[] models = GetAllModels(results);
      ErrorReportRow[] rows = new ErrorReportRow[models.Length];

      for(int i = 0; i < rows.Length; i++)
      {
        rows[i] = new ErrorReportRow()
        {
          Name = models[i],
          SteadyState = results.SteadyStateError(models[i]),
          Total = results.TotalError(models[i])
        };
      }

      // There are two header rows plus one row per model, and one name column plus three columns
      // for each kind of report present. For example, three hotspots plus ambient with both kinds
      // present give 6 rows and 7 columns.
      SimpleTable table = new SimpleTable(2 + models.Length,
                                          1 +                      // Model Column
                                             (results.HasSteadyStateErrorReports() ? 3 : 0) +
                                             (results.HasTotalErrorReports()       ? 3 : 0),
                                          2, 0)
      {
        Margin = new Thickness(22, 5, 0, 0)
      };

      table.Add("Hotspot", 0, 0, 2, 1);

      for(int i = 0; i < rows.Length; i++)
      {
        // Despite its name, c is the table row. Data starts at row 2, below the two header rows.
        int c = 2 + i;
        // cnt is a column cursor that restarts at 1 on each row. Without steady-state reports, the
        // total-error block therefore moves into columns 1–3.
        int cnt = 1;
        table.Add(rows[i].Name, c, 0);

        if(results.HasSteadyStateErrorReports())
        {
          // Headers are written only while filling the first data row, at the same cnt, so each
          // header sits above its own values.
          if(i == 0)
          {
            // add the column header
            table.Add("Steady State Errors", 0, cnt, 1, 3);
            table.Add("mean", 1, cnt);
            table.Add("std.dev.", 1, cnt + 1);
            table.Add("max", 1, cnt + 2);
          }

          table.Add(string.Format("{0}", rows[i].SteadyState.Mean), c, cnt++);
          table.Add(string.Format("{0}", rows[i].SteadyState.StdDev), c, cnt++);
          table.Add(string.Format("{0}", rows[i].SteadyState.Max), c, cnt++);
        }

        // Starts at whatever column the steady-state block left cnt on: column 4 if that block was
        // written, otherwise column 1.
        if(results.HasTotalErrorReports())
        {
          if(i == 0)
          {
            // add the column header
            table.Add("Total Errors", 0, cnt, 1, 3);
            table.Add("mean", 1, cnt);
            table.Add("std.dev.", 1, cnt + 1);
            table.Add("max", 1, cnt + 2);
          }

          table.Add(string.Format("{0}", rows[i].Total.Mean), c, cnt++);
          table.Add(string.Format("{0}", rows[i].Total.StdDev), c, cnt++);
          table.Add(string.Format("{0}", rows[i].Total.Max), c, cnt++);
        }
      }

      var section = new Expander()
      {
        Header = "Error Evaluation",
        IsExpanded = true,
        Content = table
      };

      AddSection(section);
    }


    /// <summary>
    /// Builds one row per training file and three columns per model. The file list is the union of
    /// the file keys across all models' maps.
    /// </summary>
    protected void DisplayTrainingErrors(Results results)
    {
      string[] models = GetAllModels(results);
      string[] trainingFiles = null;

      foreach(string h in models)
      {
        Results.EvaluationMap map = results.TrainingErrors(h);

        if(map != null)
        {
          // Union drops duplicates. For example, maps with files {a, b} and {b, c} give {a, b, c}.
          // Models with no map add nothing.
          trainingFiles = (trainingFiles == null) ? map.Keys.ToArray<string>() : trainingFiles.Union(map.Keys).ToArray<string>();
        }
      }

      // If every model's map is null, trainingFiles stays null and Array.Sort throws
      // ArgumentNullException.
      Array.Sort<string>(trainingFiles);

      // Model f takes columns 1+3f to 3+3f. For example, two models give 7 columns, and the second
      // model uses columns 4–6.
      SimpleTable table = new SimpleTable(trainingFiles.Length + 2,       // Files + header
                                          1 + models.Length * 3,          // Models + names
                                          2, 0)
      {
        Margin = new Thickness(22, 5, 0, 0)
      };

      table.Add("File", 0, 0, 2, 1);

      for(int i = 0; i < models.Length; i++)
      {
        table.Add(models[i], 0, 1 + (i * 3), 1, 3);      // Model name
        table.Add("mean", 1, 1 + (i * 3));               // stat name
        table.Add("std.dev.", 1, 2 + (i * 3));           // stat name
        table.Add("max", 1, 3 + (i * 3));                // stat name
      }

      for(int i = 0; i < trainingFiles.Length; i++)
      {
        int r = 2 + i;
        table.Add(trainingFiles[i], r, 0);

        for(int f = 0; f < models.Length; f++)
        {
          Results.EvaluationMap map = results.TrainingErrors(models[f]);
          Results.Evaluation eval = null;

          // A model with no map, or no entry for this file, gets three blank cells, so every row
          // has the same cells as its neighbours.
          if((map == null) || map.TryGetValue(trainingFiles[i], out eval) == false)
          {
            table.Add("", r, 1 + (f * 3));
            table.Add("", r, 2 + (f * 3));
            table.Add("", r, 3 + (f * 3));
          }
          else
          {
            table.Add(string.Format("{0}", eval.Mean), r, 1 + (f * 3));
            table.Add(string.Format("{0}", eval.StdDev), r, 2 + (f * 3));
            table.Add(string.Format("{0}", eval.Max), r, 3 + (f * 3));
          }
        }
      }

      // IsExpanded is not set, so this section starts collapsed, unlike the other three.
      var section = new Expander()
      {
        Header = "Error Report",
        Content = table
      };

      AddSection(section);
    }

    /// <summary>
    /// Takes the sensor count and filter type from models[0] and applies them to every row. Columns
    /// are the name, then one coefficient per sensor, then one averaging value per sensor if there
    /// is a filter. For example, 3 filtered sensors give 7 columns.
    /// </summary>
    protected UIElement MultiSensorGrid(LinearModel[] models)
    {
      SimpleTable table = new SimpleTable(models.Length + 2,                           // models + header rows
                                          1 + models[0].Sensors.Count * (models[0].Filter == FilterType.NONE ? 1 : 2), 
                                          2, 0);

      int sensorCount = models[0].Sensors.Count;

      table.Add("Hotspot", 0, 0, 2, 1);
      table.Add("Coefficients (coeffX)", 0, 1, 1, sensorCount);

      if(models[0].Filter != FilterType.NONE)
      {
        table.Add("Averaging (α)", 0, 1 + sensorCount, 1, sensorCount);
      }

      for(int m = 0; m < models.Length; m++)
      {
        int r = m + 2;

        table.Add(models[m].Name, r, 0);

        for(int s = 0; s < sensorCount; s++)
        {
          // Sensor names go into header row 1 only while the first model is processed.
          if(m == 0)
          {
            table.Add(models[m].Sensors[s].Name, 1, 1 + s);
          }

          table.Add(string.Format("{0}", models[m].Sensors[s].Coeff), r, 1 + s);
        }

        if(models[m].Filter != FilterType.NONE)
        {
          for(int s = 0; s < sensorCount; s++)
          {
            if(m == 0)
            {
              table.Add(models[m].Sensors[s].Name, 1, 1 + s + sensorCount);
            }

            if(models[m].Filter == FilterType.RECURSIVE)
            {
              table.Add(string.Format("{0}", models[m].Sensors[s].LPF), r, 1 + s + sensorCount);
            }
            else
            {
              // For the SMA filter, the window count is multiplied by SamplingTime to show the
              // period in seconds. For example, SMA 10 with sampling time 0.5 shows 5.
              table.Add(string.Format("{0}", models[m].Sensors[s].SMA * models[m].SamplingTime), r, 1 + s + sensorCount);
            }
          }
        }
      }

      return table;
    }


    /// <summary>
    /// Uses one header row and shows only Sensors[0] of each model, with one data row per model
    /// starting at row 1.
    /// </summary>
    protected UIElement SingleSensorGrid(LinearModel[] models)
    {
      SimpleTable table = new SimpleTable(1 + models.Length,        // models + header
                                          5, 1, 0);                  // 5 columns
      table.Add("Hotspot", 0, 0);
      table.Add("Sensor", 0, 1);
      table.Add("Coefficient (coeffX)", 0, 2);
      table.Add("Intercept", 0, 3);
      table.Add("Averaging (α)", 0, 4);

      for(int m = 0; m < models.Length; m++)
      {
        int r = m + 1;
        
        table.Add(models[m].Name, r, 0);
        table.Add(models[m].Sensors[0].Name, r, 1);
        table.Add(string.Format("{0}", models[m].Sensors[0].Coeff), r, 2);
        table.Add(string.Format("{0}", models[m].Intercept), r, 3);

        if(models[m].Filter == FilterType.NONE)
        {
          table.Add("none", r, 4);
        }
        else if(models[m].Filter == FilterType.RECURSIVE)
        {
          table.Add(string.Format("{0}", models[m].Sensors[0].LPF), r, 4);
        }
        else
        {
          table.Add(string.Format("{0}", models[m].Sensors[0].SMA * models[m].SamplingTime), r, 4);
        }
      }

      return table;
    }

    /// <summary>
    /// Returns a text block: one line for the equation form, one line for the averaging type, and a
    /// sampling-period line only when a filter is set.
    /// </summary>
    protected string GetModelDetails(LinearModel model)
    {
      string info = "Details:";

      if(model.SolutionMethod == SolutionMethod.MULTIPLE)
      {
        info += "\n* Equations are of the form T = coeff₁ * T(sensor₁) + coeff₂ * T(sensor₂) + ...";
      }
      else
      {
        info += "\n* Equations are of the form T = coeff * T(sensor) + Intercept";
      }

      if(model.Filter == FilterType.RECURSIVE)
      {
        info += string.Format("\n* Exponential averaging for sensor 'x': Tₓ(current) = αₓ * T(sensorₓ) + (1-αₓ) * Tₓ(prev)");
      }
      else if(model.Filter == FilterType.SMA)
      {
        info += "\n* Averaging: simple averaging over specified time period (sec)";
      }

      if(model.Filter != FilterType.NONE)
      {
        info += string.Format("\n* Assumes sensors are sampled every {0} seconds", model.SamplingTime);
      }

      return info;
    }

    /// <summary>
    /// Appends an auto-height row and places the section in it, so sections stack top to bottom in
    /// the order they are added.
    /// </summary>
    protected void AddSection(Expander section)
    {
      MainArea.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
      Grid.SetRow(section, MainArea.RowDefinitions.Count - 1);
      MainArea.Children.Add(section);
    }


    /// <summary>
    /// Creates a read-only grid whose columns must be defined by the caller. Cells are selectable
    /// in extended mode, and every second row has a different background.
    /// </summary>
    private DataGrid NewDataGrid()
    {
      return new DataGrid()
      {
        AutoGenerateColumns = false,
        HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
        VerticalAlignment = System.Windows.VerticalAlignment.Top,
        SelectionMode = DataGridSelectionMode.Extended,
        SelectionUnit = DataGridSelectionUnit.Cell,
        IsReadOnly = true,
        AlternatingRowBackground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 244, 244, 244)),
        AlternationCount = 2
      };
    }

    /// <summary>
    /// Gives TextBlocks a margin of 5 on every side.
    /// </summary>
    private Style DefaultCellStyle()
    {
      Style style = new Style(typeof(TextBlock));
      style.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(5)));

      return style;
    }


    private string[] GetAllModels(Results results)
    {
      // Clone copies the array first, so sorting does not reorder the Hotspots array inside the
      // results.
      string[] models = results.Hotspots.Clone() as string[];
      Array.Sort<string>(models);

      if(results.HasAmbient())
      {
        string[] modelsWithAmb = new string[models.Length + 1];

        // The ambient column is placed at index 0 after sorting, so it stays first. For example,
        // hotspots {b, a} with ambient "amb" give {amb, a, b}.
        models.CopyTo(modelsWithAmb, 1);
        modelsWithAmb[0] = results.AmbColumn;

        models = modelsWithAmb;
      }

      return models;
    }


    #region Control Events (Events provided by the control's XAML file)

    public ICommand SaveCommand
    {
      get { return Results.SaveCommand; }
    }

    private void OnPlot(object sender, RoutedEventArgs e)
    {
      if(PlotRequested != null)
      {
        PlotRequested(mResults);
      }
    }

    /// <summary>
    /// Asks the user for an XML file path and writes XmlText to it. Cancelling does nothing, and
    /// any write error is shown through the message box service.
    /// </summary>
    private void OnSaveAs(object sender, ExecutedRoutedEventArgs e)
    {
      var dialog = new Microsoft.Win32.SaveFileDialog()
      {
        Filter = "XML files|*.xml"
      };

      var result = dialog.ShowDialog();

      if(result == true)
      {
        try
        {
          File.WriteAllText(dialog.FileName, mResults.XmlText);
        }
        catch(Exception ex)
        {
          ServiceLocator.Get<IMessageBoxService>().ShowError("Problem Saving Results", ex.Message, ex);
        }
      }
    }

    /// <summary>
    /// Save As is enabled only when results exist and have non-empty XML text. The Copy, Paste and
    /// Cut checks below use the same condition.
    /// </summary>
    private void SaveAsCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      if((mResults != null) && (string.IsNullOrEmpty(mResults.XmlText) == false))
      {
        e.CanExecute = true;
      }
      else
      { 
        e.CanExecute = false;
      }
    }

    /// <summary>
    /// Behaves exactly like OnSaveAs: it writes XmlText to a chosen file instead of placing it on
    /// the clipboard.
    /// </summary>
    private void OnCopy(object sender, ExecutedRoutedEventArgs e)
    {
      var dialog = new Microsoft.Win32.SaveFileDialog()
      {
        Filter = "XML files|*.xml"
      };

      var result = dialog.ShowDialog();

      if(result == true)
      {
        try
        {
          File.WriteAllText(dialog.FileName, mResults.XmlText);
        }
        catch(Exception ex)
        {
          ServiceLocator.Get<IMessageBoxService>().ShowError("Problem Saving Results", ex.Message, ex);
        }
      }
    }

    private void CopyCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      if((mResults != null) && (string.IsNullOrEmpty(mResults.XmlText) == false))
      {
        e.CanExecute = true;
      }
      else
      { 
        e.CanExecute = false;
      }
    }

    private void PasteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      if((mResults != null) && (string.IsNullOrEmpty(mResults.XmlText) == false))
      {
        e.CanExecute = true;
      }
      else
      { 
        e.CanExecute = false;
      }
    }

    private void CutCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      if((mResults != null) && (string.IsNullOrEmpty(mResults.XmlText) == false))
      {
        e.CanExecute = true;
      }
      else
      { 
        e.CanExecute = false;
      }
    }

    #endregion

    #region IEditor Members

    public Results Results
    {
      get { return mResults; }
    }

    public event DocumentSavedHandler DocumentSaved;

    /// <summary>
    /// Reads and writes the FullPath of the results shown, so changing it changes the Results
    /// object directly.
    /// </summary>
    public string DocumentPath
    {
      get { return Results.FullPath; }
      set { Results.FullPath = value; }
    }

    /// <summary>
    /// Saves the results before closing and always returns true. An exception thrown by Save
    /// propagates to the caller instead of returning false.
    /// </summary>
    public bool CanClose()
    {
      Results.Save();
      return true;
    }

    #endregion

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

  }
}
