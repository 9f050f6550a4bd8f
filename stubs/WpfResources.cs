// Plain stand-in for the WPF helpers of the maker's shared assembly Lornevia.CommonAndInterfaces.
// They serve only SkinManager's WPF path, which can't run here (Mono has no WPF), so they do nothing.
namespace Lornevia.CommonAndInterfaces.Utility
{
    public static class OurCursors
    {
        public static void LoadCursors()
        {
        }
    }

    public static class IconImages
    {
        public static void ReloadImages()
        {
        }
    }
}
