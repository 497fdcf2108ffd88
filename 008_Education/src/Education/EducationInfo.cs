/*
 * Describes the plugin assembly to Grasshopper: its display name, a fixed GUID that identifies it,
 * and empty icon, description and author fields.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace Education
{
    public class EducationInfo : GH_AssemblyInfo
    {
        public override string Name => "Education";
        public override Bitmap Icon => null;
        public override string Description => "";
        public override Guid Id => new Guid("{5C0B1003-6392-417B-8248-2924BD7977C9}");
        public override string AuthorName => "";
        public override string AuthorContact => "";
    }
}
