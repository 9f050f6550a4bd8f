using System.Drawing;
using System.Xml;
using Xunit;

namespace Lornevia.ScreenManagement.Tests
{
    public class TextSkinTests
    {
        static TextSkin Load(string attributes)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml("<TextSkin name='t' " + attributes + "/>");
            TextSkin textSkin = new TextSkin();
            textSkin.Load(document.DocumentElement);
            return textSkin;
        }

        [Fact]
        public void ColoursAreReadPerState()
        {
            TextSkin textSkin = Load("textColor='255,0,0:0,255,0' valueColor='0,0,255'");

            Assert.Equal(Color.FromArgb(255, 0, 0), textSkin.TextColor(0));
            Assert.Equal(Color.FromArgb(0, 255, 0), textSkin.TextColor(1));
            Assert.Equal(Color.FromArgb(0, 0, 255), textSkin.ValueColor(0));
        }

        [Fact]
        public void StateOutOfRangeAndMissingAttributeGiveWhite()
        {
            TextSkin textSkin = Load("textColor='255,0,0'");

            Assert.Equal(Color.White, textSkin.TextColor(1));
            Assert.Equal(Color.White, textSkin.TextColor(-1));
            Assert.Equal(Color.White, textSkin.ValueColor(0));
            Assert.Equal(Color.Black, textSkin.TitleColor(0));
        }
    }
}
