/*
 * Downloads time-series data for several variables of one Thing on the IoT platform over a UTC
 * time window, and returns it as Grasshopper trees with one branch per variable.
 * SolveMatchFEMInstance reads six inputs, then ValidateInputs checks the Thing ID, every variable
 * ID and both time strings before anything is requested. When Do Request is true,
 * GetVariableDataAsync is called once per variable in input order, 200 ms apart, inside a Task.Run
 * that the solve method blocks on. The per-variable lists are gathered into lists of lists and
 * turned into trees by ListOfListToTreeNumbers and ListOfListToTreeText, so branch {i} of each
 * output belongs to variables_ids[i].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using IoT_API;
using static IoT_API.IoT;
using MatchFEM.Licensing;

namespace Sensors
{
    public class FromIoT : MatchFEMBaseComponent
    {
        public FromIoT()
          : base("From IoT", "From IoT", "Retrieve data from an IoT platform as an HTTP request, by using its architecture (credentials, thing, variables)",
                 "MatchFEM", "05 MatchIoT")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Thing ID", "TID", "Thing ID to retrieve data from the IoT platform", GH_ParamAccess.item);
            pManager.AddTextParameter("Variables IDs", "VID", "Variables IDs to retrieve data from the IoT platform", GH_ParamAccess.list);
            pManager.AddTextParameter("Start Time", "ST", "Start time to retrieve thing data (Format: yyyy-MM-ddTHH:mm:ssZ)", GH_ParamAccess.item);
            pManager.AddTextParameter("End Time", "ET", "End time to retrieve thing data (Format: yyyy-MM-ddTHH:mm:ssZ)", GH_ParamAccess.item);
            pManager.AddGenericParameter("Credentials", "C", "Credentials authorization", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Do Request", "DR", "True to do the retrieve thing data request", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request Result", "RR", "Result of the retrieve data request", GH_ParamAccess.item);
            pManager.AddNumberParameter("Values", "V", "Values of the retrieved thing data", GH_ParamAccess.tree);
            pManager.AddTextParameter("Timestamps", "T", "Timestamps of the retrieved thing data in DateTime format", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Time Seconds", "TS", "Time in seconds from the first data point (starts at 0)", GH_ParamAccess.tree);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            string thing_id = null;
            List<string> variables_ids = new List<string>();
            string startTime = null;
            string endTime = null;
            Credentials credentials = null;
            bool do_request = false;

            // Any input that yields no data ends the solve here, before validation, with no
            // outputs set.
            if (!DA.GetData(0, ref thing_id)) return;
            if (!DA.GetDataList(1, variables_ids)) return;
            if (!DA.GetData(2, ref startTime)) return;
            if (!DA.GetData(3, ref endTime)) return;
            if (!DA.GetData(4, ref credentials)) return;
            if (!DA.GetData(5, ref do_request)) return;

            // Validate inputs before making the request
            if (!ValidateInputs(thing_id, variables_ids, startTime, endTime))
                return;

            // With Do Request false no request is made; the outputs become a prompt message and
            // three empty trees.
            if (do_request)
            {
                // Execute the async method synchronously
                Task.Run(async () =>
                {
                    // Each outer list gains one inner list per variable ID, which later becomes
                    // branch {i}; values, timestamps and seconds for the same variable share that
                    // index.
                    var allValues = new List<List<double>>();
                    var allTimestamps = new List<List<string>>();
                    var allTimeSeconds = new List<List<double>>();
                    string overallResult = "";

                    // Sequential processing with delay between requests to avoid rate limiting
                    for (int i = 0; i < variables_ids.Count; i++)
                    {
                        string variable_id = variables_ids[i];

                        // Add delay between requests
                        if (i > 0)
                        {
                            // No pause comes before the first request; four variable IDs add 600
                            // ms of waiting in total.
                            await Task.Delay(200); // 200ms delay between requests
                        }

                        // Per the Time Seconds output, timeSeconds counts seconds from the first
                        // data point; result is this call's message text, whether it succeeded or
                        // failed.
                        var (values, timestamps, timeSeconds, result) = await IoT.GetVariableDataAsync(credentials, thing_id, variable_id, startTime, endTime);

                        // A null list from a failed call is replaced by an empty one, so the
                        // failing variable keeps its slot and later variables are not shifted to a
                        // lower index.
                        allValues.Add(values ?? new List<double>());
                        allTimestamps.Add(timestamps ?? new List<string>());
                        allTimeSeconds.Add(timeSeconds ?? new List<double>());

                        // Combine results messages
                        if (i == 0)
                        {
                            // Messages are joined one per line as "Variable 1: ...", "Variable 2:
                            // ...", numbering from 1 while branch paths count from 0.
                            overallResult = $"Variable {i+1}: {result}";
                        }
                        else
                        {
                            overallResult += $"\nVariable {i+1}: {result}";
                        }
                    }

                    // Convert to tree structures
                    var valuesTree = ListOfListToTreeNumbers(allValues);
                    var timestampsTree = ListOfListToTreeText(allTimestamps);
                    var timeSecondsTree = ListOfListToTreeNumbers(allTimeSeconds);

                    // Set outputs
                    DA.SetData(0, overallResult);
                    // The three trees are built from lists with the same outer index, so the same
                    // path in each refers to the same variable.
                    DA.SetDataTree(1, valuesTree);
                    DA.SetDataTree(2, timestampsTree);
                    DA.SetDataTree(3, timeSecondsTree);
                }).GetAwaiter().GetResult();
            }
            else
            {
                string error_msg = "Turn true the Do Request input to perform the data retrieval";
                DA.SetData(0, error_msg);
                DA.SetDataTree(1, new GH_Structure<GH_Number>());
                DA.SetDataTree(2, new GH_Structure<GH_String>());
                DA.SetDataTree(3, new GH_Structure<GH_Number>());
            }
        }
        /// <summary>
        /// Returns false at the first failing check, after adding one error message. A range over
        /// 365 days is the only non-fatal case: it adds a warning and still returns true. The
        /// checks run in this order: Thing ID, each variable ID, start time, end time, then the
        /// range.
        /// </summary>
        private bool ValidateInputs(string thing_id, List<string> variables_ids, string startTime, string endTime)
        {
            // Validate GUIDs
            if (!Guid.TryParse(thing_id, out _))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Thing ID is not a valid GUID format");
                return false;
            }

            for (int i = 0; i < variables_ids.Count; i++)
            {
                var var_id = variables_ids[i];
                // Empty or null IDs get their own message before the GUID parse below.
                if (string.IsNullOrEmpty(var_id))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        $"Variable ID at index {i} cannot be empty");
                    return false;
                }

                if (!Guid.TryParse(var_id, out _))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        $"Variable ID at index {i} is not a valid GUID format");
                    return false;
                }
            }


            // Validate time strings
            var timeFormatRegex = @"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}Z$";

            // The pattern checks only the shape of the string; TryParseExact below then rejects
            // strings of the right shape that are not real dates, such as a thirteenth month or
            // February 30.
            if (!Regex.IsMatch(startTime, timeFormatRegex))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Start time format is invalid. Use: yyyy-MM-ddTHH:mm:ssZ (e.g., 2024-01-15T10:30:00Z)");
                return false;
            }

            // AssumeUniversal treats the parsed text as UTC. Both times use the same format and
            // style, so the later comparison compares like with like.
            if (!DateTime.TryParseExact(startTime, "yyyy-MM-ddTHH:mm:ssZ", null,
                System.Globalization.DateTimeStyles.AssumeUniversal, out DateTime startDateTime))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Start time is not a valid date");
                return false;
            }

            if (!Regex.IsMatch(endTime, timeFormatRegex))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "End time format is invalid. Use: yyyy-MM-ddTHH:mm:ssZ (e.g., 2024-01-15T16:30:00Z)");
                return false;
            }

            if (!DateTime.TryParseExact(endTime, "yyyy-MM-ddTHH:mm:ssZ", null,
                System.Globalization.DateTimeStyles.AssumeUniversal, out DateTime endDateTime))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "End time is not a valid date");
                return false;
            }

            // Validate time range
            DateTime startTime_dt = DateTime.ParseExact(startTime, "yyyy-MM-ddTHH:mm:ssZ", null, System.Globalization.DateTimeStyles.AssumeUniversal);
            DateTime endTime_dt = DateTime.ParseExact(endTime, "yyyy-MM-ddTHH:mm:ssZ", null, System.Globalization.DateTimeStyles.AssumeUniversal);

            // Equal start and end times are rejected as well, so with whole-second input the
            // window spans at least one second.
            if (startTime_dt >= endTime_dt)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Start time must be before end time");
                return false;
            }

            var timeSpan = endTime_dt - startTime_dt;
            // TotalDays includes fractions, so a window one second longer than 365 days already
            // warns, while exactly 365 days does not.
            if (timeSpan.TotalDays > 365)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Time range is very large (>1 year). This may result in many data points or API limits.");
            }

            return true;
        }

        /// <summary>
        /// Convert a list of list of text into a tree structure
        /// </summary>
        /// <param name="ListOfList"></param>
        /// <returns></returns>
        private static GH_Structure<GH_String> ListOfListToTreeText(List<List<string>> ListOfList)
        {
            // Each inner list becomes branch {i}, where i is its position in the outer list, with
            // its strings wrapped as GH_String in their original order.
            GH_Structure<GH_String> tree = new GH_Structure<GH_String>();

            for (var i = 0; i < ListOfList.Count; i++)
            {
                var thisBranch = ListOfList[i];
                GH_Path thisPath = new GH_Path(i);
                List<GH_String> invariantData = new List<GH_String>();

                foreach (var data in thisBranch)
                {
                    invariantData.Add(new GH_String(data));
                }

                tree.AppendRange(invariantData, thisPath);
            }
            return tree;
        }


        /// <summary>
        /// Convert a list of list of numbers into a tree structure
        /// </summary>
        /// <param name="ListOfList"></param>
        /// <returns></returns>
        private static GH_Structure<GH_Number> ListOfListToTreeNumbers(List<List<double>> ListOfList)
        {
            // Same layout as ListOfListToTreeText, with each double wrapped as GH_Number; it is
            // used for both Values and Time Seconds, so their paths line up with the timestamps
            // tree.
            GH_Structure<GH_Number> tree = new GH_Structure<GH_Number>();

            for (var i = 0; i < ListOfList.Count; i++)
            {
                var thisBranch = ListOfList[i];
                GH_Path thisPath = new GH_Path(i);
                List<GH_Number> invariantData = new List<GH_Number>();

                foreach (var data in thisBranch)
                {
                    invariantData.Add(new GH_Number(data));
                }

                tree.AppendRange(invariantData, thisPath);
            }
            return tree;
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Sensors.Properties.Resources.FromIoT;

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("F4453BA7-07F0-4596-8C0F-AC8CA2DADCFD");
    }
}
