/*
 * Runs the structural components in chains, the way a user wires them: each step passes the IfcSA
 * handle it outputs to the next step, starting from StructuralAnalysis, which writes a new IFC
 * file in the test's folder. After a run, the tests reopen that file with xBIM and check the
 * entities written there against the component's outputs and runtime messages. Helper methods
 * supply defaults for every input, so each test overrides only the input it is about. Tests that
 * check inputs assert the exact message text, then that the file gained no entities.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using IfcBIMmodel;
using MatchFEM.Example;
using Rhino.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.StructuralAnalysisDomain;
using Xbim.Ifc4.StructuralLoadResource;
using Xbim.Ifc4.TopologyResource;
using Xunit;
using static MatchFEM.Tests.Plugin;

namespace MatchFEM.Tests
{
    /// <summary>The Structure chain, run as a user wires it: each test writes its own IFC4 analysis model in a temp folder.</summary>
    public class StructureTests : TempFolder
    {
        /// <summary>
        /// Reads the IfcSA output; the later helpers take this value as their IfcSA input, so the
        /// chain continues from the file this step updated.
        /// </summary>
        private static object Sa(GH_Component c) => Host.Value(c, "IfcSA");
        /// <summary>
        /// Reopens the file at the path held by the handle, so each check reads what was written
        /// there at that point in the chain.
        /// </summary>
        private static IfcStore Open(object sa) => IfcStore.Open(((IfcSA)sa).Path);
        /// <summary>
        /// Nodes are found by Name, which holds the node ID as a string such as "4"; the result is
        /// null when no node has that ID.
        /// </summary>
        private static IfcStructuralPointConnection Node(IfcStore m, string id) => m.Instances.FirstOrDefault<IfcStructuralPointConnection>(n => n.Name == id);
        /// <summary>
        /// Reads a node's position from the vertex point that is the first item of its first
        /// representation; the casts throw if the node is represented any other way.
        /// </summary>
        private static double[] Xyz(IfcStructuralPointConnection node)
        {
            var p = (IfcCartesianPoint)((IfcVertexPoint)node.Representation.Representations[0].Items[0]).VertexGeometry;
            return new[] { p.X, p.Y, p.Z };
        }

        /// <summary>
        /// Defaults to bridge.ifc in the test folder; the editor default has the three
        /// comma-separated parts that StructuralAnalysisAndMaterialCheckTheirInputs shows the
        /// component requires.
        /// </summary>
        private GH_Component Model(string path = null, string editor = "Ana,Silva,MatchFEM") =>
            Run("StructuralAnalysis", ("ProjectName", "Footbridge"), ("FileName", "bridge"), ("FilePath", path ?? dir), ("Editor", editor));

        /// <summary>
        /// Names and values are parallel lists, paired by index; the description is derived from
        /// the name.
        /// </summary>
        private static GH_Component Material(object sa, string name, string category, List<string> names, List<double> values) =>
            Run("Structure.Material", ("IfcSA", sa), ("Name", name), ("Description", name + " material"), ("Category", category),
                ("Properties Names", names), ("Properties Values", values));

        /// <summary>
        /// Returns the handle from the Material step, not the one passed in, so S355 is present for
        /// every later step.
        /// </summary>
        private static object Steel(object sa) => Sa(Material(sa, "S355", "steel", L("YoungModulus", "PoissonRatio", "MassDensity"), L(210000.0, 0.3, 7850.0)));

        /// <summary>
        /// The widths list can be overridden so that its length differs from the other dimension
        /// lists.
        /// </summary>
        private static GH_Component Ipe(object sa, List<double> widths = null) => Run("ISection", ("IfcSA", sa), ("Name", L("IPE300")),
            ("OverallWidth", widths ?? L(0.15)), ("OverallDepth", L(0.3)), ("WebThickness", L(0.0071)), ("FlangeThickness", L(0.0107)));

        /// <summary>
        /// Two 3 m columns at x = 0 and x = 5 joined by a 5 m beam at z = 3; the tests expect the
        /// four distinct end points to become nodes 1 (0,0,0), 2 (0,0,3), 3 (5,0,0) and 4 (5,0,3),
        /// and the beam to become frame 3.
        /// </summary>
        private static readonly List<Line> Portal = L(new Line(new Point3d(0, 0, 0), new Point3d(0, 0, 3)),
            new Line(new Point3d(5, 0, 0), new Point3d(5, 0, 3)), new Line(new Point3d(0, 0, 3), new Point3d(5, 0, 3)));

        /// <summary>
        /// The default material, section and type are the names Steel and Ipe write and a standard
        /// member type, so a call with defaults only succeeds; changing one argument tests one
        /// lookup.
        /// </summary>
        private static GH_Component Frames(object sa, List<Line> lines = null, string material = "S355", string section = "IPE300", string type = "RIGID_JOINED_MEMBER") =>
            Run("Frames", ("IfcSA", sa), ("Lines", lines ?? Portal), ("Material", material), ("CrossSection", section), ("Type", type));

        /// <summary>A portal frame of IPE300 steel members: nodes 1 (0,0,0), 2 (0,0,3), 3 (5,0,0), 4 (5,0,3).</summary>
        private object Portalframe() => Sa(Frames(Sa(Ipe(Steel(Sa(Model()))))));

        /// <summary>
        /// A flat 5 by 4 rectangle at z = 3 whose corners (0,0,3) and (5,0,3) coincide with portal
        /// nodes 2 and 4, so a shell built from it shares those nodes and adds only two new ones, 5
        /// and 6.
        /// </summary>
        private static readonly Brep Deck = Brep.CreateFromCornerPoints(new Point3d(0, 0, 3), new Point3d(5, 0, 3), new Point3d(5, 4, 3), new Point3d(0, 4, 3), 0.001);

        /// <summary>
        /// The default material C30/37 is the one Concrete writes, so Shells succeeds only after
        /// Concrete has run on the same chain.
        /// </summary>
        private static GH_Component Shells(object sa, Brep surface = null, double thickness = 0.2, string material = "C30/37", string type = "SHELL") =>
            Run("Shells", ("IfcSA", sa), ("Surfaces", L(surface ?? Deck)), ("Thickness", thickness), ("Material", material), ("Type", type));

        private static object Concrete(object sa) => Sa(Material(sa, "C30/37", "concrete", L("CompressiveStrength", "YoungModulus"), L(30.0, 33000.0)));

        /// <summary>
        /// Builds one entry per node ID for each of the six degrees of freedom, varying by
        /// position. For IDs (1, 3), node 1 gets TX and TY RIGID, TZ spring 2000, RX RIGID and RY
        /// FREE, while node 3 gets TX, TY and TZ RIGID, RX FREE and RY spring 5000; both take RZ
        /// from rz. Passing a tx list of another length breaks the equal-length rule.
        /// </summary>
        private static GH_Component Supports(object sa, List<int> ids, string rz = "FREE", double scale = 0.5, List<string> tx = null) =>
            Run("BoundaryConditions", ("IfcSA", sa), ("NodesIDs", ids), ("TranslationX", tx ?? ids.Select(_ => "RIGID").ToList()),
                ("TranslationY", ids.Select(_ => "RIGID").ToList()), ("TranslationZ", ids.Select((_, i) => i == 0 ? "2000" : "RIGID").ToList()),
                ("RotationX", ids.Select((_, i) => i == 0 ? "RIGID" : "FREE").ToList()), ("RotationY", ids.Select((_, i) => i == 0 ? "FREE" : "5000").ToList()),
                ("RotationZ", ids.Select(_ => rz).ToList()), ("Display Scale", scale));

        /// <summary>
        /// Default loads go on the portal's top nodes: node 2 gets FX 10 and FZ -20, node 4 gets FZ
        /// -20 and MY 5. Every force and moment list has two entries, so a one-entry fy makes the
        /// lists unequal.
        /// </summary>
        private static GH_Component NodalLoads(object sa, string type = "DEAD+SW", List<int> ids = null, double scale = 0.5, List<double> fy = null) =>
            Run("NodalLoads", ("IfcSA", sa), ("Load Case", "Live"), ("Load Type", type), ("NodesIDs", ids ?? L(2, 4)),
                ("ForceX", L(10.0, 0)), ("ForceY", fy ?? L(0.0, 0)), ("ForceZ", L(-20.0, -20)),
                ("MomentX", L(0.0, 0)), ("MomentY", L(0.0, 5)), ("MomentZ", L(0.0, 0)), ("Display Scale", scale));

        /// <summary>
        /// By default each listed shell gets -5 in direction PZ, one value per ID.
        /// </summary>
        private static GH_Component ShellLoads(object sa, List<int> ids, string type = "LIVE", string direction = "PZ", double scale = 0.5, List<double> values = null) =>
            Run("ShellLoads", ("IfcSA", sa), ("Load Case", "Live"), ("Load Type", type), ("Load Direction", direction),
                ("ShellsIDs", ids), ("Load Value", values ?? ids.Select(_ => -5.0).ToList()), ("Display Scale", scale));

        /// <summary>The section's mechanical properties in the file are the ones it outputs, in order; returns the profile.</summary>
        private static IfcProfileDef Section(GH_Component c, string name)
        {
            // A section check only makes sense on a run with no messages, so this comes before any
            // file check.
            Assert.Empty(Messages(c));
            Assert.Equal(new object[] { name }, Host.Values(c, "Cross Sections"));
            // Profile properties are looked up by the section name; a missing name gives null and
            // fails at the next line.
            var properties = Open(Sa(c)).Instances.FirstOrDefault<IfcProfileProperties>(p => p.Name == name);
            // Both names and values must match the outputs in the same order, because later tests
            // read values by index.
            Assert.Equal(Host.Values(c, "Mechanical Properties Names"), properties.Properties.Select(p => (object)(string)p.Name));
            Assert.Equal(Numbers(c, "Mechanical Properties Values"), properties.Properties.Cast<IfcPropertySingleValue>().Select(p => (double)p.NominalValue.Value));
            // Every section type is expected to be written as an AREA profile.
            Assert.Equal(IfcProfileTypeEnum.AREA, properties.ProfileDefinition.ProfileType);
            Assert.Equal(name, (string)properties.ProfileDefinition.ProfileName);
            return properties.ProfileDefinition;
        }

        [Fact]
        public void StructuralAnalysisWritesTheProjectUnitsAndAnalysisModel()
        {
            // Uses only the default inputs, so no material, section or member exists yet.
            var c = Model();
            Assert.Empty(Messages(c));
            Assert.Equal(Path.Combine(dir, "bridge.ifc"), ((IfcSA)Sa(c)).Path);
            var m = Open(Sa(c));
            Assert.Equal("ViewDefinition [StructuralAnalysisView]", m.Header.FileDescription.Description.Single());
            var project = m.Instances.OfType<IfcProject>().Single();
            Assert.Equal("Footbridge", (string)project.Name);
            var units = project.UnitsInContext.Units;
            // Pressures are in megapascals and forces in kilonewtons, so material and load values
            // elsewhere are plain numbers in those units.
            Assert.Contains(units.OfType<IfcSIUnit>(), u => u.UnitType == IfcUnitEnum.PRESSUREUNIT && u.Prefix == IfcSIPrefix.MEGA && u.Name == IfcSIUnitName.PASCAL);
            Assert.Contains(units.OfType<IfcSIUnit>(), u => u.UnitType == IfcUnitEnum.FORCEUNIT && u.Prefix == IfcSIPrefix.KILO && u.Name == IfcSIUnitName.NEWTON);
            // The planar force unit is derived with exponents 1 and -2, a force over a squared
            // length.
            var planarForce = units.OfType<IfcDerivedUnit>().Single(u => u.UnitType == IfcDerivedUnitEnum.PLANARFORCEUNIT);
            Assert.Equal(new long[] { 1, -2 }, planarForce.Elements.Select(e => e.Exponent));
            // Pins the full unit count, so adding or dropping any unit fails here.
            Assert.Equal(17, units.Count);
            Assert.Equal(new[] { "Model", "Plan" }, project.RepresentationContexts.Select(x => (string)x.ContextType));
            var analysis = m.Instances.OfType<IfcStructuralAnalysisModel>().Single();
            Assert.Equal("Footbridge_SA", (string)analysis.Name);
            Assert.Equal(IfcAnalysisModelTypeEnum.LOADING_3D, analysis.PredefinedType);
            // The analysis model must be declared in the project through IfcRelDeclares, not only
            // present in the file.
            Assert.Same(project, m.Instances.OfType<IfcRelDeclares>().Single(r => r.RelatedDefinitions.Contains(analysis)).RelatingContext);
            // The model's group exists from the start but is empty;
            // FramesTurnLinesIntoNodesAndCurveMembers shows it filling as members are added.
            Assert.Empty(analysis.IsGroupedBy.Single().RelatedObjects);
        }

        [Fact]
        public void RefreshButtonWritesTheModelAgain()
        {
            // Steel adds one material, then the button click must rewrite the file from scratch,
            // dropping it.
            var model = Model();
            Steel(Sa(model));
            Assert.Single(Open(Sa(model)).Instances.OfType<IfcMaterial>());
            Assert.Equal(GH_ObjectResponse.Handled, Host.ClickButton(model));
            Assert.Empty(Messages(model));
            var m = Open(Sa(model));
            Assert.Empty(m.Instances.OfType<IfcMaterial>());
            // After the rewrite the analysis model is still there, exactly once.
            Assert.Single(m.Instances.OfType<IfcStructuralAnalysisModel>());
        }

        [Fact]
        public void MaterialAddsItsMechanicalPropertiesWithUnits()
        {
            // The four names cover four value kinds, so each property's measure type and unit can
            // be checked below.
            var c = Material(Sa(Model()), "C30/37", "Concrete", L("CompressiveStrength", "MassDensity", "PoissonRatio", "MaxAggregateSize"), L(30.0, 2500, 0.2, 0.02));
            Assert.Empty(Messages(c));
            Assert.Equal("C30/37", Text(c, "Material"));
            var m = Open(Sa(c));
            var material = m.Instances.OfType<IfcMaterial>().Single();
            Assert.Equal("Concrete", (string)material.Category);
            var properties = m.Instances.OfType<IfcMaterialProperties>().Single(p => p.Material == material);
            Assert.Equal("Pset_MaterialMechanical", (string)properties.Name);
            var values = properties.Properties.Cast<IfcPropertySingleValue>().ToList();
            // Each value's measure type follows its property name: strength as pressure, density
            // as mass density, Poisson's ratio as ratio, aggregate size as positive length.
            Assert.Equal(new IfcValue[] { new IfcPressureMeasure(30), new IfcMassDensityMeasure(2500), new IfcRatioMeasure(0.2), new IfcPositiveLengthMeasure(0.02) },
                values.Select(p => p.NominalValue));
            // Only the pressure unit carries the MEGA prefix; the ratio has no unit at all.
            Assert.Equal(IfcSIPrefix.MEGA, ((IfcSIUnit)values[0].Unit).Prefix);
            Assert.Equal(IfcDerivedUnitEnum.MASSDENSITYUNIT, ((IfcDerivedUnit)values[1].Unit).UnitType);
            Assert.Null(values[2].Unit);
        }

        [Fact]
        public void RectSectionAddsARectangleProfile()
        {
            // A 0.3 by 0.5 rectangle; the values checked by index below follow the output order.
            var c = Run("RectSection", ("IfcSA", Sa(Model())), ("Name", L("R300x500")), ("Widths", L(0.3)), ("Depths", L(0.5)));
            var profile = (IfcRectangleProfileDef)Section(c, "R300x500");
            Assert.Equal(new[] { 0.3, 0.5 }, new double[] { profile.XDim, profile.YDim });
            var mp = Numbers(c, "Mechanical Properties Values");
            // Area 0.3 × 0.5 = 0.15.
            Assert.Equal(0.15, mp[0], 12);
            // Index 6 is b·h³/12 = 0.3 × 0.125 / 12 = 0.003125.
            Assert.Equal(0.3 * Math.Pow(0.5, 3) / 12, mp[6], 12);
            Assert.Equal(0.002817, mp[8], 6);   // torsion, Roark
            // Index 9 is b·h²/6 = 0.075 / 6 = 0.0125.
            Assert.Equal(0.3 * 0.5 * 0.5 / 6, mp[9], 12);
        }

        [Fact]
        public void ISectionAddsAnIProfile()
        {
            // IPE300 with width 0.15, depth 0.3, web 0.0071 and flange 0.0107.
            var c = Ipe(Sa(Model()));
            var profile = (IfcIShapeProfileDef)Section(c, "IPE300");
            Assert.Equal(new[] { 0.15, 0.3, 0.0071, 0.0107 }, new double[] { profile.OverallWidth, profile.OverallDepth, profile.WebThickness, profile.FlangeThickness });
            var mp = Numbers(c, "Mechanical Properties Values");
            // Area is two flanges plus the web between them: 0.00321 + 0.2786 × 0.0071 ≈ 0.005188.
            Assert.Equal(2 * 0.15 * 0.0107 + (0.3 - 2 * 0.0107) * 0.0071, mp[0], 12);
            // Index 6 is the full bounding rectangle's moment less the two voids beside the web,
            // whose combined width is 0.15 - 0.0071 and whose height is 0.3 - 2 × 0.0107.
            Assert.Equal((0.15 * Math.Pow(0.3, 3) - (0.15 - 0.0071) * Math.Pow(0.3 - 2 * 0.0107, 3)) / 12, mp[6], 12);
        }

        [Fact]
        public void LShapeSectionAddsAnAngleProfile()
        {
            // An equal-leg angle, 0.1 by 0.1 with 0.01 legs.
            var c = Run("LShapeSection", ("IfcSA", Sa(Model())), ("Name", L("L100x10")), ("Depths", L(0.1)), ("Widths", L(0.1)), ("Thicknesses", L(0.01)));
            var profile = (IfcLShapeProfileDef)Section(c, "L100x10");
            Assert.Equal(new[] { 0.1, 0.1, 0.01 }, new double[] { profile.Depth, profile.Width.Value, profile.Thickness });
            var mp = Numbers(c, "Mechanical Properties Values");
            // Area t·(d + w - t) = 0.01 × 0.19 = 0.0019.
            Assert.Equal(0.01 * 0.19, mp[0], 12);
            // Index 2 equals (w² + d·t - t²) / (2·(w + d - t)) = 0.0109 / 0.38 ≈ 0.0287.
            Assert.Equal((0.01 + 0.001 - 0.0001) / 0.38, mp[2], 12);
            // Only the order of the two moments is checked here, not their values.
            Assert.True(mp[6] > mp[7]);
        }

        [Fact]
        public void CircleSectionAddsACircleProfile()
        {
            // A solid circle of radius 0.1.
            var c = Run("CircleSection", ("IfcSA", Sa(Model())), ("Name", L("D200")), ("Radius", L(0.1)));
            Assert.Equal(0.1, (double)((IfcCircleProfileDef)Section(c, "D200")).Radius);
            var mp = Numbers(c, "Mechanical Properties Values");
            // Area π·r² = π × 0.01 ≈ 0.0314.
            Assert.Equal(Math.PI * 0.01, mp[0], 12);
            // Index 8 is π·r⁴/2 = π × 1e-4 / 2 ≈ 1.571e-4.
            Assert.Equal(Math.PI * 1e-4 / 2, mp[8], 12);
        }

        [Fact]
        public void RectHollowSectionAddsAHollowProfile()
        {
            // A 0.1 wide by 0.2 deep tube with 0.008 walls.
            var c = Run("RectHollowSection", ("IfcSA", Sa(Model())), ("Name", L("RHS200x100x8")), ("Widths", L(0.1)), ("Depths", L(0.2)), ("Wall Thicknesses", L(0.008)));
            var profile = (IfcRectangleHollowProfileDef)Section(c, "RHS200x100x8");
            Assert.Equal(new[] { 0.1, 0.2, 0.008 }, new double[] { profile.XDim, profile.YDim, profile.WallThickness });
            var mp = Numbers(c, "Mechanical Properties Values");
            // The hole is the outer size less two walls: 0.084 by 0.184, so the area is 0.02 -
            // 0.015456 = 0.004544.
            Assert.Equal(0.02 - 0.084 * 0.184, mp[0], 12);
            // For this shape index 7 is the moment about the axis with the depth cubed.
            Assert.Equal((0.1 * Math.Pow(0.2, 3) - 0.084 * Math.Pow(0.184, 3)) / 12, mp[7], 12);
            Assert.Equal(mp[7] / 0.1, mp[10], 12); // MinimumSectionModulusY = MomentOfInertiaY / (depth / 2)
            // Index 11 is index 8 divided by half the width, 0.05.
            Assert.Equal(mp[8] / 0.05, mp[11], 12);
        }

        [Fact]
        public void FramesTurnLinesIntoNodesAndCurveMembers()
        {
            // The appended line is the beam reversed, so it counts as a duplicate and is dropped
            // with a remark, leaving three frames.
            var c = Frames(Sa(Ipe(Steel(Sa(Model())))), Portal.Append(new Line(new Point3d(5, 0, 3), new Point3d(0, 0, 3))).ToList());
            Assert.Equal(new[] { "Remark: Removed 1 duplicate line(s) from input" }, Messages(c));
            Assert.Equal(new object[] { "1", "2", "3", "4" }, Host.Values(c, "Nodes IDs"));
            Assert.Equal(new object[] { "1", "2", "3" }, Host.Values(c, "Frames IDs"));
            // The point at index 3 of the Nodes output is node 4.
            Assert.Equal(new Point3d(5, 0, 3), Host.Values(c, "Nodes")[3]);
            Assert.Equal(4, Host.Values(c, "Nodes Labels").Count);
            Assert.Equal(3, Host.Values(c, "Frame Labels").Count);
            var m = Open(Sa(c));
            Assert.Equal(new[] { 5.0, 0, 3 }, Xyz(Node(m, "4")));
            var beam = m.Instances.FirstOrDefault<IfcStructuralCurveMember>(f => f.Name == "3");
            Assert.Equal(IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER, beam.PredefinedType);
            // The member's Axis is written as (0,0,1) for the horizontal beam.
            Assert.Equal(new[] { 0.0, 0, 1 }, new[] { beam.Axis.X, beam.Axis.Y, beam.Axis.Z });
            var edge = (IfcEdge)beam.Representation.Representations[0].Items[0];
            // The edge's end vertices are the very vertex objects of nodes 2 and 4, so members and
            // nodes share topology rather than copying points.
            Assert.Same(Node(m, "2").Representation.Representations[0].Items[0], edge.EdgeStart);
            Assert.Same(Node(m, "4").Representation.Representations[0].Items[0], edge.EdgeEnd);
            // The beam connects to its start node, then its end node.
            Assert.Equal(new[] { "2", "4" }, m.Instances.OfType<IfcRelConnectsStructuralMember>().Where(r => r.RelatingStructuralMember == beam)
                .Select(r => (string)r.RelatedStructuralConnection.Name));
            // The material is associated through a profile set usage that pairs the S355 material
            // with the I-shape profile.
            var usage = (IfcMaterialProfileSetUsage)m.Instances.OfType<IfcRelAssociatesMaterial>().Single(r => r.RelatedObjects.Contains(beam)).RelatingMaterial;
            var profile = usage.ForProfileSet.MaterialProfiles.Single();
            Assert.Equal("S355", (string)profile.Material.Name);
            Assert.IsType<IfcIShapeProfileDef>(profile.Profile);
            var group = m.Instances.OfType<IfcStructuralAnalysisModel>().Single().IsGroupedBy.Single();
            // The model group now holds 7 objects, the count of 4 nodes plus 3 members.
            Assert.Equal(7, group.RelatedObjects.Count);

            // the same lines once more add no frames
            var again = Frames(Sa(c));
            // Frame IDs stay 1 to 3, so existing frames are matched, not renumbered.
            Assert.Equal(new object[] { "1", "2", "3" }, Host.Values(again, "Frames IDs"));
            // The file also still holds three curve members, not six.
            Assert.Equal(3, Open(Sa(again)).Instances.OfType<IfcStructuralCurveMember>().Count());
        }

        [Fact]
        public void ShellsTurnPlanarSurfacesIntoSurfaceMembersSharingTheFrameNodes()
        {
            // The Deck shell is added to the portal after Concrete, so both frame and shell
            // materials exist.
            var c = Shells(Concrete(Portalframe()));
            Assert.Empty(Messages(c));
            // Order-insensitive: the shell's corners are the existing nodes 2 and 4 plus the new 5
            // and 6.
            Assert.Equal(new[] { 2, 4, 5, 6 }, Host.Values(c, "Nodes IDs").Select(id => int.Parse((string)id)).OrderBy(i => i));
            Assert.Equal(new object[] { "1" }, Host.Values(c, "Shells IDs"));
            // Shells Nodes holds ints, unlike the string IDs of Nodes IDs.
            Assert.Equal(new[] { 2, 4, 5, 6 }, Host.Values(c, "Shells Nodes").Cast<int>().OrderBy(i => i));
            var m = Open(Sa(c));
            // Node 6 is the deck corner (0,4,3).
            Assert.Equal(new[] { 0.0, 4, 3 }, Xyz(Node(m, "6")));
            var shell = m.Instances.OfType<IfcStructuralSurfaceMember>().Single();
            Assert.Equal(("1", 0.2, IfcStructuralSurfaceMemberTypeEnum.SHELL), ((string)shell.Name, (double)shell.Thickness.Value, shell.PredefinedType));
            var face = (IfcFaceSurface)shell.Representation.Representations[0].Items[0];
            // The deck is horizontal, so the face plane's normal is along Z in either sense.
            Assert.Equal(1, Math.Abs(((IfcPlane)face.FaceSurface).Position.Axis.Z));
            var loop = (IfcEdgeLoop)face.Bounds.Single().Bound;
            var vertices = loop.EdgeList.Select(e => e.EdgeElement.EdgeStart).ToList();
            // Each edge ends where the next starts, the last wrapping to the first, so the loop is
            // closed.
            Assert.Equal(vertices.Skip(1).Append(vertices[0]), loop.EdgeList.Select(e => e.EdgeElement.EdgeEnd));
            Assert.Equal(vertices, loop.EdgeList.Select(e => e.EdgeStart)); // DERIVED (written *) from EdgeElement and Orientation
            // The loop reuses node 2's vertex object, sharing topology with the frame.
            Assert.Contains(Node(m, "2").Representation.Representations[0].Items[0], vertices);
            // One connection per corner, four in all.
            Assert.Equal(4, m.Instances.OfType<IfcRelConnectsStructuralMember>().Count(r => r.RelatingStructuralMember == shell));
            // The material association is found by the name shell_1, made from the shell ID.
            Assert.Equal("C30/37", (string)((IfcMaterial)m.Instances.OfType<IfcRelAssociatesMaterial>().Single(r => r.Name == "shell_1").RelatingMaterial).Name);
        }

        [Fact]
        public void BoundaryConditionsSetRigidFreeAndSpringSupports()
        {
            // Supports go on nodes 1 and 3, the portal's feet.
            var c = Supports(Portalframe(), L(1, 3));
            Assert.Empty(Messages(c));
            Assert.Equal(12, Host.Values(c, "Supports View").Count); // node 1: 2 cones, 3 spring cylinders, 1 square; node 3: 3 cones, 3 pipe rings
            var m = Open(Sa(c));
            var one = (IfcBoundaryNodeCondition)Node(m, "1").AppliedCondition;
            // RIGID is written as IfcBoolean true, FREE as false, and a number as a stiffness
            // measure of that value.
            Assert.Equal(new IfcBoolean(true), one.TranslationalStiffnessX);
            Assert.Equal(new IfcLinearStiffnessMeasure(2000), one.TranslationalStiffnessZ);
            Assert.Equal(new IfcBoolean(false), one.RotationalStiffnessY);
            var three = (IfcBoundaryNodeCondition)Node(m, "3").AppliedCondition;
            Assert.Equal(new IfcRotationalStiffnessMeasure(5000), three.RotationalStiffnessY);
            // Node 2 got no support, so it has no applied condition.
            Assert.Null(Node(m, "2").AppliedCondition);
        }

        [Fact]
        public void NodalLoadsAddForcesAndMomentsToALoadCase()
        {
            var c = NodalLoads(Portalframe());
            Assert.Empty(Messages(c));
            Assert.Equal(8, Host.Values(c, "Loads View").Count);
            var m = Open(Sa(c));
            var loadCase = m.Instances.OfType<IfcStructuralLoadCase>().Single();
            // The DEAD+SW type gives a permanent action from a dead-load source.
            Assert.Equal(("Live", IfcLoadGroupTypeEnum.LOAD_CASE, IfcActionTypeEnum.PERMANENT_G, IfcActionSourceTypeEnum.DEAD_LOAD_G),
                ((string)loadCase.Name, loadCase.PredefinedType, loadCase.ActionType, loadCase.ActionSource));
            // The same type also sets self-weight coefficients (0, 0, -1).
            Assert.Equal(new[] { 0.0, 0, -1 }, loadCase.SelfWeightCoefficients.Select(k => (double)k));
            // Nesting is load case → one load group → its actions.
            var group = (IfcStructuralLoadGroup)loadCase.IsGroupedBy.Single().RelatedObjects.Single();
            var actions = group.IsGroupedBy.Single().RelatedObjects.Cast<IfcStructuralPointAction>().ToList();
            // One point action per loaded node.
            Assert.Equal(2, actions.Count);
            var load = (IfcStructuralLoadSingleForce)actions[1].AppliedLoad;
            // Zero components are left null, so node 4 keeps only FZ -20 and MY 5.
            Assert.Equal(new double?[] { null, null, -20, null, 5, null }, new[] { load.ForceX?.Value, load.ForceY?.Value, load.ForceZ?.Value, load.MomentX?.Value, load.MomentY?.Value, load.MomentZ?.Value });
            Assert.Equal(IfcGlobalOrLocalEnum.GLOBAL_COORDS, actions[1].GlobalOrLocal);
            // The second action is attached to node 4 through IfcRelConnectsStructuralActivity.
            Assert.Same(Node(m, "4"), m.Instances.OfType<IfcRelConnectsStructuralActivity>().Single(r => r.RelatedStructuralActivity == actions[1]).RelatingElement);
        }

        [Fact]
        public void ShellLoadsAddAPlanarLoadToTheExistingLoadCase()
        {
            var shells = Shells(Concrete(Portalframe()));
            // Nodal loads of type LIVE run first, then the shell load takes its IDs from the
            // Shells output.
            var c = ShellLoads(Sa(NodalLoads(Sa(shells), "LIVE")), Host.Values(shells, "Shells IDs").Select(id => int.Parse((string)id)).ToList());
            Assert.Empty(Messages(c));
            Assert.Equal(2, Host.Values(c, "Loads View").Count);
            var m = Open(Sa(c));
            var loadCase = m.Instances.OfType<IfcStructuralLoadCase>().Single();
            var actions = ((IfcGroup)loadCase.IsGroupedBy.Single().RelatedObjects.Single()).IsGroupedBy.Single().RelatedObjects;
            var planar = actions.OfType<IfcStructuralPlanarAction>().Single();
            // Still one load case, whose actions are the 2 nodal loads plus this planar one.
            Assert.Equal(3, actions.Count);
            Assert.Equal((IfcStructuralSurfaceActivityTypeEnum.CONST, IfcProjectedOrTrueLengthEnum.TRUE_LENGTH), (planar.PredefinedType, planar.ProjectedOrTrue.Value));
            var load = (IfcStructuralLoadPlanarForce)planar.AppliedLoad;
            // Direction PZ puts the -5 into PlanarForceZ only.
            Assert.Equal(new double?[] { null, null, -5 }, new[] { load.PlanarForceX, load.PlanarForceY, load.PlanarForceZ }.Select(v => v?.Value));
            // The planar action is attached to the single shell member.
            Assert.Same(m.Instances.OfType<IfcStructuralSurfaceMember>().Single(),
                m.Instances.OfType<IfcRelConnectsStructuralActivity>().Single(r => r.RelatedStructuralActivity == planar).RelatingElement);
        }

        [Fact]
        public void StructuralAnalysisAndMaterialCheckTheirInputs()
        {
            // A folder that does not exist is an error, and no file is made.
            Assert.Equal(new[] { "Error: The specified file path does not exist." }, Messages(Model(Path.Combine(dir, "missing"))));
            // An editor without the three comma-separated parts is rejected.
            Assert.Equal(new[] { "Error: Editor info must be in format: name,last name,organization" }, Messages(Model(editor: "Ana Silva")));
            var sa = Sa(Model());
            // An unknown category only warns.
            Assert.Equal(new[] { "Warning: The category of the material is not a standard type, please read input description" },
                Messages(Material(sa, "M", "unobtainium", L("YoungModulus"), L(1.0))));
            // So does an unknown property name.
            Assert.Equal(new[] { "Warning: Property 'Hardness' is not a standard type, please read input description" },
                Messages(Material(sa, "M", "steel", L("Hardness"), L(1.0))));
            // Unequal name and value lists also only warn.
            Assert.Equal(new[] { "Warning: Properties names and values must have the same number of items" },
                Messages(Material(sa, "M", "steel", L("YoungModulus"), L(1.0, 2.0))));
            // A concrete-only property on steel gives a remark, not a warning.
            Assert.Equal(new[] { "Remark: MaxAggregateSize is only applicable to concrete materials, not steel." },
                Messages(Material(sa, "M", "steel", L("MaxAggregateSize"), L(0.02))));
        }

        [Fact]
        public void SectionsRefuseInvalidDimensions()
        {
            var sa = Sa(Model());
            // Thickness equal to the width, 0.05, is rejected: the bound is strictly less than.
            Assert.Equal(new[] { "Error: Thickness of 'L' must be greater than 0 and less than both the depth and the width" },
                Messages(Run("LShapeSection", ("IfcSA", sa), ("Name", L("L")), ("Depths", L(0.1)), ("Widths", L(0.05)), ("Thicknesses", L(0.05)))));
            // Zero radius fails the strict greater-than check.
            Assert.Equal(new[] { "Error: Radius of 'D' must be greater than 0" }, Messages(Run("CircleSection", ("IfcSA", sa), ("Name", L("D")), ("Radius", L(0.0)))));
            // A wall of 0.05 equals half the smallest dimension, 0.1, so it is refused, but as a
            // warning.
            Assert.Equal(new[] { "Warning: Wall thickness of 'RHS' must be greater than 0 and less than half of the smallest outer dimension" },
                Messages(Run("RectHollowSection", ("IfcSA", sa), ("Name", L("RHS")), ("Widths", L(0.1)), ("Depths", L(0.2)), ("Wall Thicknesses", L(0.05)))));
            // None of the refused sections wrote a profile.
            Assert.Empty(Open(sa).Instances.OfType<IfcProfileProperties>());
        }

        [Fact]
        public void FramesAndShellsNeedAKnownMaterialSectionAndType()
        {
            // The chain holds only S355 and IPE300.
            var sa = Sa(Ipe(Steel(Sa(Model()))));
            // For frames, an unknown material, section or type is a warning.
            Assert.Equal(new[] { "Warning: The material do not exist in the IFC file, please check your input" }, Messages(Frames(sa, material: "Oak")));
            Assert.Equal(new[] { "Warning: The cross section do not exist in the IFC file, please check your inputs" }, Messages(Frames(sa, section: "HEB200")));
            Assert.Equal(new[] { "Warning: One or more types of the elements are not a standard type, please read input description" }, Messages(Frames(sa, type: "BEAM")));
            // For shells the same problems are errors; here the default C30/37 was never added to
            // this chain.
            Assert.Equal(new[] { "Error: The material do not exist in the IFC file, please check your inputs" }, Messages(Shells(sa)));
            Assert.Equal(new[] { "Error: One or more types of the elements are not a standard type, please read input description" }, Messages(Shells(sa, type: "PLATE")));
            // No failed run wrote any node.
            Assert.Empty(Open(sa).Instances.OfType<IfcStructuralPointConnection>());
        }

        [Fact]
        public void ShellsNeedOnePlanarFaceAndAThickness()
        {
            // Concrete is present, so only the surface and thickness can fail.
            var sa = Concrete(Sa(Model()));
            // Corner (1,1,1) lifts one corner off the plane z = 0.
            var twisted = Brep.CreateFromCornerPoints(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 1), new Point3d(0, 1, 0), 0.001);
            Assert.Equal(new[] { "Error: One or more surfaces are not planar" }, Messages(Shells(sa, twisted)));
            // A box brep has six faces, more than the one a shell needs.
            Assert.Equal(new[] { "Error: One or more breps has more than 1 face, breps must have only one face to convert them to shells" },
                Messages(Shells(sa, new Box(new Plane(new Point3d(0, 0, 0), Vector3d.ZAxis), new Interval(0, 1), new Interval(0, 1), new Interval(0, 1)).ToBrep())));
            Assert.Equal(new[] { "Error: Thickness must be greater than 0" }, Messages(Shells(sa, thickness: 0)));
        }

        [Fact]
        public void SupportsAndLoadsNeedKnownNodesShellsTypesDirectionsAndAScale()
        {
            // The chain holds nodes 1 to 6 and shell 1.
            var sa = Sa(Shells(Concrete(Portalframe())));
            // ID 9 matches no node.
            Assert.Equal(new[] { "Error: One or more of the IDs are not in the pre defined nodes" }, Messages(Supports(sa, L(1, 9))));
            Assert.Equal(new[] { "Error: One or more of the IDs are not in the pre defined nodes" }, Messages(NodalLoads(sa, ids: L(2, 9))));
            // Only the missing IDs, 7 and 8, are listed; shell 1 exists.
            Assert.Equal(new[] { "Error: The following shell IDs were not found: 7, 8" }, Messages(ShellLoads(sa, L(1, 7, 8))));
            Assert.Equal(new[] { "Error: A load type is not a standard cases, please read input description" }, Messages(NodalLoads(sa, "TRAFFIC")));
            Assert.Equal(new[] { "Error: A load type is not a standard cases, please read input description" }, Messages(ShellLoads(sa, L(1), type: "TRAFFIC")));
            Assert.Equal(new[] { "Error: A load direction is not a standard cases, please read input description" }, Messages(ShellLoads(sa, L(1), direction: "PN")));
            // PINNED is neither RIGID, FREE nor a number.
            Assert.Equal(new[] { "Error: One or more inputs are not RIGID, FREE or spring elasticity" }, Messages(Supports(sa, L(1), rz: "PINNED")));
            // Zero and negative scales both fail the greater-than-zero check.
            Assert.Equal(new[] { "Error: Display scale must be greater than 0" }, Messages(Supports(sa, L(1), scale: 0)));
            Assert.Equal(new[] { "Error: Display scale must be greater than 0" }, Messages(NodalLoads(sa, scale: -1)));
            Assert.Equal(new[] { "Error: Display scale must be greater than 0" }, Messages(ShellLoads(sa, L(1), scale: 0)));
            var m = Open(sa);
            // No refused run wrote a support condition or a load case.
            Assert.All(m.Instances.OfType<IfcStructuralPointConnection>(), n => Assert.Null(n.AppliedCondition));
            Assert.Empty(m.Instances.OfType<IfcStructuralLoadCase>());
        }

        [Fact]
        public void ListInputsMustHaveTheSameLength()
        {
            var sa = Sa(Shells(Concrete(Portalframe())));
            // Two names against one width make the lists unequal.
            Assert.Equal(new[] { "Error: Names, depths and widths must have the same number of items" },
                Messages(Run("RectSection", ("IfcSA", sa), ("Name", L("A", "B")), ("Widths", L(0.3)), ("Depths", L(0.5, 0.6)))));
            // Ipe receives two widths against one value for every other input.
            Assert.Equal(new[] { "Error: Names and dimensions must have the same number of items" }, Messages(Ipe(sa, L(0.15, 0.2))));
            Assert.Equal(new[] { "Error: Names, depths, widths and thicknesses must have the same number of items" },
                Messages(Run("LShapeSection", ("IfcSA", sa), ("Name", L("L")), ("Depths", L(0.1, 0.2)), ("Widths", L(0.1)), ("Thicknesses", L(0.01)))));
            Assert.Equal(new[] { "Error: Names and radius must have the same number of items" },
                Messages(Run("CircleSection", ("IfcSA", sa), ("Name", L("D")), ("Radius", L(0.1, 0.2)))));
            // For the hollow section the same fault is only a warning.
            Assert.Equal(new[] { "Warning: Names, widths, depths and wall thicknesses must have the same number of items" },
                Messages(Run("RectHollowSection", ("IfcSA", sa), ("Name", L("R")), ("Widths", L(0.1)), ("Depths", L(0.2)), ("Wall Thicknesses", L(0.01, 0.02)))));
            // Two IDs against a one-entry TranslationX list.
            Assert.Equal(new[] { "Error: All list inputs must have the same number of items" }, Messages(Supports(sa, L(1, 3), tx: L("RIGID"))));
            // The one-entry ForceY list against two nodes.
            Assert.Equal(new[] { "Error: All list inputs must have the same number of items" }, Messages(NodalLoads(sa, fy: L(0.0))));
            // Two values against one shell ID.
            Assert.Equal(new[] { "Error: All list inputs must have the same number of items" }, Messages(ShellLoads(sa, L(1), values: L(-5.0, -6))));
        }
    }
}
