namespace Updator.Properties
{
    using System;

    /// <summary>
    /// The images of Resources.resx; all of them are blank placeholders.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Updator.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap Alpha_Quanerix_Icon_0509011111
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Alpha_Quanerix_Icon_0509011111"); }
        }

        internal static System.Drawing.Bitmap Network_Download_icon
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Network_Download_icon"); }
        }

        internal static System.Drawing.Bitmap Save_icon
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Save_icon"); }
        }

        internal static System.Drawing.Bitmap Symbol_Refresh_211
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Symbol_Refresh_211"); }
        }

        internal static System.Drawing.Bitmap update
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("update"); }
        }

        internal static System.Drawing.Bitmap zenlaza4
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("zenlaza4"); }
        }
    }
}
