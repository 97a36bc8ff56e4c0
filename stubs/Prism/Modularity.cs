// Stand-in for Prism 5's Microsoft.Practices.Prism.Modularity and .MefExtensions.Modularity, which no registry serves.
// Only the members this project calls.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }

    /// <summary>
    /// Prism's ModuleInfo also carries DependsOn and State. This stub has neither, so nothing
    /// orders modules by dependency.
    /// </summary>
    public class ModuleInfo
    {
        public string ModuleName { get; set; }
        public string ModuleType { get; set; }
        public string Ref { get; set; }
        public InitializationMode InitializationMode { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }
        void AddModule(ModuleInfo moduleInfo);
    }

    /// <summary>
    /// Prism's ModuleCatalog also validates entries and sorts them by dependency; here Modules is
    /// insertion order.
    /// </summary>
    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> _modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules { get { return _modules; } }

        public void AddModule(ModuleInfo moduleInfo) { _modules.Add(moduleInfo); }
    }

    public class ModuleInitializeException : Exception
    {
        public ModuleInitializeException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    using Microsoft.Practices.Prism.Modularity;

    public interface IModuleExport
    {
        string ModuleName { get; }
        Type ModuleType { get; }
        InitializationMode InitializationMode { get; }
    }

    /// <summary>Exports a module as <see cref="IModule"/> with its name, type and initialization mode as metadata.</summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute, IModuleExport
    {
        public ModuleExportAttribute(Type moduleType) : base(typeof(IModule))
        {
            ModuleType = moduleType;
            ModuleName = moduleType.Name;
        }

        public string ModuleName { get; private set; }
        public Type ModuleType { get; private set; }
        public InitializationMode InitializationMode { get; set; }
    }
}
