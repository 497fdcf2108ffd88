namespace Processing.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("Processing.Properties.Resources", typeof(Resources).Assembly);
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

        internal static global::System.Drawing.Bitmap accelerations
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("accelerations", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap concreteMaturity
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("concreteMaturity", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap deflections
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("deflections", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap strains
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("strains", resourceCulture); }
        }
    }
}
