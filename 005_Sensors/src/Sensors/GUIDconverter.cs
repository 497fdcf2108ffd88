using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using IfcBIMmodel;
using MatchFEM.Licensing;

namespace Sensors
{
    /// <summary>
    /// Converts IFC GlobalIds into standard GUID strings so IFC elements can be matched to Things
    /// by ID.
    /// </summary>
    public class GUIDconverter : MatchFEMBaseComponent
    {
        public GUIDconverter()
          : base("GUID converter", "GUID converter", "Convert IFC-GUIDs to standard GUID format for a BIM-IoT integration, matching GUIDs of IFC elements and things",
                "MatchFEM", "05 MatchIoT")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("IFC-GUIDs", "IG", "IFC-GUIDs of IFC entities", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Standard GUIDs", "SG", "Standard GUIDs of IFC entities", GH_ParamAccess.list);
        }

        /// <summary>
        /// Runs in two passes: every input is checked first, so the output is either all converted
        /// GUIDs or nothing.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // Get inputs
            List<string> ifcGuids = new List<string>();

            if (!DA.GetDataList<string>(0, ifcGuids))
            {
                return;
            }

            List<string> standardGuids = new List<string>();

            // Validate every IFC-GUID before converting
            for (int i = 0; i < ifcGuids.Count; i++)
            {
                var parsed = GlobalId.Parse(ifcGuids[i]);
                // Success is recognised only by this exact status text returned from
                // GlobalId.Parse. The error reports the 0-based index of the first bad entry.
                if (parsed.Item2 != "GUID ok")
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error for GUID " + i + ": " + parsed.Item2);
                    return;
                }
            }

            for (int i = 0; i < ifcGuids.Count; i++)
            {
                // Output i is the conversion of input i, so the order matches the input list.
                standardGuids.Add(GlobalId.HashGuid(ifcGuids[i]).ToString());
            }

            // Output results
            DA.SetDataList(0, standardGuids);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        ///  return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Sensors.Properties.Resources.GUIDconverter;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("91C54401-E813-49A8-968D-E1BBD1D48E5C");
    }
}
