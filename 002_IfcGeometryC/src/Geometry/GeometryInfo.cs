/*
 * Registers the assembly with Grasshopper, giving its name and the fixed GUID that identifies it;
 * the icon, description and author fields are left empty.
 */
using Grasshopper.Kernel;
using MatchFEM.Licensing;
using System;

namespace Geometry
{
    public class GeometryInfo : GH_AssemblyInfo
    {
        public override string Name =>
            "Geometry";

        public override System.Drawing.Bitmap Icon =>
            null;

        public override string Description =>
            "";

        /// <summary>
        /// This GUID identifies the assembly to Grasshopper, so it must stay constant.
        /// </summary>
        public override Guid Id =>
            new Guid("E5391AB6-F587-46E4-986E-40EC5074A453");

        public override string AuthorName =>
            "";

        public override string AuthorContact =>
            "";

       
    }
}
