/*
 * Holds everything loaded from one model file. That is the ambient model, one skin model per
 * hotspot, steady-state and total error summaries per model, per-dataset training errors per
 * report, and the file's raw text for saving back. A reader fills it through the Set methods.
 * Readers of the object use the Has checks first, because the lookups return null or an invalid
 * placeholder when nothing was stored.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace Intel.NORLAVEX.PTherm.Model {
  public class Results {
    public string InputDir, XmlText;
    public string TimeColumn, AmbColumn;
    public LinearModel AmbModel;
    public string[] Hotspots {
      get { return mSkinModels.Keys.ToArray(); }
    }
    /// <summary>
    /// MemberwiseClone makes a shallow copy. The clone shares the same dictionaries, model objects
    /// and command with the original, so setting a skin model or error on either one is seen by
    /// both.
    /// </summary>
    public Results Clone() {
      return (Results)this.MemberwiseClone();
    }
    public string FullPath;
    public bool HasAmbient() { return AmbModel != null; }
    protected Dictionary<string, LinearModel> mSkinModels = new Dictionary<string, LinearModel>();
    public bool HasSkin() { return mSkinModels.Count > 0; }
    /// <summary>
    /// TryGetValue leaves ret null for an unknown hotspot, so callers must check the result for
    /// null.
    /// </summary>
    public LinearModel SkinModel(string hotspot) {
      LinearModel ret;
      mSkinModels.TryGetValue(hotspot, out ret);
      return ret;
    }
    public LinearModel[] SkinModels {
      get { return mSkinModels.Values.ToArray(); }
    }
    public void SetSkinModel(string hotspot, LinearModel model) {
      mSkinModels[hotspot] = model;
    }

    public bool HasErrorReports() { return mSteadyStateErrors.Count + mTotalErrors.Count > 0; }
    public bool HasSteadyStateErrorReports() { return mSteadyStateErrors.Count > 0; }
    public bool HasTotalErrorReports() { return mTotalErrors.Count > 0; }

    public class Evaluation {
      public double Mean { get; set; }
      public double StdDev { get; set; }
      public double Max { get; set; }
      /// <summary>
      /// A StdDev of -1 marks an evaluation that holds no data; IsValid tests for this, since a
      /// real standard deviation is never negative.
      /// </summary>
      public Evaluation() {
        Mean = 0;
        StdDev = -1;
        Max = -1;
      }
      public bool IsValid() { return StdDev >= 0; }
    }
    public class EvaluationMap : Dictionary<string, Evaluation> {
      public EvaluationMap() { }
    }

    private EvaluationMap mSteadyStateErrors = new EvaluationMap();
    private EvaluationMap mTotalErrors = new EvaluationMap();

    /// <summary>
    /// An unknown model gives a fresh invalid Evaluation that is not stored. Callers can therefore
    /// call IsValid on the result without a null check.
    /// </summary>
    public Evaluation SteadyStateError(string model) {
      Evaluation ret;
      if (!mSteadyStateErrors.TryGetValue(model, out ret))
        ret = new Evaluation();
      return ret;
    }
    public void SetSteadyStateError(string model, Evaluation value) {
      mSteadyStateErrors[model] = value;
    }
    public Evaluation TotalError(string model) {
      Evaluation ret;
      if (!mTotalErrors.TryGetValue(model, out ret))
        ret = new Evaluation();
      return ret;
    }
    public void SetTotalError(string model, Evaluation value) {
      mTotalErrors[model] = value;
    }

    //
    // Training errors
    //
    private Dictionary<string, EvaluationMap> mTrainingErrors =
        new Dictionary<string, EvaluationMap>();
    public bool HasTrainingErrors() { return mTrainingErrors.Count > 0; }
    /// <summary>
    /// Returns null, not an empty map, when no report with this name was read.
    /// </summary>
    public EvaluationMap TrainingErrors(string name) {
      EvaluationMap ret = null;
      mTrainingErrors.TryGetValue(name, out ret);
      return ret;
    }
    public void SetTrainingErrors(string name, EvaluationMap set) {
      mTrainingErrors[name] = set;
    }

    // implement the save command
    public void Save() {
      // Writes back the unchanged text kept at load time, not a form rebuilt from the fields. With
      // no FullPath set, it does nothing.
      if (FullPath != null)
        System.IO.File.WriteAllText(FullPath, XmlText);
    }
    public ICommand SaveCommand;
    public Results() {
      // The command's can-execute test always returns true, so the save action stays enabled even
      // when FullPath is null.
      SaveCommand = new DelegateCommand(Save, () => true);
    }
    protected FilterType mAmbFilter;
  }
}
