namespace Models.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("Models.Properties.Resources", typeof(Resources).Assembly);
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

        internal static global::System.Drawing.Bitmap bridge
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("bridge", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap building
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("building", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap road
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("road", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap open
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("open", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap materials
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("materials", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap site
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("site", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap colorStyle
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("colorStyle", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap propertySet
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("propertySet", resourceCulture); }
        }
    }
}
