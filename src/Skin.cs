/*
 * Builds a nine-part border skin from a strip of state images embedded in an assembly, and paints
 * it to fit any rectangle. Load reads name, bitmap, states, margin and an optional
 * transparentColor from a skin node. It takes one background colour per state from the first inner
 * pixel, and cuts each state into four edge and four corner bitmaps through CreateEdgeBitmaps.
 * Draw fills the inner area with the state's brush, tiles the edges with DrawHorizEdge and
 * DrawVertEdge, and places the corners last. Text colours come from the TextSkin given to the
 * constructor, with fixed defaults when there is none.
 */
using System;
using System.Drawing;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using System.Windows.Forms;
using System.Xml;
using System.Resources;
using System.Reflection;
using System.IO;
using Lornevia.CommonAndInterfaces.Utility.Logging;

namespace Lornevia.ScreenManagement
{
    public class Skin : ISkin, ITextSkin
    {
		#region Fields
        private string name = "Skin";
        private int stateCount = 1;
		private Color transparentColor = Color.FromArgb(255, 0, 0);
		/// <summary>
		/// One brush per state, holding the colour sampled at that state's first inner pixel.
		/// </summary>
		private SolidBrush[] backgroundBrush;
		private int stateWidth;
		/// <summary>
		/// Border thickness in pixels on each side; the same values mark the slice lines in the
		/// source strip and the border width when drawing.
		/// </summary>
		private Margin margin;

		//Edge bitmaps
		private Bitmap[] bitmapTop;
		private Bitmap[] bitmapBottom;
		private Bitmap[] bitmapLeft;
		private Bitmap[] bitmapRight;

		//Corner bitmaps
		private Bitmap[] bitmapUpperLeft;
		private Bitmap[] bitmapUpperRight;
		private Bitmap[] bitmapLowerLeft;
		private Bitmap[] bitmapLowerRight;

		//store if skin is properly loaded and created
		private bool skinIsOk;
		/// <summary>
		/// Set only when a transparentColor attribute is present; it gates both the background
		/// alpha and MakeTransparent on the slices.
		/// </summary>
		private bool useTransparency;
		/// <summary>
		/// May be null, in which case the colour methods fall back to fixed colours.
		/// </summary>
		private TextSkin textSkin;
		#endregion

		#region Constructor
        public Skin(TextSkin textSkin)
        {
            this.textSkin = textSkin;
        }
		#endregion

        internal string Name
        {
            get { return name; }
        }

		#region private:function
		//Load
        internal void Load(XmlNode skinNode, Assembly assembly, string path)
		{
            if (skinNode == null) { throw new ArgumentNullException("skinNode"); }
            if (null == assembly) { throw new ArgumentNullException("assembly"); }
            if (path == null) { throw new ArgumentNullException("path"); }
            try
            {                
                // A missing name, bitmap, states or margin attribute throws
                // NullReferenceException, which is logged below and leaves skinIsOk false.
                name = skinNode.Attributes["name"].InnerText;
                string bitmapsPath = skinNode.Attributes["bitmap"].InnerText;
                using (Stream bitmapStream =
                    assembly.GetManifestResourceStream(path+bitmapsPath))
                //open Edges bitmap...
                using (Bitmap bitmapEdge = new Bitmap(bitmapStream))
                {
                    stateCount = Convert.ToInt32(skinNode.Attributes["states"].InnerText);
                    // States are separated by one-pixel gaps; for a 95-pixel strip with 3 states,
                    // stateWidth is (95 - 2) / 3 = 31, and any remainder is dropped.
                    if (stateCount > 1)
                    {
                        // calculate stateWidth for the different state bitmaps...
                        stateWidth = (bitmapEdge.Width - (stateCount - 1)) / stateCount;
                    }
                    else
                    {
                        stateWidth = bitmapEdge.Width;
                    }

                    //backgroundBrushes...
                    backgroundBrush = new SolidBrush[stateCount];

                    //Get transparency
                    XmlAttribute transparentNode = skinNode.Attributes["transparentColor"];
                    if (transparentNode != null)
                    {
                        string[] strArray = transparentNode.InnerText.Split(',');
                        // Only the R, G and B of this colour are compared when the backgrounds are
                        // sampled below.
                        transparentColor = Color.FromArgb(0, Convert.ToInt32(strArray[0]), Convert.ToInt32(strArray[1]), Convert.ToInt32(strArray[2]));
                        useTransparency = true;
                    }

                    //Margin
                    string[] marginArray = skinNode.Attributes["margin"].InnerText.Split(',');
                    // The margin attribute is read as left,top,right,bottom; fewer than four parts
                    // or non-numeric text throw exceptions that the catches below do not handle.
                    margin.Left = Convert.ToInt32(marginArray[0]);
                    margin.Top = Convert.ToInt32(marginArray[1]);
                    margin.Right = Convert.ToInt32(marginArray[2]);
                    margin.Bottom = Convert.ToInt32(marginArray[3]);

					for (int i = 0; i < stateCount; i++)
					{
                        // Samples the pixel just inside the top-left corner of state i, past the i
                        // gaps before it; with stateWidth 30 and margins of 5, state 2 is sampled
                        // at x = 2*30 + 2 + 5 = 67, y = 5.
                        Color c = bitmapEdge.GetPixel(i * stateWidth + i + margin.Left, margin.Top);
                        int alpha = 255;
						if (useTransparency &&
                            (transparentColor.R == c.R && transparentColor.G == c.G && transparentColor.B == c.B))
						{
							// A background that matches the key colour becomes a fully transparent
							// brush, so the inner area shows whatever lies beneath.
							alpha = 0;
						}
						backgroundBrush[i] = new SolidBrush(Color.FromArgb(alpha, c));
					}

                    // These are the sizes of the middle strips: the width between the left and
                    // right margins and the height between the top and bottom ones; right and
                    // bottom are where the right column and bottom row begin inside the first
                    // state.
                    int horzWidth = stateWidth - (margin.Left + margin.Right);
                    int vertHeight = bitmapEdge.Height - (margin.Top + margin.Bottom);
                    int right = stateWidth - margin.Right;
                    int bottom = bitmapEdge.Height - margin.Bottom;

                    //Create top and bottom bitmaps
                    bitmapTop = CreateEdgeBitmaps(bitmapEdge, new Rectangle(margin.Left, 0, horzWidth, margin.Top));
                    bitmapBottom = CreateEdgeBitmaps(bitmapEdge, new Rectangle(margin.Left, bottom, horzWidth, margin.Bottom));

                    //Create left and right bitmaps
                    bitmapLeft = CreateEdgeBitmaps(bitmapEdge, new Rectangle(0, margin.Top, margin.Left, vertHeight));
                    bitmapRight = CreateEdgeBitmaps(bitmapEdge, new Rectangle(right, margin.Top, margin.Right, vertHeight));

                    //Create corner bitmaps
                    bitmapUpperLeft = CreateEdgeBitmaps(bitmapEdge, new Rectangle(0, 0, margin.Left, margin.Top));
                    bitmapUpperRight = CreateEdgeBitmaps(bitmapEdge, new Rectangle(right, 0, margin.Right, margin.Top));
                    bitmapLowerLeft = CreateEdgeBitmaps(bitmapEdge, new Rectangle(0, bottom, margin.Left, margin.Bottom));
                    bitmapLowerRight = CreateEdgeBitmaps(bitmapEdge, new Rectangle(right, bottom, margin.Right, margin.Bottom));

                    skinIsOk = true;
                }                
            }
            catch (NullReferenceException nEx)
            {
                // Only NullReferenceException and XmlException are logged here; any other
                // exception leaves Load.
                MsgLog.LogExMessage("Null reference in Skin.Load (" + path + "):", nEx, MessageType.Error, true);
            }
            catch (XmlException xEx)
            {
                MsgLog.LogExMessage("Xml Exception in Skin.Load (" + path + "):", xEx, MessageType.Error, true);
            }
            

        }

        private Bitmap[] CreateEdgeBitmaps(Bitmap bitmapSource, Rectangle srcRect)
        {
            Bitmap[] bitmapReturn = new Bitmap[stateCount];
            // A zero margin gives an empty slice, so every state gets null; Draw checks for null
            // before drawing each edge and corner.
            if (srcRect.Width <= 0 || srcRect.Height <= 0)
            {
                for (int i = 0; i < stateCount; i++)
                {
                    bitmapReturn[i] = null;
                }
                return bitmapReturn;
            }


            Rectangle dstRect = new Rectangle(0, 0, srcRect.Width, srcRect.Height);
            for (int i = 0; i < stateCount; i++)
            {
                bitmapReturn[i] = new Bitmap(dstRect.Width, dstRect.Height);
                using (Graphics g = Graphics.FromImage(bitmapReturn[i]))
                {
                    g.DrawImage(bitmapSource, dstRect, srcRect, GraphicsUnit.Pixel);
                }
                // Moves the same region into the next state, stepping over the one-pixel gap.
                srcRect.X += (stateWidth+1);
                if (useTransparency)
                {
                    bitmapReturn[i].MakeTransparent(transparentColor);
                }
                
            }
            return bitmapReturn;
        }

        /// <summary>
        /// Method that draws a horizontal border
        /// </summary>
        /// <param name="graphics">Graphics that the skin must be drawn on</param>
        /// <param name="bitmap">Bitmap to draw</param>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        /// <param name="width">Width</param>
        private void DrawHorizEdge(Graphics graphics, Bitmap bitmap, int x, int y, int width)
        {
            if (bitmap == null)
            {
                return;
            }
            // Despite its name, srcRect is the destination on the graphics; DrawImage scales the
            // whole bitmap into it, and y is used as the top unchanged.
            Rectangle srcRect = new Rectangle(0, y, bitmap.Width, bitmap.Height);
            srcRect.X = x + margin.Left;
            // Tiles start at x + margin.Left and cover width pixels; with a 20-pixel tile and
            // width 50, the tiles are 20, 20 and 10 wide, and the last one squeezes the full
            // bitmap into 10 pixels. A width of zero or less draws nothing.
            while (srcRect.X < x + margin.Left + width)
            {
                srcRect.Width = Math.Min(bitmap.Width, x + width + margin.Left - srcRect.X);
                graphics.DrawImage(bitmap, srcRect);
                srcRect.X += srcRect.Width;
            }
        }

        /// <summary>
        /// Method that draws a vertical border
        /// </summary>
        /// <param name="graphics">Graphics that the skin must be drawn on</param>
        /// <param name="bitmap">Bitmap to draw</param>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        /// <param name="height">Height</param>
        private void DrawVertEdge(Graphics graphics, Bitmap bitmap, int x, int y, int height)
        {
            if (bitmap == null)
            {
                return;
            }

            // This mirrors DrawHorizEdge on the vertical axis: x is the left unchanged, tiles
            // start at y + margin.Top, and the last tile is squeezed to fit the remaining height.
            Rectangle srcRect = new Rectangle(x, 0, bitmap.Width, bitmap.Height);
            srcRect.Y = y + margin.Top;
            while (srcRect.Y < y + margin.Top + height)
            {
                srcRect.Height = Math.Min(bitmap.Height, y + height + margin.Top - srcRect.Y);
                graphics.DrawImage(bitmap, srcRect);
                srcRect.Y += srcRect.Height;
            }
        }
		#endregion

        #region public:function
        public void Draw(PaintEventArgs e, int state, Rectangle dstRect)
        {
            Draw(e.Graphics, state, dstRect);
        }

        /// <summary>
        /// The skin is drawn using five rectangles.
        /// 1 rectangle with the background pattern.
        /// 4 rectangles with bitmaps
        /// </summary>
        private void Draw(Graphics g, int state, Rectangle dstRect)
		{
            // An unloaded skin is logged at debug level and not drawn.
            if (!skinIsOk)
            {
                MsgLog.LogDebugMessage( "Could not Draw skin, skinIsOk==false");
                return;
            }
            
            // Unlike a missing load, a bad state index here is an error and throws rather than
            // being ignored.
            if (state < 0 || state >= stateCount)
            {
                throw new ArgumentOutOfRangeException("state", "Drawing " + name + "with state " + state.ToString());
            }

            //Width and height of the inner part (excluding border)
            int innerWidth = dstRect.Width - (margin.Left + margin.Right);
            int innerHeight = dstRect.Height - (margin.Top + margin.Bottom);

            //right and bottom coordinates of the inner part
            int right = dstRect.Right - margin.Right;
            // For dstRect (0,0,100,40) with margins 5,4,5,4, the inner area is 90x32 at (5,4), the
            // right column starts at 95 and the bottom row at 36.
            int bottom = dstRect.Bottom - margin.Bottom;
            
            //Background of control (pattern)
            g.FillRectangle(backgroundBrush[state],
                dstRect.Left + margin.Left, dstRect.Top + margin.Top, innerWidth, innerHeight);
            
            //Horizontal (top and bottom) edges
            DrawHorizEdge(g, bitmapTop[state], dstRect.Left, dstRect.Top, innerWidth);
            // The edge helpers add the left or top margin themselves, so they receive the outer
            // left or top coordinate.
            DrawHorizEdge(g, bitmapBottom[state], dstRect.Left, bottom, innerWidth);
            
            //Vertical (left and right) edges
            DrawVertEdge(g, bitmapLeft[state], dstRect.Left, dstRect.Top, innerHeight);
            DrawVertEdge(g, bitmapRight[state], right, dstRect.Top, innerHeight);

            //Corners...
            if (bitmapUpperLeft[state] != null)
            {
                // Corners are drawn after the background and edges, so they sit on top of any
                // overlap.
                g.DrawImageUnscaled(bitmapUpperLeft[state], dstRect.Left, dstRect.Top);
            }
            if (bitmapUpperRight[state] != null)
            {
                g.DrawImageUnscaled(bitmapUpperRight[state], right, dstRect.Top);
            }
            if (bitmapLowerRight[state] != null)
            {
                g.DrawImageUnscaled(bitmapLowerRight[state], right, bottom);
            }
            if (bitmapLowerLeft[state] != null)
            {
                g.DrawImageUnscaled(bitmapLowerLeft[state], dstRect.Left, bottom);
            }
		}
        public Bitmap GetBitmap(int state, Rectangle dstRect)
        {
            // This skin supplies no prebuilt bitmap; the result is always null and SkinSize is
            // empty.
            return null;
        }

        public Size SkinSize
        {
            get {return new Size(0, 0);}
        }

        public Color TextColor(int state)
        {
            // Without a TextSkin, text and value colours default to white and the title colour to
            // black.
            if (textSkin != null)
            {
                return textSkin.TextColor(state);
            }
            return Color.White;
        }

        public Color ValueColor(int state)
        {
            if (textSkin != null)
            {
                return textSkin.ValueColor(state);
            }
            return Color.White;
        }

        public Color TitleColor(int state)
        {
            if (textSkin != null)
            {
                return textSkin.TitleColor(state);
            }
            return Color.Black;
        }

		#endregion
        #region private:struct
        /// <summary>
        /// Because margin is a field of Skin, Load assigns these members in place; any value it
        /// does not set stays zero.
        /// </summary>
        internal struct Margin
        {
            internal int Left;
            internal int Top;
            internal int Right;
            internal int Bottom;
        }

        #endregion
    }
}
