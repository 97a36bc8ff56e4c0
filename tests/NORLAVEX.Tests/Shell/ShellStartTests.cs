using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Intel.NORLAVEX;
using Intel.NORLAVEX.Framework;
using Microsoft.Practices.Prism.Modularity;
using Xunit;

namespace NORLAVEX.Tests.Shell
{
    /// <summary>
    /// The parts of the program's start that run without WPF: the module catalog the bootstrapper
    /// initializes in order, the menus AppModule loads, the licence the About dialog shows.
    /// </summary>
    public class ShellStartTests
    {
        private static string ExeDirectory
        {
            get { return Path.GetDirectoryName(new Uri(typeof(AppModule).Assembly.CodeBase).LocalPath); }
        }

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
        /// Every key of AppMenus.xaml is a MenuRegions name (AppModule parses it as one) and every
        /// command its items bind is a command of AppModule, their DataContext.
        /// </summary>
        [Fact]
        public void AppMenusBindAppModuleCommandsInMenuRegions()
        {
            var root = Path.GetFullPath(Path.Combine(ExeDirectory, "..", "..", "..", "..", ".."));
            var menus = XDocument.Load(Path.Combine(root, "004_IntelNORLAVEX", "src", "AppMenus.xaml"));
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";

            var collections = menus.Root.Elements().ToList();
            Assert.NotEmpty(collections);
            foreach (var collection in collections)
            {
                Enum.Parse(typeof(MenuRegions), (string)collection.Attribute(x + "Key"));
            }

            var commands = menus.Descendants().Where(e => e.Name.LocalName == "MenuItem" && e.Attribute("Command") != null)
                                .Select(e => e.Attribute("Command").Value.Replace("{Binding", "").Trim('}', ' ')).ToList();
            Assert.Contains("OpenWorkspaceCommand", commands);
            foreach (var path in commands)
            {
                Type owner = typeof(AppModule);
                foreach (var name in path.Split('.'))
                {
                    var property = owner.GetProperty(name);
                    Assert.True(property != null, path + " is not a property path of AppModule");
                    owner = property.PropertyType;
                }
                Assert.True(typeof(System.Windows.Input.ICommand).IsAssignableFrom(owner), path + " is not a command");
            }
        }

        /// <summary>
        /// About > License loads license.rtf from beside the program.
        /// </summary>
        [Fact]
        public void LicenceStandsBesideTheProgram()
        {
            var licence = Path.Combine(ExeDirectory, "license.rtf");

            Assert.StartsWith(@"{\rtf1", File.ReadAllText(licence));
        }
    }
}
