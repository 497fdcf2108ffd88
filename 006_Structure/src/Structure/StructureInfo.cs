using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Drawing;

namespace Structure
{
    public class StructureInfo : GH_AssemblyInfo
    {
        public override string Name => "Structure";

        //Return a 24x24 pixel bitmap to represent this GHA library.
        public override Bitmap Icon => null;

        //Return a short string describing the purpose of this GHA library.
        public override string Description => "";

        /// <summary>
        /// Grasshopper identifies this library by this Guid, so keep it constant; a new value makes
        /// it look like a different assembly.
        /// </summary>
        public override Guid Id => new Guid("B36B7C3D-C7C0-4DF7-97A4-BCA769E010F1");

        //Return a string identifying you or your company.
        public override string AuthorName => "";

        //Return a string representing your preferred contact details.
        public override string AuthorContact => "";
    }
}
