using System.Reflection;

namespace Lornevia.ScreenManagement
{
    /// <summary>
    /// The class of each skin assembly, which SkinManager creates by name: a SkinBase that loads
    /// the skin description and bitmaps embedded in its own assembly.
    /// </summary>
    public class SkinAssembly : SkinBase
    {
        public SkinAssembly()
        {
            Load(Assembly.GetExecutingAssembly());
        }
    }
}
