// Stands in for the host program, which can't be had here: the configuration storage and the
// services of the run context that the host hands to its components.
using System;
using System.Collections.Generic;
using Lornevia.CommonAndInterfaces.Interop.GlobalDisplay;
using Lornevia.CommonAndInterfaces.Interop.PaletteControl;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.StatusMessageManagement;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.ScreenManagement.Host
{
    /// <summary>
    /// Configuration from the command line's Key=Value pairs.
    /// </summary>
    public class CommandLineStorage : IStructuredParameterStorage2
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public CommandLineStorage(IEnumerable<string> args)
        {
            foreach (string arg in args)
            {
                string[] pair = arg.Split(new[] { '=' }, 2);
                if (pair.Length == 2)
                    _values[pair[0]] = pair[1];
            }
        }

        public string GetValue(string name)
        {
            string value;
            _values.TryGetValue(name, out value);
            return value;
        }
    }

    public class ConsoleSink : IStatusMessageSink3
    {
        public void PostMessage(string message, MessageType type)
        {
            Console.WriteLine(type + ": " + message);
        }
    }

    /// <summary>
    /// Keeps each parameter's value; a subscriber gets the current value, then every new one.
    /// </summary>
    public class ParameterServer : IParameterServer
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly Dictionary<string, Action<object>> _subscribers = new Dictionary<string, Action<object>>();

        public void Subscribe(string parameterName, string scope, Action<object> valueChanged)
        {
            Action<object> subscribers;
            _subscribers.TryGetValue(parameterName, out subscribers);
            _subscribers[parameterName] = subscribers + valueChanged;
            valueChanged(GetValue(parameterName));
        }

        public void Unsubscribe(string parameterName, Action<object> valueChanged)
        {
            Action<object> subscribers;
            if (_subscribers.TryGetValue(parameterName, out subscribers))
                _subscribers[parameterName] = subscribers - valueChanged;
        }

        public object GetValue(string parameterName)
        {
            object value;
            _values.TryGetValue(parameterName, out value);
            return value;
        }

        public void SetValue(string parameterName, object value)
        {
            _values[parameterName] = value;
            Action<object> subscribers;
            if (_subscribers.TryGetValue(parameterName, out subscribers) && subscribers != null)
                subscribers(value);
        }
    }

    /// <summary>
    /// The palettes that the skin manager knows, with the background of each as a COLORREF
    /// (0x00BBGGRR), for the palette selected on the parameter server.
    /// </summary>
    public class PaletteManager : IPaletteManager
    {
        public const string SelectedPalette = "GlobalDisplayCtrl/PaletteManager/SelectedPalette";

        public static readonly string[] PaletteNames =
            { "Day Black", "Bright Day", "Day Blue", "Day White", "Dusk", "Night", "Night Unfiltered" };

        private static readonly int[] Backgrounds =
            { 0x000000, 0x303030, 0x400000, 0xF0FFFF, 0x001020, 0x000010, 0x000018 };

        private readonly ParameterServer _parameterServer;

        public PaletteManager(ParameterServer parameterServer)
        {
            _parameterServer = parameterServer;
        }

        /// <summary>Each palette here has only its entry 0, the background.</summary>
        public void GetRgbValues(int index, out int rgb)
        {
            int palette = Array.IndexOf(PaletteNames, _parameterServer.GetValue(SelectedPalette));
            rgb = palette < 0 ? 0 : Backgrounds[palette];
        }
    }

    public class GlobalDisplayCtrl : IGlobalDisplayCtrl
    {
        private readonly IPaletteManager _paletteManager;

        public GlobalDisplayCtrl(IPaletteManager paletteManager)
        {
            _paletteManager = paletteManager;
        }

        public void GetUnitPtr(string unitName, out object unit)
        {
            unit = unitName == "Palette" ? _paletteManager : null;
        }
    }

    /// <summary>
    /// The run context: offers the status message sink, the global display control and the
    /// parameter server.
    /// </summary>
    public class RunContext : IServiceProvider
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public RunContext(ParameterServer parameterServer)
        {
            _services[typeof(IStatusMessageSink3)] = new ConsoleSink();
            _services[typeof(IGlobalDisplayCtrl)] = new GlobalDisplayCtrl(new PaletteManager(parameterServer));
            _services[typeof(IParameterServer)] = parameterServer;
        }

        public object GetService(Type serviceType)
        {
            object service;
            _services.TryGetValue(serviceType, out service);
            return service;
        }
    }
}
