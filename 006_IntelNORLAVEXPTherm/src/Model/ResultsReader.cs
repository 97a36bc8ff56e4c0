/*
 * Builds a Results object from a model XML file. Read loads the document, and XmlToResults walks
 * the children of the ptherm_model root in document order. It sends each known element to a helper
 * that fills either the Results or a new LinearModel. A helper that returns null or false makes
 * the whole read return null, and unknown elements are skipped. A missing attribute that a helper
 * reads throws, because the indexer returns null before InnerText is used.
 */
using Intel.NORLAVEX.Common.Extensions;
using Microsoft.Practices.Prism.Commands;
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace Intel.NORLAVEX.PTherm.Model {
  public static class ResultsReader {
    public static Results Read(string path) {
      XmlDocument doc = new XmlDocument();
      // With no resolver, external DTDs and entities named in the file are not fetched while it
      // loads.
      doc.XmlResolver = null;
      // Any load or parse failure is reported on the console and gives null rather than throwing.
      try { doc.Load(path); }
      catch (Exception) {
        Console.WriteLine("-E- Failed to read XML from {0}", path);
        return null;
      }
      // Can return null for a rejected element, or throw when the ptherm_model root is missing.
      Results ret = XmlToResults(doc);
      if (ret != null)
        ret.InputDir = Path.GetDirectoryName(path);
      // Keeps the raw text for Results.Save; any exception here is swallowed.
      try {
        ret.XmlText = File.ReadAllText(path);
      }
      catch { }
      return ret;
    }

    private static Results XmlToResults(XmlDocument doc) {
      XmlNode node = null;
      // Only a top-level element named ptherm_model counts, and the first one found is used.
      foreach (XmlNode child in doc.ChildNodes) {
        if (child.Name == "ptherm_model") {
          node = child;
          break;
        }
      }
      if (node == null)
        throw new Exception("Missing ptherm_model in XML");

      Results results = new Results();
      foreach (XmlNode child in node.ChildNodes) {
        if (child.Name == "general") {
          if (!ReadGeneral(child, results))
            return null;
        }
        else if (child.Name == "ambient") {
          LinearModel ambModel = ReadModel(child);
          if (ambModel == null)
            return null;
          // Takes its name from AmbColumn, so it is named only if a general element with
          // ambient_column came earlier in the file.
          ambModel.Name = results.AmbColumn;
          results.AmbModel = ambModel;
        }
        else if (child.Name == "skin") {
          // A later skin element with the same name replaces the earlier model for that hotspot.
          string name = child.Attributes["name"].InnerText;
          LinearModel model = ReadModel(child);
          if (model == null)
            return null;
          model.Name = name;
          results.SetSkinModel(name, model);
        }
        else if ((child.Name == "eval_error")
            && (!ReadEvalReport(child, results)))
          return null;
        else if ((child.Name == "error_report")
            && (!ReadErrorReport(child, results))) {
          return null;
        }
      }
      return results;
    }

    private static bool ReadGeneral(XmlNode node, Results results) {
        foreach(XmlNode child in node.ChildNodes)
        {               
            // Other children are ignored, and this always reports success.
            if(child.Name == "time_column")
              results.TimeColumn = child.Attributes["value"].InnerText;
            else if(child.Name == "ambient_column")
              results.AmbColumn = child.Attributes["value"].InnerText;
        }
        return true;
    }

    private static LinearModel ReadModel(XmlNode node) {
      LinearModel model = new LinearModel();
      // Only single_sensor and multi_sensor are accepted. Any other type rejects the model and,
      // through the caller, the whole file.
      string type = node.Attributes["type"].InnerText;
      if (type == "single_sensor")
        model.SolutionMethod = SolutionMethod.SINGLE;
      else if (type == "multi_sensor")
        model.SolutionMethod = SolutionMethod.MULTIPLE;
      else {
        Console.WriteLine("-E- Unrecognized model type: {0}", type);
        return null;
      }
        foreach(XmlNode child in node.ChildNodes) {
        if (child.Name == "ambient_ref")
        {
          model.AmbientRef = child.Attributes["value"].InnerText.ToDouble();
        }
        else if(child.Name == "linear") {
            // Each coeff term creates or updates its sensor's entry. For example, coeff name "s1"
            // value 0.5 sets Sensors["s1"].Coeff = 0.5.
            foreach(XmlNode term in child) {
          if(term.Name == "coeff") {
              string name = term.Attributes["name"].InnerText;
              double val = term.Attributes["value"].InnerText.ToDouble();
              model.SetCoeff(name, val);
          } else if(term.Name == "intercept")
            model.Intercept = term.Attributes["value"].InnerText.ToDouble();
        }
        }	else if(child.Name == "filter" 
            && !ReadFilter(child, model))
          return null;
      }
      return model;
    }

    private static bool ReadFilter(XmlNode node, LinearModel model) {
      string type = node.Attributes["type"].InnerText;
      // An unrecognized filter type leaves Filter at its default value and is not treated as an
      // error.
      if (type == "rc")
        model.Filter = FilterType.RECURSIVE;
      else if (type == "ma")
        model.Filter = FilterType.SMA;
      foreach (XmlNode child in node.ChildNodes) {
        if (child.Name == "sampling_time")
          model.SamplingTime = child.Attributes["value"].InnerText.ToDouble();
        else if (child.Name == "coeff") {
          string name = child.Attributes["name"].InnerText;
          double val = child.Attributes["value"].InnerText.ToDouble();
          // Filter values are matched to sensors by name, so a filter coeff for a sensor with no
          // linear term adds a new entry whose Coeff stays 0.
          model.SetLPF(name, val);
        }
        else if (child.Name == "sma") {
          string name = child.Attributes["name"].InnerText;
          // Convert.ToInt32 throws on text that is not an integer, such as "2.5", and that
          // exception is not caught here.
          int val = Convert.ToInt32(child.Attributes["value"].InnerText);
          model.SetSMA(name, val);
        }
      }
      return true;
    }

    private static bool ReadEvalReport(XmlNode node, Results results) {
      string type = node.Attributes["type"].InnerText;
      string name = node.Attributes["name"].InnerText;
      // Children that are missing keep the defaults; with no stddev child, the result stays
      // invalid.
      Results.Evaluation ev = new Results.Evaluation();
      foreach (XmlNode child in node.ChildNodes) {
        if (child.Name == "mean")
          ev.Mean = child.Attributes["value"].InnerText.ToDouble();
        else if (child.Name == "max")
          ev.Max = child.Attributes["value"].InnerText.ToDouble();
        else if (child.Name == "stddev")
          ev.StdDev = child.Attributes["value"].InnerText.ToDouble();
      }
      // The type is checked only after the children are read. An unknown type discards the
      // evaluation and fails the whole file.
      if (type == "steady_state")
        results.SetSteadyStateError(name, ev);
      else if (type == "total")
        results.SetTotalError(name, ev);
      else {
        Console.WriteLine("-E- Unrecognized evaluation error type {0}", type);
        return false;
      }
      return true;
    }

    private static bool ReadErrorReport(XmlNode node, Results results) {
      string name = node.Attributes["name"].InnerText;
      Results.EvaluationMap set = new Results.EvaluationMap();
        
      foreach (XmlNode child in node.ChildNodes) {
        // Only dataset children carry values, and they hold mean, stddev and max as attributes of
        // their own.
        if (child.Name != "dataset")
          continue;
        string datasetName = child.Attributes["name"].InnerText;
          Results.Evaluation ev = new Results.Evaluation();
          ev.Mean = child.Attributes["mean"].InnerText.ToDouble();
          ev.StdDev = child.Attributes["stddev"].InnerText.ToDouble();
          ev.Max = child.Attributes["max"].InnerText.ToDouble();
          // A repeated dataset name overwrites the earlier entry.
          set[datasetName] = ev;
      }
      // A later error_report with the same name replaces the whole earlier set.
      results.SetTrainingErrors(name, set);
      return true;
    }
  }
}
