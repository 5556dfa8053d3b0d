using System.Drawing;
using System.Resources;

namespace LanneLix.Properties
{
    // the tray icons of Properties/Resources.resx (blank placeholders: the art is missing)
    internal static class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("LanneLix.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Icon LanneLix_prod
        {
            get { return (Icon)ResourceManager.GetObject("LanneLix_prod"); }
        }

        internal static Icon SELDARA_R
        {
            get { return (Icon)ResourceManager.GetObject("SELDARA_R"); }
        }
    }
}
