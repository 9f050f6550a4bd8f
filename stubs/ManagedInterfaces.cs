// Stands in for the maker's shared assembly Lornevia.CommonAndInterfaces, which can't be had here:
// the managed skin interfaces and message types, with the members that the skin manager uses.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Lornevia.CommonAndInterfaces.ManagedInterfaces
{
    public enum MessageType
    {
        Error,
        Warning,
        Debug
    }

    public enum MessageCategory
    {
    }

    /// <summary>
    /// A drawable skin: a framed control background or an icon, in one of its states.
    /// </summary>
    public interface ISkin
    {
        void Draw(PaintEventArgs e, int state, Rectangle dstRect);
        Bitmap GetBitmap(int state, Rectangle dstRect);
        Size SkinSize { get; }
    }

    public interface ITextSkin
    {
        Color TextColor(int state);
        Color ValueColor(int state);
        Color TitleColor(int state);
    }

    public interface ISkinBase
    {
        ITextSkin GetTextSkin(string textSkinName);
        ISkin GetSkin(string skinName);
        ISkin GetIcon(string iconName);
        Color BackgroundColor { get; }
        Color L1BackgroundColor { get; }
        Color L2BackgroundColor { get; }
    }

    /// <summary>
    /// A component that draws with the skins; told after each skin load.
    /// </summary>
    public interface ISkinUser
    {
        void OnSkinChanged(object sender, EventArgs e);
    }

    public interface IMenuControl
    {
    }

    public interface ISkinManager : ISkinBase
    {
        void Advice(ISkinUser skinUser);
        void UnAdvice(ISkinUser skinUser);
        IMenuControl MenuControl { get; set; }
        string SkinVersion { get; set; }
        string CurrentSkinName { get; }
        string ViewSkinName { get; }
    }
}
