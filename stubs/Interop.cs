// Stands in for the maker's shared assembly Lornevia.CommonAndInterfaces, which can't be had here:
// the host's COM interfaces, with the fewest members that the skin manager and the stand-ins use.
using System;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.CommonAndInterfaces.Interop.Object
{
    /// <summary>
    /// How the host drives a component: configure, hand it services, start, stop, release.
    /// </summary>
    public interface IObjectRunControl
    {
        void Start();
        void Stop();
        void LoadConfiguration(object pUnkConfigManager);
        void AcquireServices(object pUnkRunContext);
        void ReleaseServices();
    }

    public interface IObjectInfo
    {
        object Owner { get; }
        string CLSID { get; }
        string Description { get; set; }
        int ID { get; set; }
        object MetaObject { get; }
        string Name { get; set; }
        void EnumSubObjects(out object ppIUnkEnum);
        int SubObjectsCount { get; }
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.PersistState
{
    public interface IPersistStateDN
    {
        void LoadState_r(object pUnkStateContext, int persistStateFlag, object pIUnkClientsEnum, out int result);
        void SaveState_r(object pUnkStateContext, int persistStateFlag, object pIUnkClientsEnum, out int result);
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.ComponentManagement
{
    public interface IComponentIntegrator
    {
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.GlobalDisplay
{
    public interface IGlobalDisplayCtrl
    {
        void GetUnitPtr(string unitName, out object unit);
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.PaletteControl
{
    public interface IPaletteManager
    {
        /// <summary>The palette entry at index as a COLORREF (0x00BBGGRR).</summary>
        void GetRgbValues(int index, out int rgb);
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.Parameter2
{
    public interface IParameterServer
    {
        /// <summary>Calls valueChanged with each value that the parameter takes from now on.</summary>
        void Subscribe(string parameterName, string scope, Action<object> valueChanged);

        /// <summary>Stops the calls that Subscribe set up.</summary>
        void Unsubscribe(string parameterName, Action<object> valueChanged);
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.StatusMessageManagement
{
    public interface IStatusMessageSink3
    {
        void PostMessage(string message, MessageType type);
    }
}

namespace Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage
{
    public interface IStructuredParameterStorage2
    {
        /// <summary>The named value, or null where the storage holds none.</summary>
        string GetValue(string name);
    }
}
