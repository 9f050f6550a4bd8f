using System;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using System.Drawing;
using System.Collections;
using Lornevia.CommonAndInterfaces.Utility.Logging;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Reflection;
using System.IO;

namespace Lornevia.ScreenManagement
{
    /// <summary>
    /// Implementation of the ISkinBase
    /// </summary>
    public class SkinBase:ISkinBase
    {
        #region Fields
        private Assembly _assembly;

        //hashtable containing skins
        Hashtable skinTable = new Hashtable(19);
        
        //hashtable containing icons
        Hashtable iconTable = new Hashtable(9);

        //hashtable containing text skins
        Hashtable textSkinTable = new Hashtable(9);

        //default colors that will be overridden if defined.
        Color backgroundColor = Color.Black;
        Color l1BackgroundColor = Color.Black;
        Color l2BackgroundColor = Color.Black;
        string resourcePath = "";
        #endregion
        
        #region Constructor
        public SkinBase()
        {
        }
        #endregion
        #region public:function
        /// <summary>
        /// Load the skin described by the resource
        /// </summary>
        /// <param name="assembly">Assembly of the skin</param>
        protected void Load(Assembly assembly)
        {
            //only load if we have an assembly
            if (null == assembly)
            {
                // Thrown before the try block, so this exception reaches the caller instead of
                // being logged.
                throw new XmlException("Loaded with null assembly");
            }
            try
            {
                _assembly = assembly;
                // Assigned here but not read by any of the loading methods below.
                resourcePath = "Lornevia.ScreenManagement." + assembly.GetName().Name;
                XmlDocument skinDocument = new XmlDocument();
                // No resolver, so external DTDs and entities in the skin description are never
                // fetched.
                skinDocument.XmlResolver = null;
                //read skin.xml, which describes the skin
                using (Stream xmlStream =
                    assembly.GetManifestResourceStream("Lornevia.ScreenManagement.Skin.xml"))
                {
                    using (StreamReader sr = new StreamReader(xmlStream))
                    {
                        skinDocument.LoadXml(sr.ReadToEnd());
                     }
                }
                        
                //read skins
                XmlNode node = skinDocument.SelectSingleNode("Skins");                        
                // A missing colour attribute keeps the black default. The value must be "R,G,B" in
                // decimal.
                backgroundColor = GetColor(node.Attributes["backgroundColour"], backgroundColor);
                l1BackgroundColor = GetColor(node.Attributes["l1BackgroundColour"], l1BackgroundColor);
                l2BackgroundColor = GetColor(node.Attributes["l2BackgroundColour"], l2BackgroundColor);

                // Text skins have to exist before the skins that refer to them by name, so each
                // level registers its TextSkins before its Skins. Each level node is required,
                // because LoadSkins throws on null.
                LoadSkins(node.SelectSingleNode("LevelZero"));                    
                LoadSkins(node.SelectSingleNode("LevelOne"));
                LoadSkins(node.SelectSingleNode("LevelTwo"));
                LoadIcons(node.SelectNodes("Icon"));
            }
            catch (XmlException xmlEx)
            {
                MsgLog.LogExMessage("Failed loading skin", xmlEx, MessageType.Error, true);
            }
        }

        /// <summary>
        /// Parses "R,G,B" into an opaque colour. A missing or malformed value is not caught here.
        /// </summary>
        private Color GetColor(XmlNode colorNode, Color defaultColor)
        {
            if (colorNode != null)
            {
                string[] rgb = colorNode.InnerText.Split(',');
                return Color.FromArgb(Convert.ToInt32(rgb[0]), Convert.ToInt32(rgb[1]), Convert.ToInt32(rgb[2]));
            }
            return defaultColor;
        }


        /// <summary>
        /// Method that load skins
        /// </summary>
        /// <param name="levelNode"></param>
        private void LoadSkins(XmlNode levelNode)
        {
            if (levelNode == null) { throw new ArgumentNullException("levelNode"); }
            try
            {
                //text skins defined in level
                foreach (XmlNode node in levelNode.SelectNodes("TextSkin"))
                {
                    string name = node.Attributes["name"].InnerText;
                    TextSkin textSkin = null;
                    //Get Textskin if allready loaded in the textSkinTable, otherwise create new instance
                    if (!textSkinTable.Contains(name))
                    {
                        textSkin = new TextSkin();
                        textSkinTable.Add(name, textSkin);
                    }
                    else
                    {
                        textSkin = textSkinTable[name] as TextSkin;
                    }
                    textSkin.Load(node);
                }

                // skins defined in level
                foreach (XmlNode node in levelNode.SelectNodes("Skin"))
                {
                    string name = node.Attributes["name"].InnerText;

                    XmlNode textSkinNameNode = node.Attributes["textSkin"];
                    string textSkinName = null;
                    if (textSkinNameNode != null)
                    {
                        textSkinName = textSkinNameNode.InnerText;                        
                    }
                    Skin skin = null;
                    //Get skin if allready in the skinTable, otherwise create new instance
                    if (!skinTable.Contains(name))
                    {
                        // An unknown textSkin name gives null, and the skin falls back to its
                        // default text colours.
                        skin = new Skin(textSkinName != null ? textSkinTable[textSkinName] as TextSkin : null);
                        skinTable.Add(name, skin);
                    }
                    else
                    {
                        skin = skinTable[name] as Skin;
                    }
                    // A failure inside Skin.Load is logged there, so the remaining skins still
                    // load.
                    skin.Load(node, _assembly, "Lornevia.ScreenManagement.Backgrounds.");
                }
            }
            catch (NullReferenceException ex)
            {
                MsgLog.LogExMessage("Null reference when loading skins", ex, MessageType.Error, true);                
            }
            catch (XmlException ex)
            {
                MsgLog.LogExMessage("Xml exception when loading skins", ex, MessageType.Error, true);                
            }
        }

        /// <summary>
        /// Method that loads icons
        /// </summary>
        /// <param name="iconNodes"></param>
        private void LoadIcons(XmlNodeList iconNodes)
        {
            try
            {
                //Loop through all icons
                foreach (XmlNode node in iconNodes)
                {
                    //If icon not loaded in the iconTable, create new instance
                    string iconName = node.Attributes["name"].InnerText;
                    IconSkin iconSkin = null;
                    if (!iconTable.Contains(iconName))
                    {
                        iconSkin = new IconSkin();
                        iconTable.Add(iconName, iconSkin);
                    }
                    else
                    {
                        iconSkin = iconTable[iconName] as IconSkin;
                    }

                    iconSkin.Load(node, _assembly, "Lornevia.ScreenManagement.Icons.");
                }
            }
            catch (XmlException ex)
            {
                MsgLog.LogExMessage("Xml Exception in LoadIcons", ex, MessageType.Error, true);                
            }
        }
        #endregion
        #region ISkinBase Members
        /// <summary>
        /// Returns the text skin to use when drawing text with text skins
        /// </summary>
        /// <param name="textSkinName">name of the textskin</param>
        /// <returns> ITextSkin
        /// </returns>
        public ITextSkin GetTextSkin(string textSkinName)
        {
            // Unknown names return null rather than throwing.
            return textSkinTable[textSkinName] as ITextSkin;
        }

		/// <summary>
		/// Returns the skin to draw when the background of a control are to be drawn
        /// </summary>
        /// <param name="skinName">name of the skin</param>
        /// <returns> ISkin
        /// </returns>
		public ISkin GetSkin(string skinName)
		{
            return skinTable[skinName] as ISkin;
		}


        public ISkin GetIcon(string iconName)
        {

            return iconTable[iconName] as ISkin;
        }

        public System.Drawing.Color BackgroundColor
        {
            get { return backgroundColor; }
        }

        public System.Drawing.Color L1BackgroundColor
        {
            get { return l1BackgroundColor; }
        }

        public System.Drawing.Color L2BackgroundColor
        {
            get { return l2BackgroundColor; }
        }

        #endregion

    }
}
