namespace Elements.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("Elements.Properties.Resources", typeof(Resources).Assembly);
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

        internal static global::System.Drawing.Bitmap beams
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("beams", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap columns
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("columns", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap slabs
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("slabs", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap footing
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("footing", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap walls
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("walls", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap roof
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("roof", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap plates
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("plates", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap elements
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("elements", resourceCulture); }
        }
    }
}
