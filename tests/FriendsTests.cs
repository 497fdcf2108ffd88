using System;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using IfcBIMmodel;
using IfcBIMmodel.o_sam;
using MatchFEM.Example;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;
using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.StructuralAnalysisDomain;
using Xbim.Ifc4.StructuralLoadResource;
using Xbim.Ifc4.TopologyResource;
using Xbim.Ifc4x3.ExternalReferenceResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.IO;
using Xunit;
using static MatchFEM.Tests.Plugin;

namespace MatchFEM.Tests
{
    /// <summary>The Friends converters on a structural-analysis model made with the Structure components, in a temp folder.</summary>
    public class FriendsTests : TempFolder
    {
        private static object Add(object sa, string component, params (string, object)[] inputs) =>
            Host.Value(Run(component, inputs.Prepend(("IfcSA", sa)).ToArray()), "IfcSA");

        /// <summary>A steel portal frame (nodes 1 (0,0,0), 2 (0,0,3), 3 (5,0,0), 4 (5,0,3)) with a concrete deck (shell 1) on 2, 4, 5, 6,
        /// five sections, supports at 1 (fixed) and 3 (pinned, spring about Y), nodal loads at 2 and 4 and a deck load, case "Live".</summary>
        private object Structure()
        {
            var sa = Host.Value(Run("StructuralAnalysis", ("ProjectName", "Footbridge"), ("FileName", "bridge"), ("FilePath", dir), ("Editor", "Ana,Silva,MatchFEM")), "IfcSA");
            sa = Add(sa, "Structure.Material", ("Name", "S355"), ("Description", "steel"), ("Category", "steel"),
                ("Properties Names", L("YoungModulus", "PoissonRatio", "MassDensity")), ("Properties Values", L(210000.0, 0.3, 7850)));
            sa = Add(sa, "Structure.Material", ("Name", "C30/37"), ("Description", "concrete"), ("Category", "concrete"),
                ("Properties Names", L("CompressiveStrength", "YoungModulus", "PoissonRatio", "MassDensity")), ("Properties Values", L(30.0, 33000, 0.2, 2500)));
            sa = Add(sa, "RectSection", ("Name", L("R300x500")), ("Widths", L(0.3)), ("Depths", L(0.5)));
            sa = Add(sa, "ISection", ("Name", L("IPE300")), ("OverallWidth", L(0.15)), ("OverallDepth", L(0.3)), ("WebThickness", L(0.0071)), ("FlangeThickness", L(0.0107)));
            sa = Add(sa, "LShapeSection", ("Name", L("L100x80")), ("Depths", L(0.1)), ("Widths", L(0.08)), ("Thicknesses", L(0.01)));
            sa = Add(sa, "CircleSection", ("Name", L("D200")), ("Radius", L(0.1)));
            sa = Add(sa, "RectHollowSection", ("Name", L("RHS200x100x8")), ("Widths", L(0.1)), ("Depths", L(0.2)), ("Wall Thicknesses", L(0.008)));
            sa = Add(sa, "Frames", ("Lines", L(new Line(new Point3d(0, 0, 0), new Point3d(0, 0, 3)), new Line(new Point3d(5, 0, 0), new Point3d(5, 0, 3)),
                new Line(new Point3d(0, 0, 3), new Point3d(5, 0, 3)))), ("Material", "S355"), ("CrossSection", "IPE300"), ("Type", "RIGID_JOINED_MEMBER"));
            sa = Add(sa, "Shells", ("Surfaces", L(Brep.CreateFromCornerPoints(new Point3d(0, 0, 3), new Point3d(5, 0, 3), new Point3d(5, 4, 3), new Point3d(0, 4, 3), 0.001))),
                ("Thickness", 0.2), ("Material", "C30/37"), ("Type", "SHELL"));
            sa = Add(sa, "BoundaryConditions", ("NodesIDs", L(1, 3)), ("TranslationX", L("RIGID", "RIGID")), ("TranslationY", L("RIGID", "RIGID")),
                ("TranslationZ", L("RIGID", "RIGID")), ("RotationX", L("RIGID", "FREE")), ("RotationY", L("RIGID", "5000")), ("RotationZ", L("RIGID", "FREE")), ("Display Scale", 0.5));
            sa = Add(sa, "NodalLoads", ("Load Case", "Live"), ("Load Type", "LIVE"), ("NodesIDs", L(2, 4)), ("ForceX", L(10.0, 0)), ("ForceY", L(0.0, 0)),
                ("ForceZ", L(-20.0, -20)), ("MomentX", L(0.0, 0)), ("MomentY", L(0.0, 5)), ("MomentZ", L(0.0, 0)), ("Display Scale", 0.5));
            return Add(sa, "ShellLoads", ("Load Case", "Live"), ("Load Type", "LIVE"), ("Load Direction", "PZ"), ("ShellsIDs", L(1)), ("Load Value", L(-5.0)), ("Display Scale", 0.5));
        }

        private static GH_Component ToOsam(object sa, object folder) => Run("IFC_SAtoOSAM", ("IfcSA", sa), ("FilePath", folder));
        private string Osam() => Text(ToOsam(Structure(), dir), "O-SAMFilePath");
        private static O_SAM Read(string path) => JsonConvert.DeserializeObject<O_SAM>(File.ReadAllText(path), INP.CreateSerializerSettings());
        private static GH_Component ToIfc(object file, object editor = null) =>
            Run("OSAMtoIFC_SA", ("O-SAMFilePath", file), ("FileName", "imported"), ("Editor", editor ?? "Ana,Silva,MatchFEM"));

        /// <summary>The simulation without its generated ids (GUIDs of the model, objects, instances, sections, conditions, cases and loads),
        /// elements naming their section by name.</summary>
        private static JObject Content(string path)
        {
            var o = JObject.Parse(File.ReadAllText(path));
            var names = o["sections"].ToDictionary(s => (string)s["id"], s => (string)s["name"]);
            foreach (var e in o.SelectTokens("objects[*].mesh.elements[*]")) e["section"] = names[(string)e["section"]];
            o.Descendants().OfType<JProperty>().Where(p => p.Name == "id" && p.Value.Type == JTokenType.String || p.Name == "object"
                || p.Name == "instances" && p.Value.All(t => t.Type == JTokenType.String)).ToList().ForEach(p => p.Remove());
            return o;
        }

        [Fact]
        public void IfcSAtoOsamWritesTheSimulation()
        {
            var c = ToOsam(Structure(), dir);
            Assert.Empty(Messages(c));
            Assert.Equal(Path.Combine(dir, "Footbridge_SA.osam"), Text(c, "O-SAMFilePath"));
            Assert.Contains("File Name: Footbridge_SA.osam\r\nNumber of Nodes: 6\r\nNumber of Elements: 4\r\nNumber of Sections: 6", Text(c, "Conversion Results"));
            var o = Read(Text(c, "O-SAMFilePath"));
            Assert.Equal(("Footbridge_SA", "KILONEWTON"), (o.name, o.units.force));
            var mesh = o.objects.Single().mesh;
            Assert.Equal(new[] { "1: 0 0 0", "2: 0 0 3", "3: 5 0 0", "4: 5 0 3", "5: 5 4 3", "6: 0 4 3" }, mesh.nodes.Select(n => $"{n.id}: {n.X} {n.Y} {n.Z}"));
            Assert.Equal(new[] { "1 BEAM 1,2 IPE300 S355", "2 BEAM 3,4 IPE300 S355", "3 BEAM 2,4 IPE300 S355", "4 SHELL 4,5,6,2 Shell_0.2 C30/37" },
                mesh.elements.Select(e => $"{e.id} {e.type} {string.Join(",", e.nodes)} {o.sections.Single(s => s.id == e.section).name} {e.material}"));
            Assert.Equal(new[] { "R300x500 RECT", "IPE300 I", "L100x80 L", "D200 CIRC", "RHS200x100x8 BOX", "Shell_0.2 SHELL SECTION" },
                o.sections.Select(s => s.name + " " + ((s.section as BeamSectionBody)?.sectionType ?? s.type)));
            var angle = (LSection)((BeamSectionBody)o.sections[2].section).crossSection;
            Assert.Equal(new[] { 0.08, 0.1, 0.01, 0.01 }, new[] { angle.width, angle.depth, angle.t1, angle.t2 });
            Assert.Equal(0.2, ((ShellSectionBody)o.sections[5].section).thickness);
            Assert.Equal(new[] { "S355 steel ISOTROPIC 7850 210000 0.3", "C30/37 concrete ISOTROPIC 2500 33000 0.2" },
                o.materials.Select(m => $"{m.name} {m.category} {m.type} {m.density} {m.elastic.parameters.youngModulus} {m.elastic.parameters.poissonRatio}"));
            var instance = o.assembly.instances.Single();
            Assert.Equal(new[] { "BCnode-1 1", "BCnode-3 3", "LoadNode-2 2", "LoadNode-4 4" }, instance.nsets.Select(s => s.name + " " + string.Join(",", s.nodeIDs)));
            Assert.Equal(new[] { "BCnode-1 True,0 True,0 True,0 True,0 True,0 True,0", "BCnode-3 True,0 True,0 True,0 False,0 True,5000 False,0" },
                o.bc.Select(b => b.nset + " " + string.Join(" ", new[] { b.x, b.y, b.z, b.rx, b.ry, b.rz }.Select(d => string.Join(",", d)))));
            Assert.All(o.bc, b => Assert.Equal(instance.id, b.instances.Single()));
            Assert.Equal("Live LIVE 0,0,0", string.Join(" | ", o.loadCases.Select(lc => $"{lc.name} {lc.type} {string.Join(",", lc.selfWeight)}")));
            Assert.Equal(new[] { "LoadNode-2 1 10", "LoadNode-2 3 -20", "LoadNode-4 3 -20", "LoadNode-4 5 5" },
                o.loads.Where(l => l.type == "POINT_LOAD").Select(l => (NodalLoadBody)l.body).Select(b => $"{b.nset} {b.dof} {b.value}"));
            var deck = (SurfaceLoadBody)o.loads.Single(l => l.type == "SURFACE_LOAD").body;
            Assert.Equal(("LoadShell-4", -5, 0, 0, 1), (deck.elset, deck.value, deck.x, deck.y, deck.z));
            Assert.Equal(new[] { 4 }, instance.elsets.Single(s => s.name == deck.elset).elementIDs);
            Assert.All(o.loads, l => Assert.Equal("Live", l.caseName));
        }

        [Fact]
        public void OsamToAbaqusWritesTheInputFile()
        {
            var c = Run("OSAMtoAbaqus", ("O-SAMFilePath", Osam()), ("FileName", "bridge"));
            Assert.Empty(Messages(c));
            Assert.Equal(Path.Combine(dir, "bridge.inp"), Text(c, "AbaqusFilePath"));
            Assert.EndsWith("Number of Nodes: 6\r\nNumber of Elements: 4\r\nNumber of Materials: 2\r\nNumber of Boundary Conditions: 2\r\nNumber of Load Steps: 1", Text(c, "Conversion Results"));
            var inp = File.ReadAllLines(Text(c, "AbaqusFilePath")).ToList();
            var expected = new[] { "*Node", "5, 5., 4., 3.", "*Element, type=B31", "3, 2, 4", "*Element, type=S4R", "4, 4, 5, 6, 2", "*Nset, nset=BCnode-3",
                "*Beam Section, elset=Section-1, material=S355, temperature=GRADIENTS, section=I", "0.15, 0.3, 0.15, 0.15, 0.0107, 0.0107, 0.0071",
                "*Shell Section, elset=Section-3, material=C30_37", "*Material, name=S355", "7.85,", "210000000., 0.3", "*Spring, elset=Spring-BCnode-3-5",
                "Footbridge_SA_Instance.BCnode-1, 1, 6", "Footbridge_SA_Instance.BCnode-3, 1, 3", "*Step, name=Live, nlgeom=NO",
                "Footbridge_SA_Instance.LoadNode-4, 5, 5.", "Footbridge_SA_Instance.LoadShell-4-Surf, TRVEC, 5., 0., 0., -1." };
            Assert.All(expected, line => Assert.Contains(line, inp));
            Assert.Single(inp, l => l.StartsWith("*Step"));
        }

        [Fact]
        public void ConvertersCheckTheirFoldersModelsFilesAndEditor()
        {
            var sa = Host.Value(Run("StructuralAnalysis", ("ProjectName", "Empty"), ("FileName", "empty"), ("FilePath", dir), ("Editor", "Ana,Silva,MatchFEM")), "IfcSA");
            Assert.Equal(new[] { "Error: The path does not exist" }, Messages(ToOsam(sa, Path.Combine(dir, "missing"))));
            using (var store = IfcStore.Create(null, XbimSchemaVersion.Ifc4, XbimStoreType.InMemoryModel)) store.SaveAs(Path.Combine(dir, "plain"));
            Assert.Equal(new[] { "Error: There is not an IfcStructuralAnalysisModel entity, please check your file" },
                Messages(ToOsam(new IfcSA(Path.Combine(dir, "plain.ifc"), null), dir)));
            Assert.Equal(new[] { "Error: FilePath must be a single item, check your inputs." }, Messages(ToOsam(sa, L(dir, dir))).Distinct()); // once per solve of the two items

            File.WriteAllText(Path.Combine(dir, "text.osam"), "not json");
            File.WriteAllText(Path.Combine(dir, "nameless.osam"), "{ \"objects\": [] }");
            Func<object, GH_Component> abaqus = file => Run("OSAMtoAbaqus", ("O-SAMFilePath", file), ("FileName", "out"));
            foreach (var read in new[] { abaqus, file => ToIfc(file) })
            {
                Assert.Equal(new[] { "Error: The file does not exist" }, Messages(read(Path.Combine(dir, "missing.osam"))));
                Assert.Equal(new[] { "Error: The specified file is not an .osam file, please check your input" }, Messages(read(((IfcSA)sa).Path)));
                foreach (var file in new[] { "text.osam", "nameless.osam" })
                    Assert.Equal(new[] { "Error: The file is not a valid O-SAM simulation" }, Messages(read(Path.Combine(dir, file))));
            }
            Assert.Equal(new[] { "Error: O-SAMFilePath must be a single item, check your inputs." }, Messages(abaqus(L("a.osam", "b.osam"))).Distinct());
            File.WriteAllText(Path.Combine(dir, "empty.osam"), "{ \"name\": \"Empty\", \"objects\": [] }");
            Assert.Equal(new[] { "Error: Editor info must be in format: name,last name,organization" }, Messages(ToIfc(Path.Combine(dir, "empty.osam"), "Ana Silva")));
            Assert.Equal(new[] { "Error: Editor must be a single item, check your inputs." }, Messages(ToIfc(Path.Combine(dir, "empty.osam"), L("Ana,Silva,A", "Rui,Costa,B"))).Distinct());
            Assert.Empty(Directory.GetFiles(dir, "*.inp"));
            Assert.False(File.Exists(Path.Combine(dir, "imported.ifc")));
        }

        [Fact]
        public void OsamToIfcSAWritesTheModelThatConvertsBackToTheSameSimulation()
        {
            // the Structure model's simulation with a uniform and a varying load on the top beam (element 3, 5 m long)
            var o = JObject.Parse(File.ReadAllText(Osam()));
            ((JArray)o["assembly"]["instances"][0]["elsets"]).AddFirst(JObject.FromObject(new { name = "LoadFrame-3", elementIDs = new[] { 3 } }));
            var loads = (JArray)o["loads"];
            Func<string, double, double, double, double, JObject> frameLoad = (direction, w1, w2, x1, x2) => JObject.FromObject(new { id = Guid.NewGuid().ToString(),
                type = "DISTRIBUTED_LOAD", caseName = "Live", instances = loads[0]["instances"], body = new { elset = "LoadFrame-3", direction, startValue = w1, endValue = w2, start = x1, end = x2 } });
            loads[3].AddAfterSelf(frameLoad("FZ", -8.0, -8.0, 0.0, 1.0));
            loads[4].AddAfterSelf(frameLoad("FX", 2.0, 6.0, 0.25, 0.75));
            loads[5].AddAfterSelf(frameLoad("FY", 3.0, 3.0, 0.2, 0.6));
            var input = Path.Combine(dir, "input.osam");
            File.WriteAllText(input, o.ToString());

            var c = ToIfc(input);
            Assert.Empty(Messages(c));
            var sa = (IfcSA)Host.Value(c, "IfcSA");
            Assert.Equal(Path.Combine(dir, "imported.ifc"), sa.Path);
            Assert.EndsWith("Number of Load Cases: 1\r\nNumber of Nodal Loads: 4\r\nNumber of Frame Loads: 3\r\nNumber of Shell Loads: 1", Text(c, "Conversion Results"));
            var m = IfcStore.Open(sa.Path);
            Assert.Equal("Footbridge_SA", (string)m.Instances.OfType<IfcStructuralAnalysisModel>().Single().Name);
            Assert.Equal(new[] { "1", "2", "3" }, m.Instances.OfType<IfcStructuralCurveMember>().Select(b => (string)b.Name));
            var shell = m.Instances.OfType<IfcStructuralSurfaceMember>().Single();
            Assert.Equal("1", (string)shell.Name);
            var deck = ((IfcPlane)((IfcFaceSurface)shell.Representation.Representations[0].Items[0]).FaceSurface).Position;
            Assert.Equal(new[] { 2.5, 2, 3, 0, 0, 1 }, new[] { deck.Location.X, deck.Location.Y, deck.Location.Z, deck.Axis.X, deck.Axis.Y, Math.Abs(deck.Axis.Z) });
            Assert.Equal(L(2.5, 0, 1.5), Friends.OSAMtoIFC_SA.CalculateCentroid(L(L(0.0, 0, 0), L(5.0, 0, 0), L(5.0, 0, 3), L(0.0, 0, 3))));   // a wall
            var actions = m.Instances.OfType<IfcStructuralCurveAction>().ToList();
            Assert.Equal((IfcStructuralCurveActivityTypeEnum.CONST, -8.0), (actions[0].PredefinedType, ((IfcStructuralLoadLinearForce)actions[0].AppliedLoad).LinearForceZ.Value.Value));
            Assert.IsType<IfcStructuralLinearAction>(actions[0]);
            var varying = (IfcStructuralLoadConfiguration)actions[1].AppliedLoad;
            Assert.Equal(new[] { 1.25, 3.75 }, varying.Locations.Select(l => (double)l[0]));
            Assert.Equal(new[] { 2.0, 6.0 }, varying.Values.Cast<IfcStructuralLoadLinearForce>().Select(f => f.LinearForceX.Value.Value));
            // a uniform load on a part of the member keeps its locations
            Assert.Equal(new[] { 1.0, 3.0 }, ((IfcStructuralLoadConfiguration)actions[2].AppliedLoad).Locations.Select(l => (double)l[0]));

            var back = ToOsam(sa, Directory.CreateDirectory(Path.Combine(dir, "back")).FullName);
            Assert.Empty(Messages(back));
            Assert.Contains("Number of Frame Loads: 3", Text(back, "Conversion Results"));
            Assert.Equal(Content(input).ToString(), Content(Text(back, "O-SAMFilePath")).ToString());
        }

        [Fact]
        public void ConvertersTakeWhatOtherToolsLeaveOut()
        {
            // a beam whose section is not in the simulation comes in without a profile
            var json = JObject.Parse(File.ReadAllText(Osam()));
            json.SelectToken("objects[0].mesh.elements[2]")["section"] = "none";
            File.WriteAllText(Path.Combine(dir, "partial.osam"), json.ToString());
            var imported = ToIfc(Path.Combine(dir, "partial.osam"));
            Assert.Empty(Messages(imported));
            Assert.Empty(Messages(ToOsam(Host.Value(imported, "IfcSA"), Directory.CreateDirectory(Path.Combine(dir, "back")).FullName)));

            // a model from another tool: a material without properties, an angle without its width and name, an I without its top flange
            // thickness, a load case without self weight, and a load on beam 3 with all six components, zeros for the unused ones
            var sa = (IfcSA)Structure();
            using (var m = IfcStore.Open(sa.Path))
            {
                using (var txn = m.BeginTransaction("Other tool"))
                {
                    m.Instances.New<Xbim.Ifc4.MaterialResource.IfcMaterial>(x => x.Name = "Timber");
                    m.Instances.New<Xbim.Ifc4.ProfileResource.IfcLShapeProfileDef>(p => { p.Depth = 0.1; p.Thickness = 0.01; });
                    m.Instances.New<Xbim.Ifc4.ProfileResource.IfcAsymmetricIShapeProfileDef>(p => { p.ProfileName = "Girder"; p.OverallDepth = 0.5;
                        p.BottomFlangeWidth = 0.3; p.TopFlangeWidth = 0.2; p.BottomFlangeThickness = 0.02; p.WebThickness = 0.01; });
                    m.Instances.New<IfcStructuralLoadCase>(l => { l.Name = "Wind"; l.PredefinedType = IfcLoadGroupTypeEnum.LOAD_CASE; l.ActionSource = IfcActionSourceTypeEnum.WIND_W; });
                    var action = m.Instances.New<IfcStructuralLinearAction>(a => a.AppliedLoad = m.Instances.New<IfcStructuralLoadLinearForce>(f =>
                        { f.LinearForceX = 0; f.LinearForceY = 0; f.LinearForceZ = -8; f.LinearMomentX = 0; f.LinearMomentY = 0; f.LinearMomentZ = 0; }));
                    m.Instances.New<IfcRelConnectsStructuralActivity>(r => { r.RelatedStructuralActivity = action; r.RelatingElement = m.Instances.FirstOrDefault<IfcStructuralCurveMember>(b => b.Name == "3"); });
                    m.Instances.OfType<Xbim.Ifc4.Kernel.IfcRelAssignsToGroup>().First(r => r.RelatedObjects.OfType<IfcStructuralPointAction>().Any()).RelatedObjects.Add(action);
                    txn.Commit();
                }
                m.SaveAs(sa.Path);
            }
            var c = ToOsam(sa, dir);
            Assert.Empty(Messages(c));
            var o = Read(Text(c, "O-SAMFilePath"));
            Assert.Equal((0.0, 0.0), o.materials.Where(x => x.name == "Timber").Select(x => (x.density, x.elastic.parameters.youngModulus)).Single());
            var crossSections = o.sections.Select(s => (s.section as BeamSectionBody)?.crossSection).ToList();
            Assert.Equal(new[] { 0.08, 0.1 }, crossSections.OfType<LSection>().Select(l => l.width));
            Assert.Equal(0.02, crossSections.OfType<ISection>().Single(i => i.depth == 0.5).topFlangeThickness);
            Assert.Equal(new[] { 0.0, 0, 0 }, o.loadCases.Single(l => l.name == "Wind").selfWeight);
            var frame = (DistributedLoadBody)o.loads.Single(l => l.type == "DISTRIBUTED_LOAD").body;
            Assert.Equal(("FZ", -8.0, -8.0), (frame.direction, frame.startValue, frame.endValue));
        }

        [Fact]
        public void IfcToUniclassAddsAReferencePerElementGroup()
        {
            var bim = House(dir, "C30/37", "S355");
            foreach (var (component, name, material, type) in new[] { ("Footings", "Pad", "C30/37", "PAD_FOOTING"), ("Columns", "C1", "C30/37", "COLUMN"),
                ("Columns", "C2", "S355", "COLUMN"), ("Beams", "B1", "C30/37", "BEAM"), ("Beams", "B2", "S355", "BEAM"), ("Walls", "W1", "C30/37", "STANDARD"),
                ("Slabs", "S1", "C30/37", "FLOOR"), ("Slabs", "S2", "C30/37", "BASESLAB") })
                bim = AddElements(component, bim, "Ground", type, material, (name, "{ box: [[0,0,0],[1,1,1]] }"));

            var c = Run("IFCtoUniclass", ("IfcBIM", bim));
            Assert.Empty(Messages(c));
            Assert.Equal(bim.Path, Model(c).Path);
            Assert.StartsWith("Uniclass classification data reults:\r\n\r\nNumber of classifications: 8\r\nName of classifications: \r\nPr_20_85_13_32 Concrete foundation pads", Text(c, "Uniclass Data"));
            using (var m = IfcStore.Open(bim.Path))
            {
                var uniclass = m.Instances.OfType<IfcClassification>().Single();
                Assert.Equal(("Uniclass", "https://uniclass.thenbs.com/", "01 April 2024"), ((string)uniclass.Name, (string)uniclass.Source, (string)uniclass.Edition));
                Assert.All(m.Instances.OfType<IfcClassificationReference>(), r => Assert.Same(uniclass, r.ReferencedSource));
                Assert.Equal(new[] { "Pr_20_85_13_32 Concrete foundation pads: Pad", "Pr_20_85_08_15 Concrete beams: B1", "Pr_20_85_08_11 Carbon steel beams: B2",
                    "Pr_20_85_16_15 Concrete columns: C1", "Pr_20_85_16_11 Carbon steel columns: C2", "Pr_20_93_85_14 Concrete solid wall and composite wall units: W1",
                    "Pr_20_85_14_16 Concrete solid slabs: S1", "Pr_20_85_13_30 Concrete floating slab foundations: S2" },
                    m.Instances.OfType<IfcRelAssociatesClassification>().Select(r => (IfcClassificationReference)r.RelatingClassification)
                        .Select(r => $"{(string)r.Identification} {(string)r.Name}: " + string.Join(",", m.Instances.OfType<IfcRelAssociatesClassification>()
                            .Where(a => a.RelatingClassification == r).SelectMany(a => a.RelatedObjects).Select(e => (string)((IfcRoot)e).Name))));
            }
        }
    }
}
