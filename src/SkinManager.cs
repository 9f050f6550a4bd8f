/*
 * Manages the application's visual skin inside a component host. Configuration chooses a skin
 * mode, service acquisition loads an initial dark skin, and changes to the shared palette
 * parameter later reload a matching skin. A load either merges WPF XAML resource dictionaries into
 * the application resources or loads a skin assembly, whose ISkinBase object then answers skin,
 * text skin, icon and level background queries. Every load raises an event that ISkinUser objects
 * receive after registering through Advice. The first load reads the skin mode, so
 * LoadConfiguration must run before AcquireServices for a configured mode to apply.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows;
using System.Xml;
using System.IO;

using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using Lornevia.CommonAndInterfaces.Utility.Logging;

using Lornevia.CommonAndInterfaces.Interop;
using Lornevia.CommonAndInterfaces.Interop.ComponentManagement;
using Lornevia.CommonAndInterfaces.Interop.GlobalDisplay;
using Lornevia.CommonAndInterfaces.Interop.Object;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.PaletteControl;
using Lornevia.CommonAndInterfaces.Interop.PersistState;
using Lornevia.CommonAndInterfaces.Interop.StatusMessageManagement;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;
using Application = System.Windows.Application;
using Color = System.Drawing.Color;

using mc = Lornevia.CommonAndInterfaces.ManagedInterfaces.MessageCategory;
using mt = Lornevia.CommonAndInterfaces.ManagedInterfaces.MessageType;

namespace Lornevia.ScreenManagement
{
    /// <summary>
    /// Exposed to COM under a fixed GUID and ProgId, so hosts create it by those identifiers and
    /// changing either breaks existing registrations.
    /// </summary>
    [ComVisible(true)]
    [Guid("47DEA36D-81B1-4459-BD13-B3565C658E70")]
    [ProgId("Lornevia.ScreenManagement.SkinManager")]
    public class SkinManager : IObjectRunControl, IObjectInfo, IPersistStateDN, ISkinManager, ISkinBase
    {
        #region Constructors

        public SkinManager()
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// Handlers are supplied by ISkinUser through Advice; Load always raises the event with a
        /// null EventArgs, so handlers must not read e.
        /// </summary>
        delegate void SkinChanged(object sender, EventArgs e); 

        private event SkinChanged OnSkinChanged;

        #endregion

        #region Private fields

        /// <summary>
        /// Palette entry index passed to IPaletteManager.GetRgbValues to derive BackgroundColor.
        /// </summary>
        private const int SonargramColor1 = 0;

        string _name = "SkinManager";
        private IStructuredParameterStorage2 _configStorage;
        private IComponentIntegrator _integrator;
        private ParameterProxySet _paramSet;
        /// <summary>
        /// Bound in InitializeParameters to the selected-palette path; its change event drives
        /// every skin reload after startup.
        /// </summary>
        private readonly StringParameterProxy _parameterPalette = new StringParameterProxy();
        /// <summary>
        /// Created only by a successful skin assembly load; the WPF path never assigns it, so in
        /// that mode the lookups return null or black unless an earlier assembly load set it.
        /// </summary>
        ISkinBase _skin;
        private IPaletteManager _paletteManager;
        private Color _backgroundColor = Color.Black;
        /// <summary>
        /// When true, LoadConfiguration replaces the default pack URI in _skinPath with a
        /// configured path; WPF loads combine _skinPath with each XAML file name.
        /// </summary>
        bool _useSkinPath = false;
        string _skinPath = "pack://application:,,,/WindowManager;Component/Resources/Skins/";
        /// <summary>
        /// Skin mode: "WPF", "2007", or any other value for the plain assembly; stays "2006" when
        /// no configuration storage is supplied.
        /// </summary>
        string _skinVersion = "2006";
        /// <summary>
        /// Frame and view XAML names used by the WPF load; AcquireServices and the palette handler
        /// overwrite both before each load.
        /// </summary>
        string _currentSkinName = "FrameDayWhite.xaml";
        string _viewSkinName = "ViewDayWhite.xaml";

        /// <summary>
        /// Any exception here is caught and logged at debug level, so AcquireServices still
        /// completes, but the skin may then never follow palette changes.
        /// </summary>
        private void InitializeParameters(IParameterServer parameterServer)
        {
            try
            {
                _paramSet = new ParameterProxySet(parameterServer);
                _paramSet.Add(_parameterPalette.Initialize("GlobalDisplayCtrl/PaletteManager/SelectedPalette"));
                // The handler is attached before Subscribe, so notifications that follow
                // subscription reach it.
                _parameterPalette.ValueChangeEvent += ParameterPaletteValueChangeEvent;
                _paramSet.Subscribe("Local");
            }
            catch (Exception e)
            {
                MsgLog.LogDebugMessage("Failed in MenuManager.InitializeParameters: " + e.Message);
            }
        }

        /// <summary>
        /// Chooses the loader by _skinVersion. Example: name "DayBlack" with version "2007" loads
        /// bin\SkinDayBlack07.dll; with "WPF" the name is ignored and XAML files from _skinPath are
        /// merged; with the initial "2006" or any other value bin\SkinDayBlack.dll is loaded.
        /// </summary>
        private void Load(string name)
        {
            switch(_skinVersion)
            {
                case "2007" : LoadNonWpfSkinAssembly(name + "07"); break;
                case "WPF" : Load(); break;
                default: LoadNonWpfSkinAssembly(name); break;
            } 

            // Raised after every load attempt, even when the loader only logged a failure, so
            // users should re-query the skin rather than assume a new one exists.
            if (OnSkinChanged != null)
                OnSkinChanged(this, null);
        }

        /// <summary>
        /// Loads the assembly from the application root's bin folder and creates
        /// Lornevia.ScreenManagement.SkinAssembly from it. Only the four listed exception types are
        /// logged here; any other exception propagates to the caller, whose own catch logs it.
        /// </summary>
        private void LoadNonWpfSkinAssembly(string name)
        {
            try
            {
                //The bin folder is temporary until we find a better convention
                string path = ApplicationProperties.ApplicationRootPath + @"\bin\Skin" + name + ".dll";

                Assembly assembly = Assembly.LoadFrom(path);
                // Clearing first means that if CreateInstance throws, finds no such type, or
                // returns an object that is not an ISkinBase, lookups return null rather than the
                // previous skin; if LoadFrom itself fails, the previous skin stays.
                _skin = null;
                _skin = assembly.CreateInstance("Lornevia.ScreenManagement.SkinAssembly") as ISkinBase;
            }
            catch (NullReferenceException ex)
            {
                MsgLog.LogExMessage("Skin assembly file reference was null. ", ex, mt.Error, true);
            }
            catch (ArgumentNullException ex)
            {
                MsgLog.LogExMessage("Skin assembly file name was null. ", ex, mt.Error, true);
            }
            catch (FileNotFoundException ex)
            {
                MsgLog.LogExMessage("Skin assembly file not found. ", ex, mt.Error, true);
            }
            catch (ArgumentException ex)
            {
                MsgLog.LogExMessage("Skin assembly file argument exception. ", ex, mt.Error, true);
            }
        }

        /// <summary>
        /// Clears the application's merged dictionaries, adds the Luna theme, then appends four
        /// skin dictionaries. They are created before the first try so the second block can always
        /// add them; if a Source assignment fails, that dictionary and those after it stay empty
        /// but are still merged. Later merged dictionaries win on duplicate keys, so frame, view
        /// and state styles override the shared colours in that order.
        /// </summary>
        private void Load()
        {
            ResourceDictionary sharedDictionary = new ResourceDictionary();
            ResourceDictionary viewDictionary = new ResourceDictionary();
            ResourceDictionary frameDictionary = new ResourceDictionary();
            ResourceDictionary stateDictionary = new ResourceDictionary();

            try
            {
                //This is a saniety check to negate the side effect of creating multiple instances of WindowManager.
                //In realitly only the ScreenManager instance should be created and this code will never be called more than once.
                Application.Current.Resources.MergedDictionaries.Clear();

                //Microsofts Luna style resource dictionary
                Uri lunaUri = new Uri("PresentationFramework.Luna;V3.0.0.0;31bf3856ad364e35;component\\themes/Luna.normalcolor.xaml", UriKind.Relative);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(lunaUri) as ResourceDictionary);

                // The default _skinPath ends with '/', so Path.Combine appends each file name
                // without inserting a backslash, keeping the pack URI intact.
                sharedDictionary.Source = new Uri(Path.Combine(_skinPath, "SharedColorsAndGeometries.xaml"), UriKind.RelativeOrAbsolute);
                frameDictionary.Source = new Uri(Path.Combine(_skinPath, CurrentSkinName), UriKind.RelativeOrAbsolute);
                viewDictionary.Source = new Uri(Path.Combine(_skinPath, ViewSkinName), UriKind.RelativeOrAbsolute);
                stateDictionary.Source = new Uri(Path.Combine(_skinPath, "SharedStyles.xaml"), UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                MsgLog.LogExMessage("Failed to load WPF resource files", ex, MessageType.Warning, true);
            }

            try
            {
                Application.Current.Resources.MergedDictionaries.Add(sharedDictionary);
                Application.Current.Resources.MergedDictionaries.Add(frameDictionary);
                Application.Current.Resources.MergedDictionaries.Add(viewDictionary);
                Application.Current.Resources.MergedDictionaries.Add(stateDictionary);

                // Inside the same try as the merge, so a cursor failure is logged with the merge
                // message.
                OurCursors.LoadCursors();
            }
            catch (Exception ex)
            {
                MsgLog.LogExMessage("Failed to merge WPF resource files", ex, MessageType.Warning, true);
            }

            // Runs outside both try blocks after every WPF load, so icon images are rebuilt even
            // when loading or merging failed; any exception from it reaches the caller.
            IconImages.ReloadImages();
        }

        #endregion

        #region IObjectRunControl Members

        public void Start()
        {   
        }

        /// <summary>
        /// Reads settings only when the configuration manager is an IStructuredParameterStorage2;
        /// otherwise every field keeps its default. A missing SkinVersion key yields "WPF", and
        /// SkinPath is read only when UseSkinPath is true, falling back to a built-in path.
        /// Exceptions are logged at debug level.
        /// </summary>
        public void LoadConfiguration(object pUnkConfigManager)
        {
            try
            {
                _configStorage = pUnkConfigManager as IStructuredParameterStorage2;

                if (_configStorage != null)
                {
                    ParamStg parameterStorage = new ParamStg(_configStorage);

                    _skinVersion = parameterStorage.GetStrValue("SkinVersion", "WPF");

                    _useSkinPath = parameterStorage.GetBoolValue("UseSkinPath", false);

                    if (_useSkinPath)
                    {
                        _skinPath = parameterStorage.GetStrValue("SkinPath", @"D:\Winson Base\Main\Source\Screen Management\WindowManager\Resources\Skins\");
                    }
                }
            }
            catch (Exception ex)
            {
                MsgLog.LogDebugMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Acquires services in a fixed order: the status sink first so later MsgLog calls reach
        /// it, then the palette manager from the global display's "Palette" unit, then the initial
        /// load, then the parameter subscription. The initial skin is always DayBlack, whatever the
        /// current palette parameter, until that parameter changes. If the first load throws, the
        /// catch skips InitializeParameters, so palette changes are never followed.
        /// </summary>
        public void AcquireServices(object pUnkRunContext)
        {
            try
            {
                _integrator = pUnkRunContext as IComponentIntegrator;

                ServiceLocator locator = new ServiceLocator(pUnkRunContext);

                IStatusMessageSink3 sink3 = locator.LocateService(typeof(IStatusMessageSink3)) as IStatusMessageSink3;
                if (sink3 != null)
                {
                    MsgLog.Initialize(sink3);
                }

                IGlobalDisplayCtrl gdc = locator.LocateService(typeof(IGlobalDisplayCtrl)) as IGlobalDisplayCtrl;
                if (gdc != null)
                {
                    object obj;
                    gdc.GetUnitPtr("Palette", out obj);
                    _paletteManager = obj as IPaletteManager;
                }

                //Load the skin in dark version. Default
                _currentSkinName = "FrameDayBlack.xaml";
                _viewSkinName = "ViewDayBlack.xaml";
                Load("DayBlack");

                InitializeParameters(locator.LocateService(typeof(IParameterServer)) as IParameterServer);
            }
            catch (Exception ex)
            {
                MsgLog.LogExMessage("Failed in SkinMgr.AcquireServices", ex, mt.Error, true);
            }
        }

        /// <summary>
        /// Detaches the palette handler and unsubscribes the parameter set; removing a handler that
        /// was never added does nothing in C#. Skin users registered through Advice and the loaded
        /// _skin remain.
        /// </summary>
        public void ReleaseServices()
        {
            MsgLog.LogDebugMessage("AccessControlManager.ReleaseServices");

            _parameterPalette.ValueChangeEvent -= ParameterPaletteValueChangeEvent;
            if (_paramSet != null)
                _paramSet.Unsubscribe();

            _configStorage = null;
        }

        public void Stop()
        {
        }

        #endregion

        #region IObjectInfo Members

        /// <summary>
        /// Fixed IObjectInfo values: no owner, CLSID, meta object or sub-objects; only Name,
        /// Description and ID hold values.
        /// </summary>
        public object Owner
        {
            get { return null; }
        }

        public string CLSID
        {
            get { return null; }
        }

        public string Description { get; set; }

        public int ID { get; set; }

        public object MetaObject
        {
            get { return null; }
        }

        public string Name
        {
            get {return _name;}
            set { _name = value; }
        }

        public void EnumSubObjects(out object ppIUnkEnum)
        {
            ppIUnkEnum = null;
        }

        public int SubObjectsCount
        {
            get { return 0; }
        }

        #endregion

        #region IPersistStateDN Members

        /// <summary>
        /// Persistence does nothing: no state is read or written and result is always 0.
        /// </summary>
        public void LoadState_r(object pUnkStateContext, int persistStateFlag, object pIUnkClientsEnum, out int result)
        {
            result = 0;
        }

        public void SaveState_r(object pUnkStateContext, int persistStateFlag, object pIUnkClientsEnum, out int result)
        {
            result = 0;
        }

        #endregion

        #region ISkinManager Members

        /// <summary>
        /// A null user is ignored. Advising the same user twice adds its handler twice, and each
        /// UnAdvice removes one copy.
        /// </summary>
        public void Advice(ISkinUser skinUser)
        {
            if (skinUser != null)
                OnSkinChanged += skinUser.OnSkinChanged;
        }

        public void UnAdvice(ISkinUser skinUser)
        {
            if (skinUser != null)
                OnSkinChanged -= skinUser.OnSkinChanged;
        }

        /// <summary>
        /// Lookups forward to the assembly skin and return null while no skin object exists, for
        /// example in WPF mode.
        /// </summary>
        public ISkin GetSkin(string skinName)
        {
            if (_skin == null)
                return null;

            return _skin.GetSkin(skinName);
        }

        public ITextSkin GetTextSkin(string textSkinName)
        {
            if (_skin == null)
                return null;

            return _skin.GetTextSkin(textSkinName);
        }

        public ISkin GetIcon(string iconName)
        {
            if (_skin == null)
                return null;

            return _skin.GetIcon(iconName);
        }

        /// <summary>
        /// Stays black until the palette handler runs with a palette manager present.
        /// </summary>
        public Color BackgroundColor 
        {
            get { return _backgroundColor; }
        }

        /// <summary>
        /// The black fallbacks match BackgroundColor's default while no assembly skin is loaded.
        /// </summary>
        public Color L1BackgroundColor
        {
            get { return _skin == null ? Color.Black : _skin.L1BackgroundColor; }
        }

        public Color L2BackgroundColor
        {
            get { return _skin == null ? Color.Black : _skin.L2BackgroundColor; }
        }

        public IMenuControl MenuControl { get; set; }

        /// <summary>
        /// Setting the version affects only the next Load; the current skin is not reloaded.
        /// </summary>
        public string SkinVersion
        {
            get { return _skinVersion; }
            set { _skinVersion = value; }
        }

        public string CurrentSkinName { get { return _currentSkinName; } }

        public string ViewSkinName { get { return _viewSkinName; } }

        #endregion

        #region Parameter value change event callbacks

        /// <summary>
        /// Maps the selected palette name to an assembly skin name and frame and view XAML names,
        /// refreshes the background from the palette manager, then reloads. A null value is
        /// ignored; a non-string value becomes null through as, and a switch on a null string takes
        /// the default branch. Exceptions, including those from Load, are logged as warnings.
        /// </summary>
        private void ParameterPaletteValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null)
                return;

            try
            {
                string skinName;
                // Only "Day White" and unknown names select the DayWhite assembly; every other
                // listed palette uses DayBlack, and Dusk, Night and Night Unfiltered pair it with
                // the Night XAML files. Example: "Dusk" loads SkinDayBlack.dll in assembly mode,
                // but FrameNight.xaml and ViewNight.xaml in WPF mode.
                switch (args.parameterValue as string)
                {
                    case "Day Black":
                        skinName = "DayBlack";
                        _currentSkinName = "FrameDayBlack.xaml";
                        _viewSkinName = "ViewDayBlack.xaml";
                        break;
                    case "Bright Day":
                        skinName = "DayBlack";
                        _currentSkinName = "FrameDayBlack.xaml";
                        _viewSkinName = "ViewDayBlack.xaml";
                        break; 
                    case "Day Blue":
                        skinName = "DayBlack";
                        _currentSkinName = "FrameDayBlack.xaml";
                        _viewSkinName = "ViewDayBlack.xaml";
                        break;
                    case "Day White":
                        skinName = "DayWhite";
                        _currentSkinName = "FrameDayWhite.xaml";
                        _viewSkinName = "ViewDayWhite.xaml";
                        break;
                    case "Dusk":
                        skinName = "DayBlack";
                        _currentSkinName = "FrameNight.xaml";
                        _viewSkinName = "ViewNight.xaml";
                        break;
                    case "Night":
                        skinName = "DayBlack";
                        _currentSkinName = "FrameNight.xaml";
                        _viewSkinName = "ViewNight.xaml";
                        break;
                    case "Night Unfiltered":
                        skinName = "DayBlack";
                        _currentSkinName = "FrameNight.xaml";
                        _viewSkinName = "ViewNight.xaml";
                        break;
                    default:
                        skinName = "DayWhite";
                        _currentSkinName = "FrameDayWhite.xaml";
                        _viewSkinName = "ViewDayWhite.xaml";
                        break;
                }

                if (_paletteManager != null)
                {
                    int color;
                    // FromWin32 reads the int as a Win32 COLORREF laid out as 0x00BBGGRR; for
                    // example 0x0000FF00 becomes pure green (R 0, G 255, B 0).
                    _paletteManager.GetRgbValues(SonargramColor1, out color);
                    _backgroundColor = ColorTranslator.FromWin32(color);
                }

                // The background is refreshed before Load, so handlers raised through
                // OnSkinChanged already see the new BackgroundColor.
                Load(skinName);

            }
            catch (Exception e)
            {
                MsgLog.LogWarningMessage(e.ToString());
            }
        }

        #endregion
    }


    /// <summary>
    /// Element and attribute names for skin XML; TextSkin.Load reads textColor and valueColor by
    /// literal names equal to those in NodeTextSkin.
    /// </summary>
    public class NodeSkins
    {
        public const string NodeName = "Skins";
        public const string BackgroundColourAttribute = "backgroundColour";
        public const string L1BackgroundColourAttribute = "l1BackgroundColour";
        public const string L2BackgroundColourAttribute = "l2BackgroundColour";
    }

    public class NodeLevelZero
    {
        public const string NodeName = "LevelZero";
    }

    public class NodeLevelOne
    {
        public const string NodeName = "LevelOne";
    }

    public class NodeLevelTwo
    {
        public const string NodeName = "LevelTwo";
    }

    public class NodeTextSkin
    {
        public const string NodeName = "TextSkin";
        public const string NameAttribute = "name";
        public const string TextColorAttribute = "textColor";
        public const string ValueColorAttribute = "valueColor";
        public const string TitleColorAttribute = "titleColor";
    }

    public class NodeSkin
    {
        public const string NodeName = "Skin";
        public const string NameAttribute = "name";
        public const string TextSkinAttribute = "textSkin";
        public const string MarginAttribute = "margin";
        public const string StatesAttribute = "states";
        public const string BitmapAttribute = "bitmap";
        public const string TransparentColorAttribute = "transparentColor";
    }

    public class NodeIcon
    {
        public const string NodeName = "Icon";
        public const string NameAttribute = "name";
        public const string StatesAttribute = "states";
        public const string BitmapAttribute = "bitmap";
        public const string TransparentColorAttribute = "transparentColor";
    }

    /// <summary>
    /// Holds per-state text colours parsed from a text skin XML node. titleColor is never loaded,
    /// so TitleColor returns black for every state.
    /// </summary>
    public class TextSkin : ITextSkin
    {
        Color[] textColor;
        Color[] valueColor;
        Color titleColor = Color.Black;

        public TextSkin()
        {
        }

        public void Load(XmlNode skinNode)
        {
            // A missing attribute leaves the array null, so the matching accessor returns white
            // for every state.
            textColor = GetTextColor(skinNode.Attributes["textColor"]);
            valueColor = GetTextColor(skinNode.Attributes["valueColor"]);
        }

        /// <summary>
        /// Parses "r,g,b" groups separated by ':' into one colour per state index. Example:
        /// "255,0,0:0,128,255" gives state 0 red and state 1 (0,128,255). Split always returns at
        /// least one part, so an empty attribute yields one empty group and Convert.ToInt32 throws
        /// FormatException. A group with fewer than three numbers throws IndexOutOfRangeException,
        /// components outside 0–255 make FromArgb throw ArgumentException, and extra numbers in a
        /// group are ignored.
        /// </summary>
        Color[] GetTextColor(XmlAttribute colorAttribute)
        {
            Color [] colors = null;
            if (colorAttribute != null)
            {
                string[] stateColor = colorAttribute.InnerText.Split(':');
                if (stateColor.Length > 0)
                    colors = new Color[stateColor.Length];

                for (int index = 0; index < stateColor.Length; index++)
                {
                    string[] color = stateColor[index].Split(',');
                    colors[index] = Color.FromArgb(System.Convert.ToInt32(color[0]), System.Convert.ToInt32(color[1]), System.Convert.ToInt32(color[2]));
                }
            }
            return colors;
        }

        /// <summary>
        /// Negative or out-of-range states and unloaded arrays fall back to white instead of
        /// throwing.
        /// </summary>
        public Color TextColor(int state)
        {
            if (textColor != null && state >= 0 && state < textColor.Length)
            {
                return textColor[state];
            }

            return Color.White;
        }

        public Color ValueColor(int state)
        {
            if (valueColor != null && state >= 0 && state < valueColor.Length)
            {
                return valueColor[state];
            }

            return Color.White;
        }

        public Color TitleColor(int state)
        {
            return titleColor;
        }
    }
}
