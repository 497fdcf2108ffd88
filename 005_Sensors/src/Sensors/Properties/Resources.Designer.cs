namespace Sensors.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Sensors.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static global::System.Drawing.Bitmap login
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("login", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap things
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("things", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap variables
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("variables", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap channels
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("channels", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap FromIoT
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("FromIoT", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap GUIDconverter
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("GUIDconverter", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap sensors
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("sensors", resourceCulture); }
        }
    }
}
