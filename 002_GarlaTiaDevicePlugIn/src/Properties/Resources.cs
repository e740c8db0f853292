namespace GarlaTia.DevicePlugIn.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The images of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // Made once, on first use. The base name must match the embedded resource's
                // manifest name, or every GetObject below throws MissingManifestResourceException.
                if (resourceMan == null)
                    resourceMan = new ResourceManager("GarlaTia.DevicePlugIn.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static Bitmap flag_green
        {
            // A name missing from the resx gives null rather than an exception.
            get { return ((Bitmap)(ResourceManager.GetObject("flag_green"))); }
        }

        internal static Bitmap flag_red
        {
            get { return ((Bitmap)(ResourceManager.GetObject("flag_red"))); }
        }

        internal static Bitmap flag_yellow
        {
            get { return ((Bitmap)(ResourceManager.GetObject("flag_yellow"))); }
        }
    }
}
