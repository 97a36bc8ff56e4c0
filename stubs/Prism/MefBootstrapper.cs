// Stand-in for Prism 5's Microsoft.Practices.Prism.MefExtensions.MefBootstrapper, which no registry serves.
// Run composes the parts with MEF, publishes an IServiceLocator over the container, creates and initializes
// the shell, then initializes the catalog's modules in catalog order.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Windows;
using CommonServiceLocator;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions
{
    public abstract class MefBootstrapper
    {
        protected AggregateCatalog AggregateCatalog { get; set; }
        protected CompositionContainer Container { get; set; }
        protected IModuleCatalog ModuleCatalog { get; set; }
        protected DependencyObject Shell { get; set; }

        /// <summary>
        /// Unlike Prism 5's Run, this one creates no logger, region manager or region adapters and
        /// has no ConfigureModuleCatalog step. Otherwise the steps keep Prism's order.
        /// </summary>
        public void Run()
        {
            ModuleCatalog = CreateModuleCatalog();
            AggregateCatalog = new AggregateCatalog();
            ConfigureAggregateCatalog();
            Container = new CompositionContainer(AggregateCatalog, true);
            ConfigureContainer();
            ServiceLocator.SetLocatorProvider(() => Container.GetExportedValue<IServiceLocator>());
            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }
            InitializeModules();
        }

        protected virtual IModuleCatalog CreateModuleCatalog() { return new ModuleCatalog(); }

        protected virtual void ConfigureAggregateCatalog() { }

        /// <summary>
        /// Prism also exports its ILoggerFacade here and registers its default services, such as
        /// the module manager and region manager. This stub exports only these three values.
        /// </summary>
        protected virtual void ConfigureContainer()
        {
            Container.ComposeExportedValue<IModuleCatalog>(ModuleCatalog);
            Container.ComposeExportedValue<IServiceLocator>(new MefServiceLocatorAdapter(Container));
            Container.ComposeExportedValue(AggregateCatalog);
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell() { }

        /// <summary>
        /// Prism resolves an IModuleManager and lets it load the modules, honouring OnDemand
        /// entries and dependencies. This stub skips OnDemand entries and initializes the
        /// WhenAvailable ones in catalog order, with no dependency handling.
        /// </summary>
        protected virtual void InitializeModules()
        {
            foreach (ModuleInfo info in ModuleCatalog.Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable))
            {
                try
                {
                    IModule module = FindModule(info);
                    if (module == null && !string.IsNullOrEmpty(info.Ref))
                    {
                        Assembly assembly = Assembly.LoadFrom(new Uri(info.Ref).LocalPath);
                        if (!AggregateCatalog.Catalogs.OfType<AssemblyCatalog>().Any(c => c.Assembly == assembly))
                        {
                            AggregateCatalog.Catalogs.Add(new AssemblyCatalog(assembly));
                        }
                        module = FindModule(info);
                    }
                    if (module == null)
                    {
                        throw new InvalidOperationException("No export found for module " + info.ModuleName);
                    }
                    module.Initialize();
                }
                catch (Exception ex)
                {
                    throw new ModuleInitializeException("Failed to initialize module " + info.ModuleName + ": " + ex.Message, ex);
                }
            }
        }

        private IModule FindModule(ModuleInfo info)
        {
            Lazy<IModule, IModuleExport> export = Container.GetExports<IModule, IModuleExport>()
                .FirstOrDefault(e => e.Metadata.ModuleName == info.ModuleName);
            return export == null ? null : export.Value;
        }
    }

    /// <summary>An <see cref="IServiceLocator"/> over a MEF container.</summary>
    public class MefServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly CompositionContainer _container;

        public MefServiceLocatorAdapter(CompositionContainer container) { _container = container; }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            string contract = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(serviceType) : key;
            object instance = _container.GetExportedValues<object>(contract).FirstOrDefault();
            if (instance == null) throw new ActivationException("No export for " + contract);
            return instance;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _container.GetExportedValues<object>(AttributedModelServices.GetContractName(serviceType));
        }
    }
}
