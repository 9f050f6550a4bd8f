/*
 * Loads one SkinManager with no configuration and no run context, draws its skins and icon into a
 * 40 by 40 bitmap cleared to blue, and reads pixels back, so a blue pixel marks a spot the drawing
 * left untouched. Other tests read the text skin and background colours, a Skin built from null,
 * and names the skin data lacks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Xunit;

namespace Lornevia.ScreenManagement.Tests
{
    /// <summary>
    /// The DayBlack skin assembly as SkinManager loads it with no storage and no services.
    /// </summary>
    public class SkinTests
    {
        /// <summary>
        /// Built once for the class and only read by the tests, so their order does not matter.
        /// </summary>
        static readonly SkinManager Manager = LoadDayBlack();

        static SkinManager LoadDayBlack()
        {
            SkinManager manager = new SkinManager();
            manager.LoadConfiguration(null);
            manager.AcquireServices(null);
            return manager;
        }

        static Bitmap Draw(ISkin skin, int state, Rectangle rect)
        {
            // The bitmap is larger than every rectangle the tests pass, so pixels just outside the
            // rectangle can be checked too.
            Bitmap bitmap = new Bitmap(40, 40);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Blue);
                skin.Draw(new PaintEventArgs(graphics, rect), state, rect);
            }
            return bitmap;
        }

        static void AssertPixel(int r, int g, int b, Bitmap bitmap, int x, int y)
        {
            Assert.Equal(Color.FromArgb(r, g, b).ToArgb(), bitmap.GetPixel(x, y).ToArgb());
        }

        [Fact]
        public void SkinDrawsCornersEdgesAndStateFill()
        {
            Bitmap bitmap = Draw(Manager.GetSkin("Panel"), 1, new Rectangle(5, 5, 30, 20));

            // The rectangle (5, 5, 30, 20) covers x 5 to 34 and y 5 to 24: each corner and edge is
            // frame grey, the centre is the state 1 fill, and (4, 4) and (35, 25) just outside
            // stay blue.
            AssertPixel(90, 90, 90, bitmap, 5, 5);
            AssertPixel(90, 90, 90, bitmap, 20, 6);
            AssertPixel(90, 90, 90, bitmap, 34, 15);
            AssertPixel(90, 90, 90, bitmap, 20, 24);
            AssertPixel(40, 40, 60, bitmap, 20, 15);
            AssertPixel(0, 0, 255, bitmap, 4, 4);
            AssertPixel(0, 0, 255, bitmap, 35, 25);
        }

        [Fact]
        public void TransparentColourOfTheSkinIsNotDrawn()
        {
            Bitmap bitmap = Draw(Manager.GetSkin("Button"), 2, new Rectangle(5, 5, 30, 20));

            // The corner pixels stay blue because the skin's transparent colour is not drawn,
            // while the top edge and the state 2 centre are painted.
            AssertPixel(0, 0, 255, bitmap, 5, 5);
            AssertPixel(0, 0, 255, bitmap, 34, 24);
            AssertPixel(120, 120, 120, bitmap, 20, 5);
            AssertPixel(80, 0, 0, bitmap, 20, 15);
        }

        [Fact]
        public void IconIsDrawnCentredWithItsKeyColourTransparent()
        {
            ISkin icon = Manager.GetIcon("Alarm");
            Bitmap bitmap = Draw(icon, 1, new Rectangle(0, 0, 30, 30));

            // The test expects the icon's cyan from 11 to 18 along the diagonal, with 10 and 19
            // left blue.
            AssertPixel(0, 255, 255, bitmap, 11, 11);
            AssertPixel(0, 255, 255, bitmap, 18, 18);
            AssertPixel(0, 0, 255, bitmap, 10, 10);
            AssertPixel(0, 0, 255, bitmap, 19, 19);
            Assert.Equal(new Size(16, 16), icon.SkinSize);
        }

        [Fact]
        public void ColoursComeFromTheSkinData()
        {
            Assert.Equal(Color.FromArgb(0, 255, 0), Manager.GetTextSkin("Button").TextColor(1));
            Assert.Equal(Color.FromArgb(255, 200, 200), Manager.GetTextSkin("Button").ValueColor(2));
            // The Field skin must also serve as a text skin, so this cast has to hold.
            Assert.Equal(Color.FromArgb(0, 255, 255), ((ITextSkin)Manager.GetSkin("Field")).ValueColor(0));
            Assert.Equal(Color.FromArgb(32, 32, 32), Manager.L1BackgroundColor);
            Assert.Equal(Color.FromArgb(48, 48, 48), Manager.L2BackgroundColor);
            Assert.Equal(Color.Black, Manager.BackgroundColor);
        }

        [Fact]
        public void StateOutOfRangeThrowsForSkinsAndDrawsNothingForIcons()
        {
            // State 3 of Button throws, but state 2 of the icon only leaves the bitmap blue.
            Assert.Throws<ArgumentOutOfRangeException>(() => Draw(Manager.GetSkin("Button"), 3, new Rectangle(0, 0, 20, 20)));

            Bitmap bitmap = Draw(Manager.GetIcon("Alarm"), 2, new Rectangle(0, 0, 20, 20));
            AssertPixel(0, 0, 255, bitmap, 10, 10);
        }

        [Fact]
        public void SkinThatIsNotLoadedDrawsNothingAndFallsBackToDefaultColours()
        {
            // A Skin made from null has no data: it draws nothing, its text and value colours are
            // white and its title colour is black.
            Skin skin = new Skin(null);
            Bitmap bitmap = Draw(skin, 0, new Rectangle(0, 0, 20, 20));

            AssertPixel(0, 0, 255, bitmap, 10, 10);
            Assert.Equal(Color.White, skin.TextColor(0));
            Assert.Equal(Color.White, skin.ValueColor(0));
            Assert.Equal(Color.Black, skin.TitleColor(0));
        }

        [Fact]
        public void UnknownNamesGiveNull()
        {
            Assert.Null(Manager.GetSkin("None"));
            Assert.Null(Manager.GetTextSkin("None"));
            Assert.Null(Manager.GetIcon("None"));
        }
    }
}
