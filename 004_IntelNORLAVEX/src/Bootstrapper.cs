/*
 * Configures the Prism MEF bootstrapper for the application. It builds the composition catalog
 * from this assembly and several library assemblies, and it exports the container itself. It lists
 * the modules in a fixed order, then resolves the shell from the container and makes it the
 * application's main window. Prism calls these overrides during Run: the catalogs and container
 * are set up before the shell is created and initialized, and modules initialize after that.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Windows;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Modularity;
using CommonServiceLocator;
using System.Reflection;
using Intel.NORLAVEX.Framework;
using Intel.NORLAVEX.Common.Utilities;
using Intel.NORLAVEX.TTC.Controls;
using Intel.NORLAVEX.PTherm;
using Intel.NORLAVEX.Common.Interfaces;
using Intel.NORLAVEX.PowerBoss;
using System.ComponentModel.Composition;
using Intel.NORLAVEX.TTC.Engines;
using Intel.NORLAVEX.TTC.Views;
using Intel.NORLAVEX.TTC.Models.Characterization;


namespace Intel.NORLAVEX
{
    class Bootstrapper : MefBootstrapper
    {
        /// <summary>
        /// Resolved from the container on every access, so it is only usable after the container
        /// has been created.
        /// </summary>
        public IServiceLocator ServiceLocator
        {
            get
            {
                return Container.GetExportedValue<IServiceLocator>();
            }
        }

        protected override DependencyObject CreateShell()
        {
            // The shell comes from the IShell export, which MainWindow provides; the cast yields
            // null if the export is not a DependencyObject.
            return Container.GetExportedValue<IShell>() as DependencyObject;
        }

        protected override void InitializeShell()
        {
            base.InitializeShell();

            Window root = Shell as Window;

            // App.OnStartup shows this window after Run returns, so it must be set here.
            Application.Current.MainWindow = root;

            // Closing the root window ends the application, whatever ShutdownMode is set to.
            root.Closed += (sender, args) => Application.Current.Shutdown();

            if (Intel.NORLAVEX.Common.Utilities.Utilities.IsApplicationUnderTest())
            {
                (Shell as Window).Title = "MainWindow_C80AC7AC_BB3B_4C14_B382_12FDF27E6A54";
            }
        }

        //
        // MEF Stuff
        //
        protected override IModuleCatalog CreateModuleCatalog()
        {
            ModuleCatalog module_catalog = new ModuleCatalog();

            // AppModule opens the workspace, so it comes after the modules that register the
            // item types of the projects the workspace holds.
            Type[] module_types = new Type[] {
                typeof( PBModule )
                , typeof( PThermModule )
                , typeof (TTCModule)
                , typeof( AppModule )
            };

            // Modules are named after their type and loaded from their assembly's code base. With
            // WhenAvailable, Prism initializes each one during startup without an explicit load
            // call.
            foreach (Type module_type in module_types)
            {
                module_catalog.AddModule
                (
                    new ModuleInfo()
                    {
                        ModuleName = module_type.Name,
                        ModuleType = module_type.AssemblyQualifiedName,
                        Ref = module_type.Assembly.CodeBase,
                        InitializationMode = InitializationMode.WhenAvailable
                    }
                );
            }

            return module_catalog;
        }

        //
        // MEF Stuff
        //
        protected override void ConfigureAggregateCatalog()
        {
            base.ConfigureAggregateCatalog();

            // add module catalog first so that modules will be populated before the settings page is added.
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(App).Assembly));
            // Each AssemblyCatalog makes the MEF exports of that assembly available to the
            // container.
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(ActivityManager).Assembly));

            // add characterzation catalog
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(CharacterizationManager).Assembly));

            // add message box service
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(MessageBoxService).Assembly));

            // Necessary for TTC to build models
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(ThermalResistanceEngineV2).Assembly));
        }
        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();

            // Make the Container available for resolving types.
            AttributedModelServices.ComposeExportedValue(this.Container, this.Container);
        }
    }
}
