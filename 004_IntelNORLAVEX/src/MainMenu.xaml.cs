/*
 * Code-behind for the main menu. It keeps a Menus set of per-region collections that callers fill
 * through AddMenu and RemoveMenu, and it copies the items of the FILE region straight into the
 * File menu. Every change to FILE rebuilds that copied block. The click handlers close the owning
 * window, hand an issue-report page to the shell and show the About dialog modally over this
 * window.
 */
using Intel.NORLAVEX.Framework;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Intel.NORLAVEX
{
    public partial class MainMenu : Menu, IMenuComposer
    {
        public Menus Menus { get; protected set; }

        private List<object> mFileItems = new List<object>();

        public MainMenu()
        {
            Menus = new Menus();
            InitializeComponent();

            // Any change to FILE, including a removal, triggers a full rebuild of the copied items
            // rather than an incremental update.
            Menus.FILE.CollectionChanged += (sender, args) => ShowFileRegion();
        }

        /// <summary>
        /// The items of the FILE region stand in the File menu itself, above Exit.
        /// </summary>
        private void ShowFileRegion()
        {
            // Removes the items inserted by the previous rebuild first, so repeated rebuilds never
            // leave duplicates in the File menu.
            mFileItems.ForEach(x => FileMenu.Items.Remove(x));
            mFileItems = Menus.FILE.Cast<object>().ToList();

            // Inserting at Count - 2 keeps the menu's last two entries below the FILE items; for
            // example, with 5 entries the first FILE item goes to index 3 and the next to 4,
            // pushing the old last two down.
            int index = FileMenu.Items.Count - 2;
            mFileItems.ForEach(x => FileMenu.Items.Insert(index++, x));
        }

        public void AddMenu(MenuRegions region, IEnumerable<Control> items, int priority = 0)
        {
            Menus.Add(region, items, priority);
        }

        public void RemoveMenu(MenuRegions region, IEnumerable<Control> items)
        {
            Menus.Remove(region, items);
        }

        private void OnExit(object sender, RoutedEventArgs args)
        {
            // Closing the window asks to save and lets the pages refuse; its Closed event shuts
            // the application down.
            Window.GetWindow(this).Close();
        }

        private void OnReportAnIssue(object sender, RoutedEventArgs args)
        {
            // Any failure to launch is swallowed, so this menu command never throws to the caller.
            try
            {
                Process.Start(new ProcessStartInfo("https://issues.example/report"));
            }
            catch
            {
            }
        }

        private void OnAbout(object sender, RoutedEventArgs args)
        {
            var dlg = new AboutDlg()
            {
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            dlg.ShowDialog();
        }
    }
}
