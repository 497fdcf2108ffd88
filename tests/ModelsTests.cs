/*
 * These tests run the model-writing components (Bridge, Building, Road, OpenModel, Material, Site,
 * PropertySet and ColorStyle) by name through Run. After each run they reopen the IFC file it
 * wrote with IfcStore and check the entities and relationships inside. The helper methods at the
 * top supply a full set of valid inputs, so each test changes only the input it is about. Later
 * components take the model output of an earlier run as their IfcBIM input, so a chain such as
 * Material(Model(Bridge())) builds up one file step by step. Failure tests compare the exact
 * message list, then check that nothing was written.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using MatchFEM.Example;
using Rhino.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4x3.ActorResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.PresentationAppearanceResource;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.PropertyResource;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc4x3.RoadDomain;
using Xunit;
using static MatchFEM.Tests.Plugin;

namespace MatchFEM.Tests
{
    public class ModelsTests : TempFolder
    {
        /// <summary>
        /// Three comma-separated fields. Test BridgeWritesTheBridgeWithItsParts shows the first two
        /// becoming the IfcPerson given and family names and the third the IfcApplication
        /// identifier. EditorTextMustHoldNameLastNameAndOrganization shows that fewer fields are
        /// refused.
        /// </summary>
        private const string Editor = "Ada, Lovelace, MatchFEM";

        /// <summary>
        /// When no parts are passed, two default parts in "name, type" form are used.
        /// "USERDEFINED:cable" comes out as PredefinedType USERDEFINED with ObjectType "CABLE",
        /// upper-cased. The file name already carries ".ifc", and the file is written to dir.
        /// </summary>
        private GH_Component Bridge(string type = "GIRDER", string editor = Editor, params string[] parts) =>
            Run("Bridge", ("ProjectName", "Riverside"), ("Bridge", "Footbridge"), ("BridgeType", type),
                ("BridgeParts", (parts.Length > 0 ? parts : new[] { "Deck, deck", "Stay, USERDEFINED:cable" }).ToList()),
                ("FileName", "footbridge.ifc"), ("FilePath", dir), ("Editor", editor));

        /// <summary>
        /// A null path falls back to dir, so one test can point at a missing folder. Storeys are
        /// "name,elevation" strings. The file name "house" has no extension, and the written header
        /// shows it as "house.ifc".
        /// </summary>
        private GH_Component Building(string editor = Editor, string path = null, params string[] storeys) =>
            Run("Building", ("ProjectName", "Riverside"), ("Building", "Control house"),
                ("Storeys", (storeys.Length > 0 ? storeys : new[] { "Ground,0.00", "First,3.50" }).ToList()),
                ("FileName", "house"), ("FilePath", path ?? dir), ("Editor", editor));

        /// <summary>
        /// Same shape as Bridge. Road parts are "name, type" strings, and the USERDEFINED suffix
        /// "verge" ends up upper-cased as ObjectType "VERGE".
        /// </summary>
        private GH_Component Road(string editor = Editor, params string[] parts) =>
            Run("Road", ("ProjectName", "Riverside"), ("Road", "Access road"), ("RoadParts", (parts.Length > 0 ? parts : new[] { "Lane 1, TrafficLane", "Verge, USERDEFINED:verge" }).ToList()),
                ("FileName", "road.ifc"), ("FilePath", dir), ("Editor", editor));

        /// <summary>
        /// Static, because it writes into the model passed in rather than into a new file. The
        /// default names and values are parallel lists: each name at index i pairs with the value
        /// at index i, so a test can break that pairing by replacing only one of them.
        /// </summary>
        private static GH_Component Material(object ifcBim, string category = "concrete", List<string> names = null, List<double> values = null) =>
            Run("Models.Material", ("IfcBIM", ifcBim), ("Name", "C30/37"), ("Description", "Structural concrete"), ("Category", category),
                ("Properties Names", names ?? L("CompressiveStrength", "MassDensity", "PoissonRatio", "MaxAggregateSize")),
                ("Properties Values", values ?? L(30, 2400, 0.2, 0.02)));

        private static GH_Component Site(object ifcBim, string latitude = "41.53.30.00", string longitude = "-87.35.40.25", double elevation = 180) =>
            Run("Site", ("IfcBIM", ifcBim), ("Name", "Riverside"), ("Description", "East bank"), ("LocalCoordinates", new Point3d(120, 45, 0)),
                ("Latitude", latitude), ("Longitude", longitude), ("Elevation", elevation));

        /// <summary>
        /// Names, types and values are three parallel lists of four. Every value is a string that
        /// is parsed by the IFC type at the same index. Entities are given as GlobalIds or names.
        /// </summary>
        private static GH_Component PropertySet(object ifcBim, List<string> entities, List<string> types = null, List<string> values = null) =>
            Run("PropertySet", ("IfcBIM", ifcBim), ("Name", "Pset_Inspection"), ("Description", "Last inspection"),
                ("SinglePropertiesNames", L("Inspector", "Year", "Rating", "Span")),
                ("SinglePropertiesTypes", types ?? L("IfcText", "IfcInteger", "IfcReal", "IfcPositiveLengthMeasure")),
                ("SinglePropertiesValues", values ?? L("A. Lovelace", "2024", "4.5", "12.5")), ("GUIDsorNames", entities));

        /// <summary>
        /// The colour's alpha sets the style's transparency; ColorStyleColoursAMaterial traces the
        /// numbers.
        /// </summary>
        private static GH_Component ColorStyle(object ifcBim, Color colour, params string[] entities) =>
            Run("ColorStyle", ("IfcBIM", ifcBim), ("Name", "Concrete grey"), ("ColorStyle", colour), ("GUIDsorNames", entities.ToList()));

        [Fact]
        public void BridgeWritesTheBridgeWithItsParts()
        {
            // Default inputs: type GIRDER, the two default parts, and the Editor constant.
            var c = Bridge();
            Assert.Empty(Messages(c));
            Assert.Equal(Path.Combine(dir, "footbridge.ifc"), Model(c).Path);
            using (var m = IfcStore.Open(Model(c).Path))
            {
                Assert.Equal("Riverside", (string)m.Instances.FirstOrDefault<IfcProject>().Name);
                Assert.Equal(17, m.Instances.FirstOrDefault<IfcProject>().UnitsInContext.Units.Count);
                var bridge = m.Instances.FirstOrDefault<IfcBridge>();
                Assert.Equal(IfcBridgeTypeEnum.GIRDER, bridge.PredefinedType);
                // The bridge's aggregation relation is found by its name, "Bridge: " followed by
                // the bridge name. Its related objects keep the order of the part list.
                var parts = m.Instances.FirstOrDefault<IfcRelAggregates>(r => r.Name == "Bridge: Footbridge");
                Assert.Same(bridge, parts.RelatingObject);
                var deck = (IfcBridgePart)parts.RelatedObjects[0];
                var stay = (IfcBridgePart)parts.RelatedObjects[1];
                Assert.Equal(("Deck", IfcBridgePartTypeEnum.DECK), ((string)deck.Name, deck.PredefinedType.Value));
                // The ":cable" suffix of the default part becomes the upper-case ObjectType
                // "CABLE".
                Assert.Equal(("Stay", IfcBridgePartTypeEnum.USERDEFINED, "CABLE"), ((string)stay.Name, stay.PredefinedType.Value, (string)stay.ObjectType));
                // Each part gets its own containment relation, named after the part, whose
                // relating structure is that part.
                Assert.Same(stay, m.Instances.FirstOrDefault<IfcRelContainedInSpatialStructure>(r => r.Name == "Stay").RelatingStructure);
                var person = m.Instances.FirstOrDefault<IfcPerson>();
                Assert.Equal(("Ada", "Lovelace"), ((string)person.GivenName, (string)person.FamilyName));
                Assert.Equal("MatchFEM", (string)m.Instances.FirstOrDefault<Xbim.Ifc4x3.UtilityResource.IfcApplication>().ApplicationIdentifier);
            }
        }

        [Fact]
        public void BuildingWritesItsStoreysWithTheirElevations()
        {
            var c = Building();
            Assert.Empty(Messages(c));
            using (var m = IfcStore.Open(Model(c).Path))
            {
                // The storeys hang under a relation named "Building: " plus the building name, in
                // input order. Their elevations are parsed from the text after the comma, so
                // "3.50" becomes 3.5.
                var storeys = m.Instances.FirstOrDefault<IfcRelAggregates>(r => r.Name == "Building: Control house").RelatedObjects.Cast<IfcBuildingStorey>();
                Assert.Equal(new[] { ("Ground", 0.0), ("First", 3.5) }, storeys.Select(s => ((string)s.Name, (double)s.Elevation.Value)));
                // One containment relation per storey, in the same order as the storey list.
                Assert.Equal(new[] { "Ground", "First" }, m.Instances.OfType<IfcRelContainedInSpatialStructure>().Select(r => (string)r.RelatingStructure.Name));
                // ".ifc" is appended to the bare file name "house" and recorded in the file
                // header.
                Assert.Equal("house.ifc", m.Header.FileName.Name);
            }
        }

        [Fact]
        public void RoadWritesTheRoadWithItsParts()
        {
            var c = Road();
            Assert.Empty(Messages(c));
            Assert.Equal(Path.Combine(dir, "road.ifc"), Model(c).Path);
            using (var m = IfcStore.Open(Model(c).Path))
            {
                var road = m.Instances.FirstOrDefault<IfcRoad>();
                // The road sits directly under the project, and the relation is named "Project: "
                // plus the road name, unlike the "Building: " naming the building test checks.
                Assert.Same(road, m.Instances.FirstOrDefault<IfcRelAggregates>(r => r.Name == "Project: Access road").RelatedObjects.Single());
                var parts = m.Instances.FirstOrDefault<IfcRelAggregates>(r => r.RelatingObject == road).RelatedObjects.Cast<IfcRoadPart>().ToList();
                Assert.Equal(new IfcRoadPartTypeEnum?[] { IfcRoadPartTypeEnum.TRAFFICLANE, IfcRoadPartTypeEnum.USERDEFINED }, parts.Select(p => p.PredefinedType));
                Assert.Equal("VERGE", (string)parts[1].ObjectType);
                // One containment relation per road part, so two for the default parts.
                Assert.Equal(2, m.Instances.OfType<IfcRelContainedInSpatialStructure>().Count());
            }
        }

        [Fact]
        public void OpenModelSavesTheModelUnderANewName()
        {
            // The source file is produced by a default Road run.
            string original = Model(Road()).Path;
            var c = Run("OpenModel", ("File Path", original), ("NewFileName", "road_v2"), ("NewFilePath", dir), ("Editor", "Grace, Hopper, Navy"));
            Assert.Empty(Messages(c));
            Assert.Equal(Path.Combine(dir, "road_v2.ifc"), Model(c).Path);
            // The editor string is split again for the copy, so the saved model carries the new
            // family name.
            Assert.Equal("Hopper", Model(c).credentials.EditorsFamilyName);
            using (var before = IfcStore.Open(original))
            using (var after = IfcStore.Open(Model(c).Path))
            {
                Assert.Equal("road_v2.ifc", after.Header.FileName.Name);
                // The instance count and the road's GlobalId stay the same. The model is saved
                // under the new name rather than rebuilt.
                Assert.Equal(before.Instances.Count, after.Instances.Count);
                Assert.Equal(before.Instances.FirstOrDefault<IfcRoad>().GlobalId, after.Instances.FirstOrDefault<IfcRoad>().GlobalId);
            }
        }

        [Fact]
        public void MaterialAddsItsMechanicalPropertiesWithUnits()
        {
            // Writes into the file of the bridge model. The next line checks the Material output,
            // which is the material name.
            var c = Material(Model(Bridge()));
            Assert.Empty(Messages(c));
            Assert.Equal("C30/37", Text(c, "Material"));
            using (var m = IfcStore.Open(Model(c).Path))
            {
                var material = m.Instances.FirstOrDefault<IfcMaterial>();
                Assert.Equal(("Structural concrete", "concrete"), ((string)material.Description, (string)material.Category));
                var pset = m.Instances.FirstOrDefault<IfcMaterialProperties>();
                Assert.Equal(("Pset_MaterialMechanical", material), ((string)pset.Name, (IfcMaterial)pset.Material));
                var p = pset.Properties.Cast<IfcPropertySingleValue>().ToList();
                // Each value's measure type comes from its property name. CompressiveStrength
                // becomes a pressure, MassDensity a mass density, PoissonRatio a positive ratio,
                // and MaxAggregateSize a positive length.
                Assert.Equal(new object[] { new IfcPressureMeasure(30), new IfcMassDensityMeasure(2400), new IfcPositiveRatioMeasure(0.2), new IfcPositiveLengthMeasure(0.02) },
                    p.Select(v => (object)v.NominalValue));
                // Only three of the four properties carry a unit: MPa (MEGA PASCAL) for strength,
                // a derived mass-density unit, and a length unit. PoissonRatio has none.
                Assert.Equal((IfcSIPrefix.MEGA, IfcSIUnitName.PASCAL), (((IfcSIUnit)p[0].Unit).Prefix.Value, ((IfcSIUnit)p[0].Unit).Name));
                Assert.Equal(IfcDerivedUnitEnum.MASSDENSITYUNIT, ((IfcDerivedUnit)p[1].Unit).UnitType);
                Assert.Null(p[2].Unit);
                Assert.Equal(IfcUnitEnum.LENGTHUNIT, ((IfcSIUnit)p[3].Unit).UnitType);
                var association = m.Instances.FirstOrDefault<IfcRelAssociatesMaterial>(r => r.Name == "C30/37");
                Assert.Same(material, association.RelatingMaterial);
                // The material is only declared here: its association relation is named after the
                // material but links no element yet.
                Assert.Empty(association.RelatedObjects);
                // The material run adds no second owner history to the file.
                Assert.Single(m.Instances.OfType<Xbim.Ifc4x3.UtilityResource.IfcOwnerHistory>());
            }
        }

        [Fact]
        public void SiteGeoreferencesTheProjectAboveTheBuilding()
        {
            var c = Site(Model(Building()));
            Assert.Empty(Messages(c));
            // The outputs echo the site name and the local coordinates that were given.
            Assert.Equal(("Riverside", new Point3d(120, 45, 0)), (Text(c, "Site"), (Point3d)Host.Value(c, "Site Location")));
            using (var m = IfcStore.Open(Model(c).Path))
            {
                var site = m.Instances.FirstOrDefault<IfcSite>();
                Assert.Equal(new long[] { 41, 53, 30, 0 }, site.RefLatitude.Value.Value);
                Assert.Equal(new long[] { -87, -35, -40, -250000 }, site.RefLongitude.Value.Value);
                Assert.Equal(180.0, (double)site.RefElevation.Value);
                var origin = (Xbim.Ifc4x3.GeometryResource.IfcCartesianPoint)((Xbim.Ifc4x3.GeometryResource.IfcAxis2Placement3D)((Xbim.Ifc4x3.GeometricConstraintResource.IfcLocalPlacement)site.ObjectPlacement).RelativePlacement).Location;
                // The local coordinates (120, 45, 0) become the origin of the site's placement.
                Assert.Equal((120.0, 45.0, 0.0), (origin.X, origin.Y, origin.Z));
                // The site is inserted between the project and the building: it is the only object
                // under the project and the building's only parent.
                Assert.Same(site, m.Instances.FirstOrDefault<IfcRelAggregates>(r => r.RelatingObject is IfcProject).RelatedObjects.Single());
                Assert.Same(m.Instances.FirstOrDefault<IfcBuilding>(), m.Instances.FirstOrDefault<IfcRelAggregates>(r => r.RelatingObject == site).RelatedObjects.Single());
            }
            // a second site keeps the first under the project and takes the building from it
            using (var m = IfcStore.Open(Model(Site(Model(c))).Path))
            {
                var sites = m.Instances.OfType<IfcSite>().ToList();
                // After a second Site run on the same file, both sites are under the project in
                // creation order. The building has moved to the newer site, which is the only
                // aggregate that still holds it.
                Assert.Equal(sites, m.Instances.FirstOrDefault<IfcRelAggregates>(r => r.RelatingObject is IfcProject).RelatedObjects.Cast<IfcSite>());
                Assert.Same(sites[1], m.Instances.OfType<IfcRelAggregates>().Single(r => r.RelatedObjects.Contains(m.Instances.FirstOrDefault<IfcBuilding>())).RelatingObject);
            }
        }

        [Fact]
        public void PropertySetGivesTypedValuesToSpatialObjectsAndToMaterials()
        {
            var building = Model(Building());
            string firstId;
            // Reads the GlobalId of storey "First" so that the property set can address it by id
            // and storey "Ground" by name.
            using (var m = IfcStore.Open(building.Path)) firstId = m.Instances.FirstOrDefault<IfcBuildingStorey>(s => s.Name == "First").GlobalId;
            // "ground" is lower case yet matches storey "Ground". The result text lists the stored
            // names.
            var c = PropertySet(building, L("ground", firstId));
            Assert.Empty(Messages(c));
            Assert.Equal("Property Set Pset_Inspection assigned to entities:\nGround\nFirst", Text(c, "Result"));
            // Chains Material and a second PropertySet onto the same file. For a material, the set
            // is written as IfcMaterialProperties named like the set, not through
            // IfcRelDefinesByProperties.
            var material = PropertySet(Model(Material(Model(c))), L("C30/37"));
            using (var m = IfcStore.Open(Model(material).Path))
            {
                // The first IfcRelDefinesByProperties is the one from the storey run, since the
                // material run adds material properties instead.
                var rel = m.Instances.FirstOrDefault<IfcRelDefinesByProperties>();
                var pset = (IfcPropertySet)rel.RelatingPropertyDefinition;
                Assert.Equal(("Pset_Inspection", "Last inspection"), ((string)pset.Name, (string)pset.Description));
                Assert.Equal(new[] { "Ground", "First" }, rel.RelatedObjects.Select(o => (string)o.Name));
                // Each string value is stored under the IFC type given at the same index, for
                // example "2024" as IfcInteger(2024).
                Assert.Equal(new object[] { new IfcText("A. Lovelace"), new IfcInteger(2024), new IfcReal(4.5), new IfcPositiveLengthMeasure(12.5) },
                    pset.HasProperties.Cast<IfcPropertySingleValue>().Select(p => (object)p.NominalValue));
                var onMaterial = m.Instances.FirstOrDefault<IfcMaterialProperties>(p => p.Name == "Pset_Inspection");
                Assert.Equal("C30/37", (string)((IfcMaterial)onMaterial.Material).Name);
                Assert.Equal(4, onMaterial.Properties.Count);
            }
        }

        [Fact]
        public void ColorStyleColoursAMaterial()
        {
            // The name "c30/37" matches the material C30/37 regardless of case. Alpha 51 with red
            // 200, green 100 and blue 0 gives the transparency and colour checked below.
            var c = ColorStyle(Model(Material(Model(Bridge()))), Color.FromArgb(51, 200, 100, 0), "c30/37");
            Assert.Empty(Messages(c));
            Assert.Equal("Color Style Concrete grey assigned to entities:\nC30/37", Text(c, "Result"));
            using (var m = IfcStore.Open(Model(c).Path))
            {
                var representation = m.Instances.FirstOrDefault<IfcMaterialDefinitionRepresentation>();
                Assert.Same(m.Instances.FirstOrDefault<IfcMaterial>(), representation.RepresentedMaterial);
                // The colour reaches the material through a material definition representation
                // holding one styled representation in the "Model" context.
                var styled = (IfcStyledRepresentation)representation.Representations.Single();
                Assert.Equal("Model", (string)styled.ContextOfItems.ContextType);
                var style = (IfcSurfaceStyle)((IfcStyledItem)styled.Items.Single()).Styles.Single();
                Assert.Equal(("Concrete grey", IfcSurfaceSide.BOTH), ((string)style.Name, style.Side));
                var shading = (IfcSurfaceStyleShading)style.Styles.Single();
                // Each channel is scaled to 0..1 by dividing by 255, so 200 becomes about 0.784.
                Assert.Equal(new[] { 200 / 255.0, 100 / 255.0, 0 }, new double[] { shading.SurfaceColour.Red, shading.SurfaceColour.Green, shading.SurfaceColour.Blue });
                // Transparency is 1 - alpha/255: 1 - 51/255 = 0.8, compared to nine decimal
                // places.
                Assert.Equal(0.8, shading.Transparency.Value, 9);
            }
        }

        /// <summary>
        /// Reads the GlobalId of the one bridge in the file the component wrote last. The using
        /// block closes the store before returning.
        /// </summary>
        private static string BridgeId(GH_Component bridge)
        {
            using (var m = IfcStore.Open(Model(bridge).Path))
                return m.Instances.OfType<IfcBridge>().Single().GlobalId;
        }

        [Fact]
        public void RefreshIfcButtonSolvesAgainAndRewritesTheFile()
        {
            var c = Bridge();
            // Taken before the click so the two ids can be compared.
            string before = BridgeId(c);
            Assert.Equal(GH_ObjectResponse.Handled, Host.ClickButton(c));
            // A different GlobalId after the click shows that the file was rewritten with newly
            // created entities, not left as it was.
            Assert.NotEqual(before, BridgeId(c));
        }

        [Fact]
        public void BridgeAndRoadRejectNonStandardTypesAndMalformedParts()
        {
            // The bridge type is matched exactly, so lower-case "girder" is refused even though
            // GIRDER is valid.
            Assert.Equal(new[] { "Error: The type 'girder' of the Bridge is not a standard type. Please check the input description." }, Messages(Bridge("girder")));
            // Part types are upper-cased before the check: "beam" is reported as BEAM, while
            // "deck" was accepted as DECK.
            Assert.Equal(new[] { "Error: The type 'BEAM' of the Bridge Part is not a standard type. Please check the input description." }, Messages(Bridge(parts: "Deck, beam")));
            // A part needs exactly the two fields "name, type". "Deck" has one, and "Lane 1,
            // TRAFFICLANE, 2" below has three.
            Assert.Equal(new[] { "Error: Bridge Parts are not in the correct format ('name, type'). Please check the input description." }, Messages(Bridge(parts: "Deck")));
            Assert.Equal(new[] { "Error: The type 'LANE' of the Road Part is not a standard type. Please check the input description." }, Messages(Road(Editor, "Lane 1, lane")));
            Assert.Equal(new[] { "Error: Road Parts are not in the correct format ('name, type'). Please check the input description." }, Messages(Road(Editor, "Lane 1, TRAFFICLANE, 2")));
            // None of the refused bridge runs created the bridge file.
            Assert.False(File.Exists(Path.Combine(dir, "footbridge.ifc")));
        }

        [Fact]
        public void EditorTextMustHoldNameLastNameAndOrganization()
        {
            const string error = "Error: Editor info is not in the correct format, please read input description";
            Assert.Equal(new[] { error }, Messages(Bridge(editor: "Ada Lovelace")));
            Assert.Equal(new[] { error }, Messages(Building("Ada Lovelace")));
            // Road reports the same rule with different wording than Bridge, Building and
            // OpenModel.
            Assert.Equal(new[] { "Error: Editor info is not in the correct format ('name, last name, organization'). Please read the input description." }, Messages(Road("Ada, Lovelace")));
            string path = Model(Building()).Path;
            // OpenModel also checks its Editor input before copying the file.
            Assert.Equal(new[] { error }, Messages(Run("OpenModel", ("File Path", path), ("NewFileName", "copy"), ("NewFilePath", dir), ("Editor", "Ada"))));
        }

        [Fact]
        public void BuildingChecksItsStoreysAndFolderAndOpenModelItsFiles()
        {
            const string storeyError = "Error: Storey input list is not in the correct format, please read input description";
            // In order: the elevation is missing, "0,5" makes three fields (a decimal comma is not
            // read as part of the number), and the elevation is not a number.
            foreach (var storey in new[] { "Ground", "Ground,0,5", "Ground,level" })
                Assert.Equal(new[] { storeyError }, Messages(Building(Editor, null, storey)));
            // The target folder must already exist; it is not created.
            Assert.Equal(new[] { "Error: The path does not exist" }, Messages(Building(Editor, Path.Combine(dir, "missing"))));

            string path = Model(Building()).Path;
            GH_Component Open(string file, string name, string folder) => Run("OpenModel", ("File Path", file), ("NewFileName", name), ("NewFilePath", folder), ("Editor", Editor));
            Assert.Equal(new[] { "Error: The file does not exist" }, Messages(Open(Path.Combine(dir, "missing.ifc"), "copy", dir)));
            Assert.Equal(new[] { "Error: The path does not exist" }, Messages(Open(path, "copy", Path.Combine(dir, "missing"))));
            // Name "house" in dir resolves to the source file itself, which is refused.
            Assert.Equal(new[] { "Error: New file name and path is the same as the existing file" }, Messages(Open(path, "house", dir)));
        }

        [Fact]
        public void MaterialChecksItsCategoryAndPropertiesAndWarnsOnOddOnes()
        {
            var model = Model(Bridge());
            // "timber" is not an accepted category, while "Steel" in a later run is accepted
            // despite its capital letter.
            Assert.Equal(new[] { "Error: The category of the material is not a standard type, please read input description" }, Messages(Material(model, "timber")));
            Assert.Equal(new[] { "Error: Property 'Density' is not a standard type, please read input description" },
                Messages(Material(model, names: L("Density"), values: L(2400.0))));
            // Four default names against one value fail the pairing check.
            Assert.Equal(new[] { "Error: Properties names and values must have the same number of items" }, Messages(Material(model, values: L(30.0))));
            // Warnings come from pairing a property with the category, and unlike errors they do
            // not stop the material from being written.
            Assert.Equal(new[] { "Warning: YieldStress is typically not used for concrete materials. Consider using CompressiveStrength instead." },
                Messages(Material(model, names: L("YieldStress"), values: L(500.0))));
            Assert.Equal(new[] { "Warning: For steel materials, UltimateStress is more commonly used than CompressiveStrength.", "Warning: MaxAggregateSize is only applicable to concrete materials, not steel." },
                Messages(Material(model, "Steel", L("CompressiveStrength", "MaxAggregateSize"), L(355, 0.02))));
            var twoNames = Run("Models.Material", ("IfcBIM", model), ("Name", L("C30/37", "C40/50")), ("Description", "d"), ("Category", "concrete"),
                ("Properties Names", L("PoissonRatio")), ("Properties Values", L(0.2)));
            // A list of two names for Name is refused. Contains is used because more messages may
            // come along with it.
            Assert.Contains("Error: Name must be a single item, check your inputs.", Messages(twoNames));
            // the two warned runs wrote their material, the refused ones none
            using (var m = IfcStore.Open(model.Path))
                Assert.Equal(2, m.Instances.OfType<IfcMaterial>().Count());
        }

        [Fact]
        public void SiteChecksLatitudeLongitudeAndElevation()
        {
            var model = Model(Building());
            // A blank latitude counts as empty.
            Assert.Equal(new[] { "Error: Latitude is empty, please read input description" }, Messages(Site(model, " ")));
            // Only three parts, where four are needed.
            Assert.Equal(new[] { "Error: Latitude is not in the correct format, please read input description" }, Messages(Site(model, "41.53.30")));
            Assert.Equal(new[] { "Error: Longitude is not in the correct format, please read input description" }, Messages(Site(model, longitude: "87.35.40.x")));
            Assert.Equal(new[] { "Error: Latitude degrees must be between -90 and 90" }, Messages(Site(model, "91.0.0.0")));
            Assert.Equal(new[] { "Error: Longitude degrees must be between -180 and 180" }, Messages(Site(model, longitude: "-181.0.0.0")));
            // 9000 is above the upper limit of 8850.
            Assert.Equal(new[] { "Error: Datum elevation must be between -11000 and 8850" }, Messages(Site(model, elevation: 9000)));
            // All refused runs leave the building file without any site.
            using (var m = IfcStore.Open(model.Path))
                Assert.Empty(m.Instances.OfType<IfcSite>());
        }

        [Fact]
        public void PropertySetAndColorStyleCheckEntitiesValuesAndColours()
        {
            var model = Model(Material(Model(Building())));
            const string missing = "Error: Entity Roof do not exist in the IFC file, please check its GlobalIDs or Name input";
            // "Ground" exists but "Roof" does not. The one missing entity refuses the whole run.
            Assert.Equal(new[] { missing }, Messages(PropertySet(model, L("Ground", "Roof"))));
            Assert.Equal(new[] { missing }, Messages(ColorStyle(model, Color.FromArgb(255, 1, 2, 3), "Roof")));
            // Mixing names here means naming a storey and a material in one list. In
            // PropertySetGivesTypedValuesToSpatialObjectsAndToMaterials, a storey name together
            // with a storey GlobalId is accepted.
            Assert.Equal(new[] { "Error: Please use GlobalIDs or Names, do not mix them in the entities input" }, Messages(PropertySet(model, L("Ground", "C30/37"))));
            // Color.Empty has all channels at zero and no known name, and it is refused as input.
            Assert.Equal(new[] { "Error: Invalid color input" }, Messages(ColorStyle(model, Color.Empty, "C30/37")));

            // One value against four names and four types.
            Assert.Equal(new[] { "Error: All SingleProperties list inputs must have the same number of items" },
                Messages(PropertySet(model, L("Ground"), values: L("x"))));
            // IfcLabel is not among the accepted property types, although IfcText is.
            Assert.Equal(new[] { "Error: Property Type'IfcLabel' is not a standard type, please read input description" },
                Messages(PropertySet(model, L("Ground"), L("IfcLabel", "IfcInteger", "IfcReal", "IfcPositiveLengthMeasure"))));
            // Each entry puts one bad value into its own slot (Year at 1, Rating at 2, Span at 3).
            // The type at that slot picks the expected reason, such as "-12" failing the
            // positive-length check.
            var wrong = new[] { ("Year", "2024.5", "must be a valid integer"), ("Rating", "high", "must be a valid numeric value"), ("Span", "-12", "must be a positive number (greater than 0)") };
            foreach (var (name, value, reason) in wrong)
            {
                var values = L("A. Lovelace", "2024", "4.5", "12.5");
                values[name == "Year" ? 1 : name == "Rating" ? 2 : 3] = value;
                var type = name == "Year" ? "IfcInteger" : name == "Rating" ? "IfcReal" : "IfcPositiveLengthMeasure";
                Assert.Equal(new[] { $"Error: Property '{name}' with value '{value}' cannot be parsed as type '{type}': {reason}" },
                    Messages(PropertySet(model, L("Ground"), values: values)));
            }
            // None of the refused runs left a property set in the file.
            using (var m = IfcStore.Open(model.Path))
                Assert.Empty(m.Instances.OfType<IfcPropertySet>());
        }
    }
}
