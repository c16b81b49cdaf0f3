/*
 * Exposes two bitmaps from the embedded resource set through one shared ResourceManager, and each
 * property looks its image up by name on every read.
 */
namespace GalviTec.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The images of Resources.resx, read by name.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Built once for the class, and the base name must match the embedded resource name or
        /// every lookup throws.
        /// </summary>
        private static readonly ResourceManager manager = new ResourceManager("GalviTec.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap leonardo_logo
        {
            get
            {
                return (Bitmap) manager.GetObject("leonardo_logo");
            }
        }

        internal static Bitmap xcbrasil_logo
        {
            get
            {
                return (Bitmap) manager.GetObject("xcbrasil_logo");
            }
        }
    }
}
