/*
 * Lists the variables that belong to one Thing on the IoT platform, returning their names and IDs
 * as two index-aligned lists. SolveMatchFEMInstance reads the Thing ID, credentials and Do Request
 * flag. It rejects a non-empty ID that is not a GUID even when no request is wanted, and only when
 * Do Request is true does it require the ID to be non-empty. A single GetVariablesAsync call then
 * runs inside a Task.Run that the solve method blocks on. Its result text goes to the first output
 * whether the call succeeded or not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Rhino.Geometry;
using IoT_API;
using static IoT_API.IoT;
using MatchFEM.Licensing;

namespace Sensors
{
    public class QueryVariables : MatchFEMBaseComponent
    {
        public QueryVariables()
          : base("Query Variables", "Query Variables", "Query existing Variables of a specific Thing in the IoT platform",
                 "MatchFEM", "05 MatchIoT")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Thing ID", "TID", "Thing ID to query variables from", GH_ParamAccess.item);
            pManager.AddGenericParameter("Credentials", "C", "Credentials authorization", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Do Request", "DR", "True to do the query variables request to the IoT platform", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request Result", "RR", "Result of the query variables request", GH_ParamAccess.item);
            pManager.AddTextParameter("Variables Names", "VNs", "Names of the variables queried in the IoT platform", GH_ParamAccess.list);
            pManager.AddTextParameter("Variables IDs", "VIDs", "ID of the variables queried in the IoT platform", GH_ParamAccess.list);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            string thing_id = null;
            Credentials credentials = null;
            bool do_request = false;

            // Any input without data ends the solve here, with no outputs set.
            if (!DA.GetData(0, ref thing_id)) return;
            if (!DA.GetData(1, ref credentials)) return;
            if (!DA.GetData(2, ref do_request)) return;

            // The format is checked whenever an ID is given, so a malformed ID is an error even
            // with Do Request false. An empty ID passes this check and is rejected below only when
            // a request is due.
            if (!string.IsNullOrEmpty(thing_id) && !Guid.TryParse(thing_id, out _))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Thing ID is not a valid GUID format");
                return;
            }

            if (do_request)
            {
                // Validate input
                if (string.IsNullOrEmpty(thing_id))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Thing ID cannot be empty");
                    return;
                }

                // Execute the async method synchronously
                Task.Run(async () =>
                {
                    // variables is null when the query fails; result holds the message text in
                    // both cases.
                    var (variables, result) = await IoT.GetVariablesAsync(credentials, thing_id);

                    if (variables != null)
                    {
                        // Extract names and IDs
                        List<string> variableNames = new List<string>();
                        List<string> variableIds = new List<string>();

                        foreach (var variable in variables)
                        {
                            // A null name or ID becomes an empty string, so names[i] and ids[i]
                            // always describe the same variable.
                            variableNames.Add(variable.name ?? "");
                            variableIds.Add(variable.id ?? "");
                        }

                        DA.SetData(0, result);
                        DA.SetDataList(1, variableNames);
                        DA.SetDataList(2, variableIds);
                    }
                    else
                    {
                        // On a failed query the message is still shown, and both lists are empty.
                        DA.SetData(0, result);
                        DA.SetDataList(1, new List<string>());
                        DA.SetDataList(2, new List<string>());
                    }
                }).GetAwaiter().GetResult();
            }
            else
            {
                // No request is made; a prompt replaces the result, and both lists are set to
                // empty.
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
        protected override System.Drawing.Bitmap Icon => Sensors.Properties.Resources.variables;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("A7B9E521-6C3D-4F89-B8E2-5D7A8C9F1E34");
    }
}
