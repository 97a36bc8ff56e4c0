using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Intel.NORLAVEX;
using Intel.NORLAVEX.Framework;
using Microsoft.Practices.Prism.Modularity;
using Xunit;

namespace NORLAVEX.Tests.Shell
{
    /// <summary>
    /// The parts of the program's start that run without WPF: the module catalog the bootstrapper
    /// initializes in order and the menu regions the modules fill.
    /// </summary>
    public class ShellStartTests
    {
        /// <summary>
        /// AppModule opens the workspace, so the modules that register the item types of its
        /// projects come first; each module is loaded from the file its entry names.
        /// </summary>
        [Fact]
        public void AppModuleIsInitializedAfterTheModulesThatRegisterItemTypes()
        {
            var type = typeof(AppModule).Assembly.GetType("Intel.NORLAVEX.Bootstrapper");
            var bootstrapper = Activator.CreateInstance(type, true);
            var catalog = (IModuleCatalog)type.GetMethod("CreateModuleCatalog", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bootstrapper, null);

            var modules = catalog.Modules.ToList();

            Assert.Equal(new[] { "PBModule", "PThermModule", "TTCModule", "AppModule" }, modules.Select(m => m.ModuleName));
            foreach (var module in modules)
            {
                Assert.Equal(InitializationMode.WhenAvailable, module.InitializationMode);
                Assert.Equal(Type.GetType(module.ModuleType, true).Assembly.Location, new Uri(module.Ref).LocalPath);
            }
        }

        /// <summary>
        /// Each menu region lists the groups the modules add in priority order, follows changes
        /// to a group and drops a removed group.
        /// </summary>
        [Fact]
        public void MenuRegionsListGroupsByPriorityAndFollowThem()
        {
            var menus = new Menus();
            var resets = 0;
            menus.FILE.CollectionChanged += (sender, e) => resets += e.Action == NotifyCollectionChangedAction.Reset ? 1 : 0;
            var low = new ObservableCollection<string> { "Exit" };

            menus.Add(MenuRegions.FILE, low, 2000);
            menus.Add(MenuRegions.FILE, new[] { "New", "Open" }, 0);
            low.Add("Recent");

            Assert.Equal(new[] { "New", "Open", "Exit", "Recent" }, menus.FILE.Cast<string>());
            Assert.Equal(3, resets);
            Assert.Empty(menus.TOOLS);

            menus.Remove(MenuRegions.FILE, low);
            low.Add("Ignored");

            Assert.Equal(new[] { "New", "Open" }, menus.FILE.Cast<string>());
            Assert.Equal(4, resets);
        }
    }
}
