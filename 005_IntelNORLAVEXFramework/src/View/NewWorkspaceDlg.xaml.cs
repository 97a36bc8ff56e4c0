/*
 * Collects a name and location for a new workspace and validates them only when the dialog closes
 * with OK. FileName joins the trimmed directory and name into a .tdsws path, placed inside a
 * folder named after the workspace when CreateNewDirectory is set. OnClosing checks the inputs,
 * creates or checks the folder, and asks before overwriting an existing file. Any failure cancels
 * the close and shows the message, so the dialog stays open for correction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.Common;

namespace Intel.NORLAVEX.Framework.View
{
    public partial class NewWorkspaceDlg : Window
    {
        public string Directory
        {
            get
            {
                return DirectoryPart.Path;
            }
            set
            {
                DirectoryPart.Path = value;        
            }
        }
        public string WorkspaceName
        {
            get;
            set;
        }
        public bool CreateNewDirectory
        {
            get;
            set;
        }
        public string FileName
        {
            get
            {
                string dir = Directory.Trim();
                string wsname = WorkspaceName.Trim();
                // For example, "D:\ws" and "proj" give D:\ws\proj\proj.tdsws with a new folder, or
                // D:\ws\proj.tdsws without one.
                return CreateNewDirectory ? System.IO.Path.Combine(dir, wsname, wsname+".tdsws") : System.IO.Path.Combine(dir,wsname+".tdsws");
            }
        }
        public NewWorkspaceDlg()
        {
            WorkspaceName = "";
            CreateNewDirectory = true;

            InitializeComponent();

            // This is set after InitializeComponent because the setter writes into DirectoryPart,
            // which exists only once the XAML is loaded.
            Directory = ConfigSettings.DefaultWorkspaceFolderName;

            Loaded += OnLoaded;
        }
        /// <summary>
        /// Fixing both limits to the laid-out height lets the window resize only in width.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            MinHeight = ActualHeight;
            MaxHeight = ActualHeight;
        }
        private void OnOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel)
                return;
            // Only an OK close is validated; Cancel or the close button leave DialogResult not
            // true and skip the checks.
            if (DialogResult != true)
                return;
            try
            {
                if (string.IsNullOrEmpty(WorkspaceName.Trim()))
                { throw new Exception("Please provide workspace name"); }
                if (string.IsNullOrEmpty(Directory.Trim()))
                { throw new Exception("Please provide workspace location"); }
                // Check workspace name
                if (!FileUtilities.IsValidFileName(WorkspaceName.Trim()))
                { throw new Exception("Invalid characters in workspace name"); }
                // Check path
                var path = FileName;
                var fullDir = System.IO.Path.GetDirectoryName(path);
                if (CreateNewDirectory)
                {
                    // CreateDirectory also makes missing parents and does nothing if the folder
                    // exists. It runs before the overwrite prompt, so the folder remains if the
                    // user then cancels.
                    System.IO.Directory.CreateDirectory(fullDir);
                }
                else if (!System.IO.Directory.Exists(fullDir))
                {
                    throw new DirectoryNotFoundException("Couldn't find directory " + fullDir);
                }
                // See if specified file exists
                if (System.IO.File.Exists(FileName))
                {
                    // File exists... prompt
                    MessageBoxResult ret = MessageBox.Show(this, "Specified solution file exists.\nOverwrite?", "Solution File Exists",
                        MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    // OK leaves e.Cancel false, so the dialog closes.
                    if (ret == MessageBoxResult.OK)
                    {

                    }
                    else
                        e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }


        }
    }
}
