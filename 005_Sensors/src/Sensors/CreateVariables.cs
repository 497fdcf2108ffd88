/*
 * Creates one FLOAT READ_ONLY variable for each supplied name inside a single Thing on the IoT
 * platform, and reports what happened to each name. SolveMatchFEMInstance reads the four inputs in
 * order. It then runs ValidateInputs over the Thing ID and every name before any request is sent,
 * and does nothing more until the Do Request input is true. Requests then go out one at a time
 * inside a Task.Run that the solve method blocks on, with a 200 ms pause between them. The ID,
 * name and status output lists stay index-aligned with the input names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Rhino.Geometry;
using IoT_API;
using static IoT_API.IoT;
using MatchFEM.Licensing;

namespace Sensors
{
    public class CreateVariables : MatchFEMBaseComponent
    {
        public CreateVariables()
          : base("Create Variables", "Create Variables", "Create new FLOAT READ_ONLY variables/properties in a Thing on the IoT platform",
                 "MatchFEM", "05 MatchIoT")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Thing ID", "TID", "Thing ID where variables will be created", GH_ParamAccess.item);
            pManager.AddTextParameter("Variable Names", "VN", "Names of the FLOAT READ_ONLY variables to create", GH_ParamAccess.list);
            pManager.AddGenericParameter("Credentials", "C", "Credentials authorization", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Do Request", "DR", "True to create the variables on the IoT platform", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request Result", "RR", "Result of the create variables request", GH_ParamAccess.item);
            pManager.AddTextParameter("Variable IDs", "VIDs", "IDs of the created variables", GH_ParamAccess.list);
            pManager.AddTextParameter("Variable Names", "VNs", "Names of the created variables", GH_ParamAccess.list);
            pManager.AddTextParameter("Creation Status", "CS", "Individual creation status for each variable", GH_ParamAccess.list);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            string thing_id = null;
            List<string> variable_names = new List<string>();
            Credentials credentials = null;
            bool do_request = false;

            // A false return from any of these reads ends the solve at once, before validation and
            // without setting any output.
            if (!DA.GetData(0, ref thing_id)) return;
            if (!DA.GetDataList(1, variable_names)) return;
            if (!DA.GetData(2, ref credentials)) return;
            if (!DA.GetData(3, ref do_request)) return;

            // Validate inputs before making the request
            if (!ValidateInputs(thing_id, variable_names))
                return;

            // With Do Request false, nothing is sent, and the outputs become a prompt message and
            // three empty lists.
            if (do_request)
            {
                // Execute the async method synchronously
                Task.Run(async () =>
                {
                    // Both branches below add exactly one entry to each of these lists per name,
                    // so index i in every output refers to variable_names[i] whether or not its
                    // creation succeeded.
                    var createdVariableIds = new List<string>();
                    var createdVariableNames = new List<string>();
                    var creationStatuses = new List<string>();
                    string overallResult = "";
                    // Counts only the calls that returned a variable object; with three names and
                    // one failure the summary reads 2/3.
                    int successCount = 0;

                    for (int i = 0; i < variable_names.Count; i++)
                    {
                        string variableName = variable_names[i];

                        // Add delay between requests to avoid rate limiting
                        if (i > 0)
                        {
                            // The pause is skipped before the first request, so n names add (n -
                            // 1) × 200 ms of waiting, e.g. 800 ms for five names.
                            await Task.Delay(200); // 200ms delay between requests
                        }

                        // A null variable marks a failed call; result carries the platform's
                        // message in either case and is copied into that name's status line.
                        var (variable, result) = await IoT.CreateVariable(credentials, thing_id, variableName);

                        if (variable != null)
                        {
                            // A null id or name is stored as an empty string so the three lists
                            // keep their alignment.
                            createdVariableIds.Add(variable.id ?? "");
                            createdVariableNames.Add(variable.name ?? "");
                            creationStatuses.Add($"✓ Success: {result}");
                            successCount++;
                        }
                        else
                        {
                            createdVariableIds.Add("");
                            // On failure the requested name is echoed and the ID left empty, so
                            // the user can see which name did not get created.
                            createdVariableNames.Add(variableName);
                            creationStatuses.Add($"✗ Failed: {result}");
                        }
                    }

                    // Overall result message
                    overallResult = $"Variable creation completed: {successCount}/{variable_names.Count} FLOAT READ_ONLY variables created successfully";

                    // Set outputs
                    DA.SetData(0, overallResult);
                    DA.SetDataList(1, createdVariableIds);
                    DA.SetDataList(2, createdVariableNames);
                    DA.SetDataList(3, creationStatuses);
                }).GetAwaiter().GetResult();
            }
            else
            {
                // Same output shape as a completed run: one message plus three empty lists.
                string error_msg = "Turn true the Do Request input to create the variables";
                DA.SetData(0, error_msg);
                DA.SetDataList(1, new List<string>());
                DA.SetDataList(2, new List<string>());
                DA.SetDataList(3, new List<string>());
            }
        }

        /// <summary>
        /// Stops at the first problem, adding one error message and returning false; the caller
        /// then returns without touching the outputs. The Thing ID must parse as a GUID. An empty
        /// name list passes, because the loop never runs.
        /// </summary>
        private bool ValidateInputs(string thing_id, List<string> variable_names)
        {
            // Validate Thing ID GUID
            if (!Guid.TryParse(thing_id, out _))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Thing ID is not a valid GUID format");
                return false;
            }

            // Validate variable names
            for (int i = 0; i < variable_names.Count; i++)
            {
                var var_name = variable_names[i];
                // Null or empty names are caught here, before the pattern check sees them.
                if (string.IsNullOrEmpty(var_name))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        $"Variable name at index {i} cannot be empty");
                    return false;
                }

                // Check for valid variable name format (alphanumeric and underscores)
                if (!System.Text.RegularExpressions.Regex.IsMatch(var_name, @"^[a-zA-Z_][a-zA-Z0-9_]*$"))
                {
                    // Reached when the name is not a letter or underscore followed only by
                    // letters, digits and underscores: temp_1 and _x pass, 1temp and temp-1 fail.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        $"Variable name '{var_name}' contains invalid characters. Use only letters, numbers, and underscores, starting with a letter or underscore.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        ///  return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Sensors.Properties.Resources.channels;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("77C6AE52-CEAA-4112-A291-E029951E0822");
    }
}
