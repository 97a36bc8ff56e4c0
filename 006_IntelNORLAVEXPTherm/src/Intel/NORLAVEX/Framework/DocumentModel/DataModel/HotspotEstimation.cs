/*
 * Defines a workspace folder item that holds an estimation's settings file and, once a run
 * finishes, one results file child. Items are created either under a folder or directly in a
 * project: each path sets the name, creates the item at a subdirectory of the parent's base
 * directory and attaches it to the parent. Removal and copying extend the base behaviour by
 * deleting or copying the settings file. On load, RestoreState relinks the Results property to a
 * restored child and rebuilds that child's path, because the results item keeps none of its own.
 */
using Intel.NORLAVEX.PTherm.Model;
using Microsoft.Win32;
using System.IO;
using System.Xml;

namespace Intel.NORLAVEX.Framework.DocumentModel.DataModel
{
  //////////////////////////////////////////////////////////////////////////////////////////////////
  public class HotspotEstimation : Folder
  {
    /// <summary>
    /// Registers the item type with its key and 16x16 icon resource; the constructor passes it to
    /// the base class, so every instance reports this type.
    /// </summary>
    public static readonly ItemType ITEM_TYPE = ItemType.Register("folder/hotspot-estimation", "", "/Common;component/Images/16x16/tools-sum.png");

    //------------------------------------------------------------------------------------------------
    // Constructor
    public HotspotEstimation()
      : base(ITEM_TYPE)
    {
    }

    //------------------------------------------------------------------------------------------------
    // Creation entity
    public static HotspotEstimation Create(IFolder parent, string name)
    {
      HotspotEstimation item = new HotspotEstimation();

      item.Name = name;
      // The item lives in a subdirectory named after it inside the parent's base directory, so the
      // name must also be usable as a directory name.
      item.FullPath = Path.Combine(parent.BaseDirectory, name);
      item.Create(item.FullPath);
      parent.AddChild(item);

      return item;
    }

    //------------------------------------------------------------------------------------------------
    protected override void RemoveAssociatedData()
    {
      // The settings file is deleted before the base removal runs; when it is already missing the
      // delete is skipped rather than failing.
      string fname = Path.Combine(FullPath, SETTINGS_FILE);
      if (File.Exists(fname))
      {
        File.Delete(fname);
      }

      base.RemoveAssociatedData();
    }

    //------------------------------------------------------------------------------------------------
    protected override bool CopyAssociatedData(IFolder dest_folder, IWorkspaceItem dest_item)
    {
      // Settings are copied only after the base copy succeeds; a false from the base is passed on
      // and no file is touched.
      if (!base.CopyAssociatedData(dest_folder, dest_item))
        return false;

      HotspotEstimation d = dest_item as HotspotEstimation;
      // Overwrites any settings file already at the destination; File.Copy throws if the source
      // settings file does not exist.
      File.Copy(Path.Combine(BaseDirectory, SETTINGS_FILE), Path.Combine(d.BaseDirectory, SETTINGS_FILE), true);

      return true;
    }

    //------------------------------------------------------------------------------------------------
    // Called once a run is completed. It creates the results item in this folder.
    public void OnPThermResultsReady()
    {
      // Each call builds a new item named "Results" and replaces the Results reference; the file
      // name is fixed, so every run points at the same .pthermresults path in this folder.
      var res = new HotspotEstimationResults();
      res.Name = "Results";

      Results = res;
      Results.FullPath = Path.Combine(FullPath, Results.Name + ".pthermresults");

      AddChild(res);
    }

    #region Serialization

    //------------------------------------------------------------------------------------------------
    protected override XmlElement CreateXmlNode(XmlDocument doc)
    {
      return doc.CreateElement("HotspotEstimation");
    }

    //------------------------------------------------------------------------------------------------
    protected override void SaveState(XmlElement elem)
    {
      base.SaveState(elem);
    }

    //------------------------------------------------------------------------------------------------
    protected override void RestoreState(XmlElement elem)
    {
      base.RestoreState(elem);

      // Pick the results node.
      foreach (var ss in Children)
        Results = ss as HotspotEstimationResults;
      // The results item stores no path of its own (its attributes are cleared), so its file is
      // the one OnPThermResultsReady names in this folder.
      if (Results != null)
        Results.FullPath = Path.Combine(FullPath, Results.Name + ".pthermresults");

      // Clear the "modified" flag.
      Modified = false;
    }

    #endregion Serialization

    #region Legacy

    //------------------------------------------------------------------------------------------------
    // Create in a project.
    public static HotspotEstimation Create(IProject parent_proj)
    {
      HotspotEstimation item = new HotspotEstimation();

      // PickNewName supplies the name from the base text "Virtual Sensor Estimation", and the item
      // is created under the project's base directory before it is added to the project's
      // children.
      item.Name = parent_proj.PickNewName("Virtual Sensor Estimation");
      item.Create(Path.Combine(parent_proj.BaseDirectory, item.Name));

      parent_proj.Children.Add(item);

      return item;
    }

    /// <summary>
    /// Set by OnPThermResultsReady after a run and by RestoreState on load; it stays null until one
    /// of them creates or finds a results item.
    /// </summary>
    public HotspotEstimationResults Results { get; protected set; }

    /// <summary>
    /// Settings file name inside the folder; both removal and copying use it.
    /// </summary>
    private const string SETTINGS_FILE = "Virtual Sensor Estimation.pthermsettings";

    #endregion Legacy
  }

  //////////////////////////////////////////////////////////////////////////////////////////////////
  public class HotspotEstimationResults : WorkspaceFile
  {
    public HotspotEstimationResults()
      : base(ITEM_TYPE)
    {
      // Every attribute is cleared when the item is built, so each results item starts with none
      // set.
      this.ClearAttributes(IWorkspaceItemAttributes.AllAttributes);
    }

    #region Serialization

    //------------------------------------------------------------------------------------------------
    protected override void RemoveAssociatedData()
    {
      // The results file at FullPath is deleted only if it exists, and before the base removal
      // runs.
      if (File.Exists(FullPath))
        File.Delete(FullPath);

      base.RemoveAssociatedData();
    }

    //------------------------------------------------------------------------------------------------
    protected override XmlElement CreateXmlNode(XmlDocument doc)
    {
      return doc.CreateElement("HotspotEstimationResults");
    }

    //------------------------------------------------------------------------------------------------
    protected override void SaveState(XmlElement elem)
    {
      base.SaveState(elem);
    }

    //------------------------------------------------------------------------------------------------
    protected override void RestoreState(XmlElement elem)
    {
      base.RestoreState(elem);
    }

    #endregion Serialization

    public static readonly ItemType ITEM_TYPE = ItemType.Register("folder/hotspot-estimation-results", "", "/Common;component/Images/16x16/estimation-results.png");
  }
}
