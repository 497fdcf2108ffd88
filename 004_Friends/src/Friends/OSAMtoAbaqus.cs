/*
 * Grasshopper component that turns an O-SAM simulation file into an Abaqus input file. It checks
 * that both text inputs are present and that the path points to an existing .osam file, then
 * deserializes the JSON into an O_SAM object. INP builds the .inp text from that object, and the
 * text is written into the same folder as the source file. The component then outputs the written
 * path and a summary of part, node, element, material, boundary-condition and load-step counts.
 */
using Grasshopper.Kernel;
using System;
using System.Drawing;
using System.Linq;
using System.IO;
using IfcBIMmodel;
using MatchFEM.Licensing;
using Newtonsoft.Json;
using IfcBIMmodel.o_sam;
/*
* Converting O-SAM .osam JSON into Abaqus .inp text
*/
namespace Friends
{
    public class OSAMtoAbaqus : MatchFEMBaseComponent
    {
        /// <summary>
        /// Displayed name, nickname, description, tab and panel under which the component appears
        /// in Grasshopper.
        /// </summary>
        public OSAMtoAbaqus()
        : base("O-SAM to Abaqus", "O-SAM to Abaqus", "Convert an O-SAM simulation to an Abaqus input file", "MatchFEM", "08 MatchFriends")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input index 0, read as the source path in SolveMatchFEMInstance.
            pManager.AddTextParameter("O-SAMFilePath", "OFP", "O-SAM File Path", GH_ParamAccess.item);
            // Input index 1, the output base name; ".inp" is appended to it later.
            pManager.AddTextParameter("FileName", "FN", "Name of the File", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output index 0, which receives the full path of the written file.
            pManager.AddTextParameter("AbaqusFilePath", "AFP", "Abaqus Input File Path", GH_ParamAccess.item);
            pManager.AddTextParameter("Conversion Results", "CR", "Conversion results from O-SAM to Abaqus", GH_ParamAccess.item);
        }

        /// <summary>
        /// Each error path adds a runtime message and returns before anything is written, so
        /// outputs stay unset on failure.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // ---- 0. Input checks --------------------------------------------------------
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "O-SAMFilePath"))
                return;

            if (!GHInputUtils.CheckSingleItemInput(this, 1, "FileName"))
                return;

            string simulationFilePath = null;
            string abaqusFileName = null;

            // GetData returns false when no value arrives, and solving stops silently at that
            // point.
            if (!DA.GetData(0, ref simulationFilePath))
                return;
            if (!DA.GetData(1, ref abaqusFileName))
                return;

            if (!File.Exists(simulationFilePath))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The file does not exist");
                return;
            }

            // The extension comparison ignores case, so both "model.OSAM" and "model.osam" are
            // accepted.
            if (!string.Equals(Path.GetExtension(simulationFilePath), ".osam", StringComparison.OrdinalIgnoreCase))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The specified file is not an .osam file, please check your input");
                return;
            }

            // ---- 1. Read & parse JSON -------------------------------------------------------------
            string json = File.ReadAllText(simulationFilePath);
            O_SAM sim;
            try
            {
                // Only JsonException is caught here, so file-read or other exceptions propagate to
                // the caller.
                sim = JsonConvert.DeserializeObject<O_SAM>(json, INP.CreateSerializerSettings());
            }
            catch (JsonException)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The file is not a valid O-SAM simulation");
                return;
            }

            // An empty or "null" JSON document deserializes to null, so this check is needed in
            // addition to the catch above.
            if (sim == null || sim.name == null || sim.objects == null)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The file is not a valid O-SAM simulation");
                return;
            }

            // ---- 2. Build the Abaqus input text ----------------------------------------------------
            string inpTxt = INP.BuildInpText(sim);

            // ---- 3. Write the file to disk ----------------------------------------------------------
            // "abaqusFileName" is the output file name (without .inp)
            string outPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(simulationFilePath), abaqusFileName + ".inp");
            // The output file is placed beside the source file, and WriteAllText replaces any
            // existing file of the same name.
            System.IO.File.WriteAllText(outPath, inpTxt);

            // ---- 4. Report the results ---------------------------------------------------------------
            int numberOfNodes = sim.objects.Sum(o => o.mesh?.nodes?.Count ?? 0);
            // Objects without a mesh, or with null node or element lists, count as zero instead of
            // throwing.
            int numberOfElements = sim.objects.Sum(o => o.mesh?.elements?.Count ?? 0);

            // Abaqus always has at least one Step even if the O-SAM file defines no loads
            int numberOfLoadSteps = sim.loads == null || sim.loads.Count == 0
            ? 1
            : sim.loads
            .Select(l => string.IsNullOrEmpty(l.caseName) ? "DefaultLoadCase" : l.caseName)
            .Distinct()
            .Count();

            // For example, load case names "A", "", null and "A" reduce to "A" and
            // "DefaultLoadCase", giving 2 load steps.
            string conversionResults = $"Abaqus Input File Data:\r\n\r\n" +
            $"Model Name: {sim.name}\r\n" +
            $"File Name: {abaqusFileName}.inp\r\n" +
            $"Number of Parts: {sim.objects.Count}\r\n" +
            $"Number of Nodes: {numberOfNodes}\r\n" +
            $"Number of Elements: {numberOfElements}\r\n" +
            $"Number of Materials: {sim.materials?.Count ?? 0}\r\n" +
            $"Number of Boundary Conditions: {sim.bc?.Count ?? 0}\r\n" +
            $"Number of Load Steps: {numberOfLoadSteps}";

            // These indices must match the order used in RegisterOutputParams.
            DA.SetData(0, outPath);
            DA.SetData(1, conversionResults);
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.osam2ifc;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper uses this fixed GUID to identify the component in saved definitions, so
            // it must stay constant.
            get { return new Guid("F117E104-B119-4DA4-81EF-B32A7044C735"); }
        }

    }

}
