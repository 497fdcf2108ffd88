/*
 * Converts an .osam JSON simulation into an IFC4x1 structural analysis model and saves it next to
 * the source file. The three single-item inputs are validated and the simulation is deserialized
 * with the shared INP serializer settings. Then, inside one transaction, the code creates the
 * project and analysis model, materials, profile sections, nodes, beams, shells, supports, load
 * case groups and loads, using helper methods of the class. Nodes are created first and kept in a
 * map by id, because beams and shells take their end nodes from that map, while supports and loads
 * receive ids. After the commit the header is set and the file is saved, and outputs 0 and 1
 * receive the saved model and a count summary read back from the store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using IfcBIMmodel;
using IfcBIMmodel.o_sam;
using Newtonsoft.Json;
using Xbim.Ifc;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.StructuralAnalysisDomain;
using Xbim.Ifc4.StructuralLoadResource;
using Xbim.IO;
using MatchFEM.Licensing;


namespace Friends
{
    public partial class OSAMtoIFC_SA : MatchFEMBaseComponent
    {
        /// <summary>
        /// Reads the O-SAM simulation and writes it as an IFC Structural Analysis model beside the .osam file
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // Inputs 0, 1 and 2 are each checked as single items, and solving stops at the first
            // one that fails.
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "O-SAMFilePath")) { return; }
            if (!GHInputUtils.CheckSingleItemInput(this, 1, "FileName")) { return; }
            if (!GHInputUtils.CheckSingleItemInput(this, 2, "Editor")) { return; }

            string simulationFilePath = null;
            string fileName = null;
            string editorInfo = null;

            // A missing value stops the solve here without adding a message of its own.
            if (!DA.GetData(0, ref simulationFilePath)) { return; }
            if (!DA.GetData(1, ref fileName)) { return; }
            if (!DA.GetData(2, ref editorInfo)) { return; }

            if (!File.Exists(simulationFilePath))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The file does not exist"); return;
            }

            // The extension comparison ignores case, so ".OSAM" is accepted as well.
            if (!string.Equals(Path.GetExtension(simulationFilePath), ".osam", StringComparison.OrdinalIgnoreCase))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The specified file is not an .osam file, please check your input"); return;
            }

            // read the simulation
            O_SAM sim;
            // The INP converter turns invalid section, cross-section or load bodies into
            // JsonSerializationException, which derives from JsonException, so this one handler
            // covers both malformed JSON and bad bodies.
            try
            {
                sim = JsonConvert.DeserializeObject<O_SAM>(File.ReadAllText(simulationFilePath), INP.CreateSerializerSettings());
            }
            catch (JsonException)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The file is not a valid O-SAM simulation"); return;
            }

            // Deserialization can yield null (for example when the file holds only a JSON null),
            // and everything below needs the name and the objects list.
            if (sim == null || sim.name == null || sim.objects == null)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The file is not a valid O-SAM simulation"); return;
            }

            // Parse the editor information
            string[] editorParts = editorInfo.Split(',');
            // Exactly two commas are required, e.g. "a,b,c" splits into three parts that are
            // trimmed below; a comma inside a name makes the check fail.
            if (editorParts.Length != 3)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Editor info must be in format: name,last name,organization"); return;
            }

            var credentials = new XbimEditorCredentials
            {
                ApplicationDevelopersName = "Sam Example",
                ApplicationFullName = "MatchFEM",
                ApplicationIdentifier = "MatchFEM",
                ApplicationVersion = "1.0",
                EditorsGivenName = editorParts[0].Trim(),
                EditorsFamilyName = editorParts[1].Trim(),
                EditorsOrganisationName = editorParts[2].Trim()
            };

            // The output name gets an IFC extension and is placed in the folder of the simulation
            // file.
            fileName = IfcOwnershipUtils.WithIfcExtension(fileName);
            var fullFilePath = Path.Combine(Path.GetDirectoryName(simulationFilePath), fileName);

            // mesh, sets and sections of the simulation
            var nodes = sim.objects.SelectMany(o => o.mesh?.nodes ?? new List<Node>()).ToList();
            var elements = sim.objects.SelectMany(o => o.mesh?.elements ?? new List<Element>()).ToList();
            var instances = sim.assembly?.instances ?? new List<Instance>();
            // A set lookup gathers the sets with the given name from every instance and removes
            // duplicate ids; an unknown name gives an empty list.
            Func<string, List<int>> nodeSet = name => instances.SelectMany(i => i.nsets ?? new List<Nsets>()).Where(s => s.name == name).SelectMany(s => s.nodeIDs).Distinct().ToList();
            Func<string, List<int>> elementSet = name => instances.SelectMany(i => i.elsets ?? new List<Elsets>()).Where(s => s.name == name).SelectMany(s => s.elementIDs).Distinct().ToList();
            var sections = sim.sections ?? new List<Section>();

            // shells are named by their id minus the highest beam id
            int maxBeamId = elements.Where(e => e.type == "BEAM").Select(e => e.id).DefaultIfEmpty(0).Max();

            // The model uses the IFC4x1 schema in an Esent database store, which is disposed when
            // this block ends.
            using (var model = IfcStore.Create(credentials, Xbim.Common.Step21.XbimSchemaVersion.Ifc4x1, XbimStoreType.EsentDatabase))
            {
                using (var txn = model.BeginTransaction("Converting O-SAM to IFC-SA"))
                {
                    //ANALYSIS MODEL

                    var project = Structure.StructuralAnalysis.InitializeProject(model, sim.name);

                    // The analysis model gets a local placement at the origin and is declared in
                    // the project through IfcRelDeclares.
                    var analysisModel = model.Instances.New<IfcStructuralAnalysisModel>();
                    analysisModel.Name = sim.name;

                    var placement = model.Instances.New<IfcAxis2Placement3D>();
                    placement.Location = model.Instances.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                    analysisModel.SharedPlacement = model.Instances.New<IfcLocalPlacement>(l => l.RelativePlacement = placement);
                    analysisModel.PredefinedType = IfcAnalysisModelTypeEnum.LOADING_3D;

                    model.Instances.New<IfcRelDeclares>(r =>
                    {
                        r.Name = sim.name;
                        r.RelatingContext = project;
                        r.RelatedDefinitions.Add(analysisModel);
                    });

                    // This group relation points at the analysis model and is passed to the node,
                    // beam and shell helpers.
                    var group = model.Instances.New<IfcRelAssignsToGroup>();
                    group.RelatingGroup = analysisModel;

                    //MATERIALS

                    foreach (var material in sim.materials ?? new List<Material>())
                    {
                        // Each material gets mass density, Young's modulus and Poisson ratio
                        // values; a missing elastic block yields 0 for both elastic values.
                        CreateMaterial(model, material.name, null, material.category, new List<string> { "MassDensity", "YoungModulus", "PoissonRatio" },
                            new List<double> { material.density, material.elastic?.parameters?.youngModulus ?? 0, material.elastic?.parameters?.poissonRatio ?? 0 });
                    }

                    //SECTIONS (shell sections are the thickness of their shells)

                    foreach (var section in sections)
                    {
                        // Only beam sections carry a cross section. A shell section gives null
                        // here and matches no case, because its thickness is applied to each shell
                        // further down.
                        switch ((section.section as BeamSectionBody)?.crossSection)
                        {
                            case RectSection r: CreateParametricSection(model, section.name, "RECT", new List<double> { r.xDim, r.yDim }); break;
                            case ISection i: CreateParametricSection(model, section.name, "I", new List<double> { i.depth, i.bottomFlangeWidth, i.topFlangeWidth, i.bottomFlangeThickness, i.topFlangeThickness, i.webThickness }); break;
                            case CircSection c: CreateParametricSection(model, section.name, "CIRC", new List<double> { c.radius }); break;
                            case LSection l: CreateParametricSection(model, section.name, "L", new List<double> { l.width, l.depth, l.t1 }); break;
                            case BoxSection b: CreateParametricSection(model, section.name, "BOX", new List<double> { b.xDim, b.yDim, b.t1 }); break;
                            case PipeSection p: CreateParametricSection(model, section.name, "PIPE", new List<double> { p.radius, p.wallThickness }); break;
                            case ArbitrarySection a: CreateArbitraryCrossSection(model, section.name, a.outerBoundary, a.innerBoundaries ?? new List<List<List<double>>>()); break;
                        }
                    }

                    //NODES

                    var ifcNodes = new Dictionary<int, IfcStructuralPointConnection>();
                    // A repeated node id overwrites the earlier entry in the map.
                    foreach (var node in nodes)
                    {
                        ifcNodes[node.id] = CreateNode(model, group, node.id.ToString(), node.X, node.Y, node.Z);
                    }

                    //ELEMENTS

                    foreach (var element in elements.Where(e => e.type == "BEAM"))
                    {
                        // The section is looked up by id. When no section is found, the section
                        // name and orientation passed on are null. The first two element nodes are
                        // the beam ends, and a node id missing from the map throws
                        // KeyNotFoundException.
                        var section = sections.FirstOrDefault(s => s.id == element.section);
                        CreateBeam(model, group, element.id.ToString(), ifcNodes[element.nodes[0]], ifcNodes[element.nodes[1]], element.material, section?.name,
                            "RIGID_JOINED_MEMBER", (section?.section as BeamSectionBody)?.orientation);
                    }

                    foreach (var element in elements.Where(e => e.type == "SHELL"))
                    {
                        // The corner coordinates, in element node order, feed the normal, local
                        // x-axis and centroid helpers.
                        var points = element.nodes.Select(id => nodes.First(n => n.id == id)).Select(n => new List<double> { n.X, n.Y, n.Z }).ToList();
                        // The thickness comes from the shell section with the element's section
                        // id. It is 0 when no section is found or the section is not a shell
                        // section.
                        double thickness = (sections.FirstOrDefault(s => s.id == element.section)?.section as ShellSectionBody)?.thickness ?? 0;
                        // The material is found by name among the IfcMaterial instances created
                        // above, and is null when no name matches.
                        var material = model.Instances.FirstOrDefault<IfcMaterial>(m => m.Name == element.material);
                        CreateShell(model, group, (element.id - maxBeamId).ToString(), CalculateNormalVector(points), CalculateXAxis(points), CalculateCentroid(points),
                            element.nodes.Select(id => ifcNodes[id]).ToList(), material, thickness, element.type);
                    }

                    //BOUNDARY CONDITIONS: [true, 0] fixed, [true, k] a spring, [false, _] free

                    foreach (var bc in sim.bc ?? new List<BoundaryCondition>())
                    {
                        // Each dof becomes "FREE", "RIGID" or its stiffness as text, e.g. [true,
                        // 0] gives RIGID, [true, 2500] gives "2500", and [false, 0] or a null or
                        // empty list gives FREE.
                        var dofs = new[] { bc.x, bc.y, bc.z, bc.rx, bc.ry, bc.rz }.Select(d =>
                            d == null || d.Count == 0 || !Convert.ToBoolean(d[0]) ? "FREE" : d.Count < 2 || Convert.ToDouble(d[1]) == 0 ? "RIGID" : Convert.ToDouble(d[1]).ToString()).ToList();

                        // One support is created for every distinct node of the named set,
                        // gathered across all instances.
                        foreach (int nodeId in nodeSet(bc.nset))
                        {
                            CreateBC(model, nodeId.ToString(), dofs[0], dofs[1], dofs[2], dofs[3], dofs[4], dofs[5]);
                        }
                    }

                    //LOAD CASES (a dead load case with self weight is "DEAD+SW")

                    var loadGroups = new Dictionary<string, IfcRelAssignsToGroup>();
                    foreach (var loadCase in sim.loadCases ?? new List<LoadCase>())
                    {
                        // A null or all-zero self weight keeps the plain type, e.g. DEAD with
                        // [0,0,-1] becomes DEAD+SW while DEAD with [0,0,0] stays DEAD.
                        string type = loadCase.type == "DEAD" && loadCase.selfWeight != null && loadCase.selfWeight.Any(k => k != 0) ? "DEAD+SW" : loadCase.type;
                        // A repeated case name replaces the map entry, so loads attach to the last
                        // group created for that name.
                        loadGroups[loadCase.name] = CreateLoadCaseGroup(model, loadCase.name, type);
                    }

                    //LOADS

                    foreach (var load in sim.loads ?? new List<Load>())
                    {
                        // Loads without a case name go to DefaultLoadCase. A case not declared in
                        // loadCases is created the first time a load uses it, with type
                        // NOTDEFINED.
                        string caseName = string.IsNullOrEmpty(load.caseName) ? "DefaultLoadCase" : load.caseName;
                        if (!loadGroups.ContainsKey(caseName))
                        {
                            loadGroups[caseName] = CreateLoadCaseGroup(model, caseName, "NOTDEFINED");
                        }
                        var loadGroup = loadGroups[caseName];

                        if (load.body is NodalLoadBody nodal)
                        {
                            // Only the nodal load's own dof is non-zero, and dof is 1-based, so
                            // dof 3 with value -10 gives [0,0,-10,0,0,0]. A dof outside 1–6 throws
                            // IndexOutOfRangeException.
                            var values = new double[6];
                            values[nodal.dof - 1] = nodal.value;
                            foreach (int nodeId in nodeSet(nodal.nset))
                            {
                                CreateNodalLoad(model, nodeId.ToString(), loadGroup, values[0], values[1], values[2], values[3], values[4], values[5]);
                            }
                        }
                        else if (load.body is DistributedLoadBody distributed)
                        {
                            // start and end are fractions of the member length
                            foreach (int frameId in elementSet(distributed.elset))
                            {
                                // The member length comes from the first two nodes of the element,
                                // and the start and end fractions are turned into distances, e.g.
                                // 0.25 and 0.75 on a 4 m member give 1 and 3.
                                var ends = elements.First(e => e.id == frameId).nodes.Select(id => nodes.First(n => n.id == id)).ToList();
                                double length = Math.Sqrt(Math.Pow(ends[1].X - ends[0].X, 2) + Math.Pow(ends[1].Y - ends[0].Y, 2) + Math.Pow(ends[1].Z - ends[0].Z, 2));
                                CreateFrameLoad(model, frameId, loadGroup, distributed.direction, distributed.start * length, distributed.end * length, distributed.startValue, distributed.endValue, length);
                            }
                        }
                        else if (load.body is SurfaceLoadBody surface)
                        {
                            // Only one axis is kept: a non-zero x wins over y, otherwise PZ is
                            // used, e.g. [0,0.5,0.5] gives PY, and an all-zero vector also gives
                            // PZ.
                            string direction = surface.x != 0 ? "PX" : surface.y != 0 ? "PY" : "PZ";
                            foreach (int shellId in elementSet(surface.elset))
                            {
                                // Shell ids are shifted by maxBeamId to match the names the shells
                                // were given above.
                                CreateShellLoad(model, shellId - maxBeamId, loadGroup, direction, surface.value);
                            }
                        }
                    }

                    // Application ownership is applied inside the transaction before the commit,
                    // while the header is set after the commit, just before saving.
                    IfcOwnershipUtils.ApplyMatchFemApplication(model);
                    txn.Commit();
                }
                IfcOwnershipUtils.ApplyHeaderStructural(model, fullFilePath);
                // The model is written as an IFC text file at the path built from the simulation
                // folder and the output name.
                model.SaveAs(fullFilePath, StorageType.Ifc);

                // The counts are read back from the store, so they cover every instance of each
                // type in the model, including any created inside the helpers.
                var summary = $"IFC Structural Analysis Model Data:\r\n" +

                    $"\r\nModel Name: {sim.name}" +
                    $"\r\nFile Name: {fileName}" +
                    $"\r\nNumber of Nodes: {model.Instances.OfType<IfcStructuralPointConnection>().Count()}" +
                    $"\r\nNumber of Frames: {model.Instances.OfType<IfcStructuralCurveMember>().Count()}" +
                    $"\r\nNumber of Shells: {model.Instances.OfType<IfcStructuralSurfaceMember>().Count()}" +
                    $"\r\nNumber of Sections: {model.Instances.OfType<IfcProfileProperties>().Count()}" +
                    $"\r\nNumber of Materials: {model.Instances.OfType<IfcMaterial>().Count()}" +
                    $"\r\nNumber of Boundary Conditions: {model.Instances.OfType<IfcBoundaryNodeCondition>().Count()}" +
                    $"\r\nNumber of Load Cases: {model.Instances.OfType<IfcStructuralLoadCase>().Count()}" +
                    $"\r\nNumber of Nodal Loads: {model.Instances.OfType<IfcStructuralPointAction>().Count()}" +
                    $"\r\nNumber of Frame Loads: {model.Instances.OfType<IfcStructuralCurveAction>().Count()}" +
                    $"\r\nNumber of Shell Loads: {model.Instances.OfType<IfcStructuralPlanarAction>().Count()}";

                // Output 0 gets the saved file path together with the editor credentials; output 1
                // gets the summary text.
                DA.SetData(0, new IfcSA(fullFilePath, credentials));
                DA.SetData(1, summary);
            }
        }
    }
}
