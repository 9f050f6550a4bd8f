/*
 * Loads a TextSkin from an element that sets only textColor and checks the colours it falls back
 * to.
 */
using System.Drawing;
using System.Xml;
using Xunit;

namespace Lornevia.ScreenManagement.Tests
{
    public class TextSkinTests
    {
        [Fact]
        public void StateOutOfRangeAndMissingAttributeGiveWhite()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml("<TextSkin name='t' textColor='255,0,0' />");
            TextSkin textSkin = new TextSkin();
            textSkin.Load(document.DocumentElement);

            // States 1 and -1 give white, as does the absent valueColor, while the absent
            // titleColor gives black.
            Assert.Equal(Color.White, textSkin.TextColor(1));
            Assert.Equal(Color.White, textSkin.TextColor(-1));
            Assert.Equal(Color.White, textSkin.ValueColor(0));
            Assert.Equal(Color.Black, textSkin.TitleColor(0));
        }
    }
}
