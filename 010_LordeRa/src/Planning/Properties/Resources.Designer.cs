namespace Planning.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("Planning.Properties.Resources", typeof(Resources).Assembly);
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

        internal static global::System.Drawing.Bitmap plan
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("plan", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap calendar
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("calendar", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap schedule
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("schedule", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap task
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("task", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap BoQ
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("BoQ", resourceCulture); }
        }
    }
}
