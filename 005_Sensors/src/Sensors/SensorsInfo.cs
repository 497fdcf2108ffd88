using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;

namespace Sensors
{
    /// <summary>
    /// Assembly-level information that Grasshopper reads for this plug-in library.
    /// </summary>
    public class SensorsInfo : GH_AssemblyInfo
    {
        public override string Name => "Sensors";

        //Return a 24x24 pixel bitmap to represent this GHA library.
        public override Bitmap Icon => null;

        // Return a short string describing the purpose of this GHA library.
        public override string Description => "";

        /// <summary>
        /// Identifies this plug-in assembly to Grasshopper, so it must stay unchanged across
        /// builds.
        /// </summary>
        public override Guid Id => new Guid("1F3A57E2-C163-46F7-9A88-5BCF61C06DF7");

        // Return a string identifying you or your company.
        public override string AuthorName => "";

        // Return a string representing your preferred contact details.
        public override string AuthorContact => "";
    }
}
