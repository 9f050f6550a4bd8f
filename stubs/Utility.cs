// Stands in for the maker's shared assembly Lornevia.CommonAndInterfaces, which can't be had here:
// the utilities that the skin manager uses to find services, settings and its root folder.
using System;
using System.IO;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;

namespace Lornevia.CommonAndInterfaces.Utility
{
    /// <summary>
    /// Asks the run context, a System.IServiceProvider, for a service; null where it offers none.
    /// </summary>
    public class ServiceLocator
    {
        private readonly IServiceProvider _runContext;

        public ServiceLocator(object runContext)
        {
            _runContext = runContext as IServiceProvider;
        }

        public object LocateService(Type serviceType)
        {
            return _runContext == null ? null : _runContext.GetService(serviceType);
        }
    }

    public static class ApplicationProperties
    {
        /// <summary>
        /// The parent of the folder that holds the running program's binaries, with no trailing
        /// separator.
        /// </summary>
        public static string ApplicationRootPath
        {
            get { return Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/')); }
        }
    }

    /// <summary>
    /// Typed reads from a configuration storage, with the default where the storage has no value.
    /// </summary>
    public class ParamStg
    {
        private readonly IStructuredParameterStorage2 _storage;

        public ParamStg(IStructuredParameterStorage2 storage)
        {
            _storage = storage;
        }

        public string GetStrValue(string name, string defaultValue)
        {
            return _storage.GetValue(name) ?? defaultValue;
        }

        public bool GetBoolValue(string name, bool defaultValue)
        {
            string value = _storage.GetValue(name);
            return value == null ? defaultValue : bool.Parse(value);
        }
    }
}
