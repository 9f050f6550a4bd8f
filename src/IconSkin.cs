/*
 * Cuts a horizontal strip bitmap from an assembly's embedded resources into one icon per state,
 * then draws the chosen state centred and unscaled inside a target rectangle. Load must run first.
 * It reads the name, bitmap, states and optional transparentColor attributes of a skin node,
 * slices the strip through CreateBitmaps, and only then sets skinIsOk. Draw and the ISkin members
 * read the sliced array and stateCount that Load leaves behind. The private Draw quietly ignores
 * calls made before a successful load or with an out-of-range state.
 */
using System;
using System.Drawing;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.IO;
using Lornevia.CommonAndInterfaces.Utility.Logging;

namespace Lornevia.ScreenManagement
{
    /// <summary>
    /// This class implements icon skins.
    /// </summary>
    public class IconSkin : ISkin
    {
        #region Fields
        private string name = "IconSkin";
        /// <summary>
        /// Stays 1 until Load reads the states attribute; CreateBitmaps sizes its array from it and
        /// Draw bounds the state index by it.
        /// </summary>
        private int stateCount = 1;
        /// <summary>
        /// Pure red is the key colour unless the skin node gives a transparentColor written as
        /// "r,g,b".
        /// </summary>
        private Color transparentColour = Color.FromArgb(255, 0, 0);
        private int stateWidth;
        private Bitmap[] bitmapIcon;
        private bool skinIsOk = false;
        #endregion

        #region Constructor
        public IconSkin()
        {
        }
        #endregion

        #region public:function
        /// <summary>
        /// Method that loads icons
        /// </summary>
        /// <param name="skinNode"></param>
        /// <param name="assembly"></param>
        /// <param name="path"></param>
        internal void Load(XmlNode skinNode, Assembly assembly, string path)
        {
            if (skinNode == null) { throw new ArgumentNullException("skinNode"); }
            if (null == assembly) { throw new ArgumentNullException("assembly"); }
            if (path == null) { throw new ArgumentNullException("path"); }
            try
            {
                // A missing attribute makes the indexer return null, so InnerText throws
                // NullReferenceException; the catch below logs it and skinIsOk stays false.
                name = skinNode.Attributes["name"].InnerText;
                string bitmapsPath = skinNode.Attributes["bitmap"].InnerText;
                // The resource name is the prefix joined directly to the bitmap attribute, so path
                // must end with its own separator.
                using (Stream bitmapStream = assembly.GetManifestResourceStream(path+bitmapsPath))
                //open icon strip bitmap...
                using (Bitmap bitmapStrip = new Bitmap(bitmapStream))
                {
                    stateCount = Convert.ToInt32(skinNode.Attributes["states"].InnerText);
                    //calculate state width
                    if (stateCount > 1)
                    {
                        // States sit side by side with one-pixel gaps, so the gaps are removed
                        // before dividing; a 103-pixel strip with 4 states gives (103 - 3) / 4 =
                        // 25, and integer division drops any remainder.
                        stateWidth = (bitmapStrip.Width - (stateCount - 1)) / stateCount;
                    }
                    else
                    {
                        stateWidth = bitmapStrip.Width;
                    }

                    //Get transparenceColor
                    XmlAttribute transparentNode = skinNode.Attributes["transparentColor"];
                    if (transparentNode != null)
                    {
                        string[] strArray = transparentNode.InnerText.Split(',');                        
                        // Only the first three comma-separated values are used; fewer parts or
                        // non-numeric text throw exceptions that the catches below do not handle,
                        // so they reach the caller.
                        transparentColour = Color.FromArgb(Convert.ToInt32(strArray[0]), Convert.ToInt32(strArray[1]),Convert.ToInt32(strArray[2]));                        
                    }

                    //Create bitmaps
                    bitmapIcon = CreateBitmaps(bitmapStrip);
              

                    

                    skinIsOk = true;
                }
            }
            catch (NullReferenceException nEx)
            {
                // Only NullReferenceException and XmlException are logged here; any other
                // exception leaves Load.
                MsgLog.LogExMessage("IconSkin: Null referenc in Load: "+path, nEx, MessageType.Error, true);
            }
            catch (XmlException xEx)
            { 
                MsgLog.LogExMessage("IconSkin: Xml Exception in Load: " + path, xEx, MessageType.Error, true);
            }
        }


        /// <summary>
        /// Method that creates all the icon bitmaps that are used.
        /// </summary>
        /// <param name="bitmapSource">Bitmap source to split</param>
        /// <returns></returns>
        private Bitmap[] CreateBitmaps(Bitmap bitmapSource)
        {
            Bitmap[] bitmapReturn = new Bitmap[stateCount];
            Rectangle srcRect = new Rectangle(0, 0, stateWidth, bitmapSource.Height);
            Rectangle dstRect = new Rectangle(0, 0, srcRect.Width, srcRect.Height);
            for (int i = 0; i < stateCount; i++)
            {
                bitmapReturn[i] = new Bitmap(dstRect.Width, dstRect.Height);
                using (Graphics g = Graphics.FromImage(bitmapReturn[i]))
                {
                    g.DrawImage(bitmapSource, dstRect, srcRect, GraphicsUnit.Pixel);
                }
                // Each state starts stateWidth + 1 pixels after the previous one, skipping the gap
                // column; with the 25-pixel example the sources start at x = 0, 26, 52 and 78.
                srcRect.X += (stateWidth + 1);
                // Done after the copy, so the key colour inside each slice becomes transparent.
                bitmapReturn[i].MakeTransparent(transparentColour);
            }
            return bitmapReturn;
        }
        #endregion

        #region private:function
        /// <summary>
        /// Method that draws the icon skin
        /// </summary>
        /// <param name="g"></param>
        /// <param name="state"></param>
        /// <param name="dstRect"></param>
        private void Draw(Graphics g, int state, Rectangle dstRect)
        {
            if (!skinIsOk)
            {               
                return;
            }
            if (state < 0 || state >= stateCount)
            {
                return;
            }

            Bitmap bitmapIconToDraw = bitmapIcon[state];
            if (bitmapIconToDraw != null)
            {
                //calculate to ajust x and y
                Rectangle iconRect = new Rectangle(new Point(0, 0), bitmapIconToDraw.Size);
                // Centres the icon in dstRect, with integer halving; a 24x24 icon in a 100x40
                // rectangle at (10,5) lands at (10 + 38, 5 + 8) = (48,13).
                iconRect.X = dstRect.Left + (dstRect.Width - iconRect.Width) / 2;
                iconRect.Y = dstRect.Top + (dstRect.Height - iconRect.Height) / 2;
                //Draw
                g.DrawImageUnscaled(bitmapIconToDraw, iconRect.Left, iconRect.Top);
            }
        }
        #endregion


        #region ISkin Members

        public void Draw(PaintEventArgs e, int state, Rectangle dstRect)
        {
            Draw(e.Graphics, state, dstRect);
        }

        public Bitmap GetBitmap(int state, Rectangle dstRect)
        {
            // Starts from a copy of the state's icon and draws the same icon onto it, centred on
            // dstRect in the copy's own coordinates; it indexes bitmapIcon directly, so Load must
            // have succeeded and state must be in range.
            Bitmap b = new Bitmap(bitmapIcon[state]);
            using (Graphics g = Graphics.FromImage(b))
            {
                Draw(g, state, dstRect);
            }
            return b;
        }

        public Size SkinSize
        {
            // Every slice is stateWidth by the strip height, so the first state's size stands for
            // all states.
            get { return bitmapIcon[0].Size; }
        }

        #endregion
    }
}
