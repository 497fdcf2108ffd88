using System;
using Grasshopper.Kernel;
using System.Drawing;

namespace Processing
{
    /// <summary>
    /// Assembly metadata Grasshopper reads for this plug-in library. Id identifies the library and
    /// must stay constant.
    /// </summary>
    public class ProcessingInfo : GH_AssemblyInfo
    {
        public override string Name => "Processing";

        //Return a 24x24 pixel bitmap to represent this GHA library.
        public override Bitmap Icon => null;

        //Return a short string describing the purpose of this GHA library.
        public override string Description => "";

        public override Guid Id => new Guid("53620E44-452B-4361-ADD3-5CD7A45F0722");

        //Return a string identifying you or your company.
        public override string AuthorName => "";

        //Return a string representing your preferred contact details.
        public override string AuthorContact => "";
    }
}
