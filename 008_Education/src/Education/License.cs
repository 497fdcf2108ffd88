/*
 * A Grasshopper component with no inputs that puts a fixed licence text on its single output. It
 * sits in the same tab and subcategory as the serial-port reader.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using MatchFEM.Licensing;

namespace Education
{
    public class License : MatchFEMBaseComponent
    {
        public License()
          : base("License Info", "License Info", "Info regarding the license and developers of MatchFEM", "MatchFEM", "09 MatchEdu")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // No inputs required
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("LicenseInfo", "LI", "Info regarding the license and developers of MatchFEM", GH_ParamAccess.item);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // The text is a constant joined with CRLF breaks, so every solve returns the same
            // three lines.
            string licenseInfo = 
                "License:\r\n" +
                "Copyright (c) 2024 Sample Research Group\r\n" +
                "Example Institute of Technology";

            DA.SetData(0, licenseInfo);
        }

        protected override System.Drawing.Bitmap Icon => Education.Properties.Resources.license;

        /// <summary>
        /// Saved definitions find this component by this fixed GUID, so changing it would break
        /// existing files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("3ACDEFF3-4AE9-46DB-ABA9-5D649F9E1006"); 
    }
}
