namespace Friends.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("Friends.Properties.Resources", typeof(Resources).Assembly);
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

        internal static global::System.Drawing.Bitmap osam2ifc
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("osam2ifc", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap ifc2uni
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ifc2uni", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap ifc2osam
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ifc2osam", resourceCulture); }
        }
    }
}
