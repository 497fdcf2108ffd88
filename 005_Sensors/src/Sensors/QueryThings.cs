using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using MatchFEM.Licensing;
using IoT_API;
using static IoT_API.IoT;

namespace Sensors
{
    /// <summary>
    /// Lists the Things available to the given credentials, returning names and IDs as two parallel
    /// lists.
    /// </summary>
    public class QueryThings : MatchFEMBaseComponent
    {
        public QueryThings()
          : base("Query Things", "Query Things", "Query existing Things in the IoT platform",
                 "MatchFEM", "05 MatchIoT")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Credentials", "C", "Credentials authorization", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Do Request", "DR", "True to do the query things request to the IoT platform", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request Result", "RR", "Result of the query things request", GH_ParamAccess.item);
            pManager.AddTextParameter("Things Names", "TNs", "Names of the things queried in the IoT platform", GH_ParamAccess.list);
            pManager.AddTextParameter("Things IDs", "TIDs", "ID of the things queried in the IoT platform", GH_ParamAccess.list);
        }

        /// <summary>
        /// Both inputs are required; if either is missing, the method returns with outputs unset.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            Credentials credentials = null;
            bool do_request = false;

            if (!DA.GetData(0, ref credentials)) return;
            if (!DA.GetData(1, ref do_request)) return;

            if (do_request)
            {
                // Execute the async method synchronously
                Task.Run(async () =>
                {
                    var (things, result) = await IoT.GetThingsAsync(credentials);

                    // A null collection marks a failed request. The result text is written in both
                    // branches and the lists are emptied on failure.
                    if (things != null)
                    {
                        // Extract names and IDs
                        List<string> thingNames = new List<string>();
                        List<string> thingIds = new List<string>();

                        foreach (var thing in things)
                        {
                            // Missing names or IDs become empty strings instead of being skipped,
                            // so name i and ID i always describe the same Thing.
                            thingNames.Add(thing.name ?? "");
                            thingIds.Add(thing.id ?? "");
                        }

                        DA.SetData(0, result);
                        DA.SetDataList(1, thingNames);
                        DA.SetDataList(2, thingIds);
                    }
                    else
                    {
                        DA.SetData(0, result);
                        DA.SetDataList(1, new List<string>());
                        DA.SetDataList(2, new List<string>());
                    }
                }).GetAwaiter().GetResult();
            }
            else
            {
                // With Do Request false, no request is sent and the lists are cleared of earlier
                // results.
                string error_msg = "Turn true the Do Request input to perform the query";
                DA.SetData(0, error_msg);
                DA.SetDataList(1, new List<string>());
                DA.SetDataList(2, new List<string>());
            }
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        ///  return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Sensors.Properties.Resources.things;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("8DAE4BF4-1357-4E04-BC53-0AD5C74A3356");
    }
}
