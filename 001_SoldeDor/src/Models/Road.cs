/*
 * Turns six Grasshopper text inputs into a saved IFC 4.3 road model and outputs it as an IfcBIM
 * object. SolveMatchFEMInstance reads and checks the inputs, then opens an in-memory IfcStore and
 * one transaction. Inside it, InitializeProject builds the project with its units and
 * representation contexts, CreateRoad attaches a road under that project, and AddRoadParts hangs
 * one part per validated "name, type" entry under the road. Only after the commit are the header
 * written and the file saved, and the saved path is wrapped for the output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using IfcBIMmodel;
using MatchFEM.Licensing;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc4x3.RoadDomain;
using ICollection = System.Collections.ICollection;

namespace Models
{
    /// <summary>
    /// Grasshopper component that writes one .ifc file each time it solves, from a project name, a
    /// road name, a list of parts, a target location and editor details.
    /// </summary>
    public class Road : MatchFEMBaseComponent
    {
        /// <summary>
        /// The five strings follow Grasshopper's usual component order: name, nickname,
        /// description, category and subcategory.
        /// </summary>
        public Road() : base(
            "Road",
            "IfcRoad",
            "Create an IFC road model and define its parameters (name, parts,...)",
            "MatchFEM",
                "01 MatchModels")
        {
        }

        public override void CreateAttributes()
        {
            // Swaps the default component attributes for a RoadComponentAttributes instance bound
            // to this component.
            m_attributes = new RoadComponentAttributes(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Inputs are read back by position in SolveMatchFEMInstance, so this registration
            // order (0 to 5) and those indexes must change together.
            pManager.AddTextParameter("ProjectName", "PN", "Name of the Project", GH_ParamAccess.item);
            pManager.AddTextParameter("Road", "R", "Name of the road", GH_ParamAccess.item);
            // Each list item must be exactly one comma-separated pair. A user-defined type is
            // written as USERDEFINED: followed by its description, for example "Ramp A,
            // USERDEFINED:Slip".
            pManager.AddTextParameter(
                "RoadParts",
                "RP",
                "Road Parts as list (name, type). " +
                "Types(BICYCLECROSSING, BUS_STOP, CARRIAGEWAY, CENTRALISLAND, " +
                "CENTRALRESERVE, HARDSHOULDER, INTERSECTION, LAYBY, " +
                "PARKINGBAY, PASSINGBAY, PEDESTRIAN_CROSSING, RAILWAYCROSSING, " +
                "REFUGEISLAND, ROADSEGMENT, ROADSIDEPART, ROADWAYPLATEAU, ROUNDABOUT, " +
                "SHOULDER, SIDEWALK, SOFTSHOULDER, TOLLPLAZA, TRAFFICISLAND, TRAFFICLANE, " +
                "USERDEFINED:DEFINITION, NOTDEFINED)",
                GH_ParamAccess.list);
            pManager.AddTextParameter("FileName", "FN", "Name of the File", GH_ParamAccess.item);
            pManager.AddTextParameter("FilePath", "FP", "File Path to save the model", GH_ParamAccess.item);
            // A single string holding three comma-separated fields: given name, family name and
            // organisation.
            pManager.AddTextParameter("Editor", "E", "Editor's info (name, last name, organization)", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 carries the IfcBIM wrapper built from the file once it has been saved.
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads all inputs, validates them, then builds, saves and outputs the model. Any missing
        /// input or format error returns before a file is touched, so no partial model is written.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // These initial values are placeholders that GetData overwrites. Editor stays null
            // only on a path that has already returned, so the later Split never sees null.
            string projectName = "ProjectName";
            string roadName = "RoadName";
            List<string> roadParts = new List<string>();
            string fileName = "FileName";
            string filePath = "FilePath";
            string editor = null;

            // A false from GetData means the input has no usable value. The component then ends
            // quietly and leaves its output unset, without adding a runtime message.
            if (!DA.GetData(0, ref projectName))
            {
                return;
            }

            if (!DA.GetData(1, ref roadName))
            {
                return;
            }

            if (!DA.GetDataList(2, roadParts))
            {
                return;
            }

            if (!DA.GetData(3, ref fileName))
            {
                return;
            }

            if (!DA.GetData(4, ref filePath))
            {
                return;
            }

            if (!DA.GetData(5, ref editor))
            {
                return;
            }

            // Accepted predefined road part types. USERDEFINED is deliberately left out because it
            // is matched by its "USERDEFINED:" prefix instead.
            var standardIfcRoadPartTypeEnum = new List<string>
            {
                "BICYCLECROSSING", "BUS_STOP", "CARRIAGEWAY", "CENTRALISLAND",
                "CENTRALRESERVE", "HARDSHOULDER", "INTERSECTION", "LAYBY",
                "PARKINGBAY", "PASSINGBAY", "PEDESTRIAN_CROSSING", "RAILWAYCROSSING",
                "REFUGEISLAND", "ROADSEGMENT", "ROADSIDEPART", "ROADWAYPLATEAU", "ROUNDABOUT",
                "SHOULDER", "SIDEWALK", "SOFTSHOULDER", "TOLLPLAZA", "TRAFFICISLAND", "TRAFFICLANE",
                "NOTDEFINED"
            };
            // Parallel lists: index i of partNames and of partTypes describe the same part.
            // AddRoadParts depends on this pairing and on both lists being the same length.
            var partNames = new List<string>();
            var partTypes = new List<string>();

            foreach (string part in roadParts)
            {
                // Split(',') means neither a part name nor a user-defined description may contain
                // a comma. "A, B, C" yields three pieces and is rejected by the length check.
                string[] parts = part.Split(',');

                if (parts.Length == 2)
                {
                    partNames.Add(parts[0].Trim());
                    // The type is trimmed and upper-cased before checking. "sidewalk" becomes
                    // "SIDEWALK", and a user-defined description is upper-cased too, so
                    // "userdefined:slip" is stored as "USERDEFINED:SLIP".
                    string partType = parts[1].Trim().ToUpper();


                    // A type passes if it is in the list or carries the prefix. Anything else
                    // stops the whole solve at the first bad entry.
                    if (!standardIfcRoadPartTypeEnum.Contains(partType) && !partType.StartsWith("USERDEFINED:"))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The type '{partType}' of the Road Part is not a standard type. Please check the input description.");
                        return;
                    }

                    partTypes.Add(partType);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Road Parts are not in the correct format ('name, type'). Please check the input description.");
                    return;
                }
            }

            // Like the parts, the editor string must split into exactly three comma-separated
            // fields. Anything else is reported as an error and the solve stops.
            string[] editorParts = editor.Split(',');
            string givenName;
            string familyName;
            string organisation;

            if (editorParts.Length == 3)
            {
                givenName = editorParts[0].Trim();
                familyName = editorParts[1].Trim();
                organisation = editorParts[2].Trim();
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Editor info is not in the correct format ('name, last name, organization'). Please read the input description.");
                return;
            }

            // These credentials feed both IfcStore.Create and the IfcBIM wrapper. Only the three
            // editor fields come from the user input.
            var credentialsUser = new XbimEditorCredentials
            {
                ApplicationDevelopersName = "Alex Example",
                ApplicationFullName = "IfcFEM",
                ApplicationIdentifier = "IfcToFEM",
                ApplicationVersion = "1.0",
                EditorsFamilyName = familyName,
                EditorsGivenName = givenName,
                EditorsOrganisationName = organisation
            };
            // The name is passed through IfcOwnershipUtils.WithIfcExtension before it is joined to
            // the folder. Path.Combine supplies the directory separator when the folder string
            // lacks one.
            fileName = IfcOwnershipUtils.WithIfcExtension(fileName);
            var filePathFull = Path.Combine(filePath, fileName);

            // IfcRoad and IfcRoadPart belong to the IFC 4.3 schema, so the store is created for
            // Ifc4x3. The model exists only in memory until SaveAs writes it, and the using block
            // disposes it after the output is set.
            using (IfcStore IfcModel = IfcStore.Create(credentialsUser, XbimSchemaVersion.Ifc4x3, Xbim.IO.XbimStoreType.InMemoryModel))
            {
                // xbim only allows entity creation and edits inside an open transaction. All four
                // build steps must therefore run before Commit.
                using (var txn = IfcModel.BeginTransaction("Creating content"))
                {
                    // The project is created first because CreateRoad needs it as the parent of
                    // the road's aggregation relation.
                    IfcProject currentProject = InitializeProject(IfcModel, projectName);

                    IfcRoad IfcRoad = CreateRoad(IfcModel, currentProject, roadName);

                    // The returned list of parts is not used here. The parts stay reachable
                    // through the aggregation relation created inside AddRoadParts.
                    AddRoadParts(IfcModel, partNames, partTypes, IfcRoad);

                    IfcOwnershipUtils.ApplyMatchFemApplication(IfcModel);

                    txn.Commit();
                }

                // The header is applied after the commit and before SaveAs, so it receives the
                // final full path of the file about to be written.
                IfcOwnershipUtils.ApplyHeader(IfcModel, filePathFull);
                IfcModel.SaveAs(filePathFull);
                // The wrapper is built from the path, so it is created only after SaveAs has
                // written the file.
                IfcBIM ifcbim = new IfcBIM(filePathFull, credentialsUser);
                DA.SetData(0, ifcbim);
            }
        }

        /// <summary>
        /// Creates the road as a single element, gives it a local placement at the world origin,
        /// and aggregates it under the project.
        /// </summary>
        private static IfcRoad CreateRoad(IfcStore model, IfcProject project, string name)
        {
            // New instance of an IfcRoad
            var road = model.Instances.New<IfcRoad>(r => r.Name = name);
            // ELEMENT marks the road as one complete element rather than a complex or a partial
            // piece.
            road.CompositionType = IfcElementCompositionEnum.ELEMENT;

            // Right-handed frame at the origin: Z up as the axis and X as the reference direction.
            // The road's local axes therefore coincide with world axes.
            IfcAxis2Placement3D placement3D = model.Instances.New<IfcAxis2Placement3D>(p =>
            {
                p.Location = model.Instances.New<IfcCartesianPoint>(pt => pt.SetXYZ(0, 0, 0));
            });
            placement3D.Axis = model.Instances.New<IfcDirection>(d => d.SetXYZ(0, 0, 1));
            placement3D.RefDirection = model.Instances.New<IfcDirection>(d => d.SetXYZ(1, 0, 0));

            // IfcRelative placement to the World origin X-Y-Z (0 0 0): IfcCartesianPoint
            IfcLocalPlacement lp = model.Instances.New<IfcLocalPlacement>();
            // No PlacementRelTo is set, so this placement is relative to the world coordinate
            // system and not to another object.
            lp.RelativePlacement = placement3D;
            road.ObjectPlacement = lp;

            // The relation is named "Project: " plus the road name. For a road "R1" it reads
            // "Project: R1".
            IfcRelAggregates relAggregates = model.Instances.New<IfcRelAggregates>(rp =>
            {
                rp.Name = "Project: " + name;
                rp.RelatingObject = project;
                rp.RelatedObjects.Add(road);
            });

            return road;
        }

        /// <summary>
        /// Add road parts to the IfcRoad.
        /// </summary>
        public List<IfcRoadPart> AddRoadParts(IfcStore model, List<string> partNames, List<string> partTypes, IfcRoad road)
        {
            List<IfcRoadPart> roadParts = new List<IfcRoadPart>();

            for (int i = 0; i < partNames.Count; i++)
            {
                // New runs the initializer at once, so capturing the loop variable i in the lambda
                // reads the current index.
                var roadPart = model.Instances.New<IfcRoadPart>(rp => rp.Name = partNames[i]);

                string partType = partTypes[i];

                // "USERDEFINED:" is 12 characters, so Substring(12) keeps the text after the
                // colon. "USERDEFINED:SLIP" gives ObjectType "SLIP", and "USERDEFINED:" alone
                // gives an empty string.
                if (partType.StartsWith("USERDEFINED:"))
                {
                    roadPart.PredefinedType = IfcRoadPartTypeEnum.USERDEFINED;
                    string roadPartDescription = partType.Substring(12);
                    roadPart.ObjectType = roadPartDescription;
                }
                else
                {
                    // Maps the validated string to the enum member of the same name. A string
                    // matching no case would leave PredefinedType unset, but the caller's check
                    // only lets listed names through.
                    switch (partType)
                    {
                        case "BICYCLECROSSING":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.BICYCLECROSSING;
                            break;
                        case "BUS_STOP":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.BUS_STOP;
                            break;
                        case "CARRIAGEWAY":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.CARRIAGEWAY;
                            break;
                        case "CENTRALISLAND":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.CENTRALISLAND;
                            break;
                        case "CENTRALRESERVE":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.CENTRALRESERVE;
                            break;
                        case "HARDSHOULDER":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.HARDSHOULDER;
                            break;
                        case "INTERSECTION":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.INTERSECTION;
                            break;
                        case "LAYBY":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.LAYBY;
                            break;
                        case "PARKINGBAY":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.PARKINGBAY;
                            break;
                        case "PASSINGBAY":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.PASSINGBAY;
                            break;
                        case "PEDESTRIAN_CROSSING":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.PEDESTRIAN_CROSSING;
                            break;
                        case "RAILWAYCROSSING":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.RAILWAYCROSSING;
                            break;
                        case "REFUGEISLAND":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.REFUGEISLAND;
                            break;
                        case "ROADSEGMENT":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.ROADSEGMENT;
                            break;
                        case "ROADSIDEPART":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.ROADSIDEPART;
                            break;
                        case "ROADWAYPLATEAU":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.ROADWAYPLATEAU;
                            break;
                        case "ROUNDABOUT":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.ROUNDABOUT;
                            break;
                        case "SHOULDER":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.SHOULDER;
                            break;
                        case "SIDEWALK":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.SIDEWALK;
                            break;
                        case "SOFTSHOULDER":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.SOFTSHOULDER;
                            break;
                        case "TOLLPLAZA":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.TOLLPLAZA;
                            break;
                        case "TRAFFICISLAND":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.TRAFFICISLAND;
                            break;
                        case "TRAFFICLANE":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.TRAFFICLANE;
                            break;
                        case "NOTDEFINED":
                            roadPart.PredefinedType = IfcRoadPartTypeEnum.NOTDEFINED;
                            break;
                    }
                }
                // The road's aggregation relation is found by its name "Road: <road name>". The
                // first part creates it and every later part is appended. With parts A, B and C,
                // one relation ends up relating the road to all three.
                IfcRelAggregates rel = model.Instances.FirstOrDefault<IfcRelAggregates>(d => d.Name == $"Road: {road.Name}");
                if (rel == null)
                {
                    rel = model.Instances.New<IfcRelAggregates>(rp =>
                    {
                        rp.Name = $"Road: {road.Name}";
                        rp.RelatingObject = road;
                        rp.RelatedObjects.Add(roadPart);
                    });
                }
                else
                {
                    rel.RelatedObjects.Add(roadPart);
                }

                // Each part also gets its own spatial-containment relation, named after the part,
                // with the part as the relating structure. No elements are added to it here.
                var containmentRel = model.Instances.New<IfcRelContainedInSpatialStructure>();
                containmentRel.Name = roadPart.Name;
                containmentRel.RelatingStructure = roadPart;

                roadParts.Add(roadPart);
            }
            return roadParts;
        }

        /// <summary>
        /// Creates the project and its unit assignment: eight SI base units, nine derived units
        /// built from them, and the 3D model and 2D plan representation contexts.
        /// </summary>
        private static IfcProject InitializeProject(IModel model, string projectName)
        {
            //set up the basic units
            IEntityCollection instances = model.Instances;

            // New instance of an IfcProject
            IfcProject project = instances.New<IfcProject>(p => p.Name = projectName);

            //Mandatory for Tekla
            IfcSIUnit metre = instances.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.LENGTHUNIT;
                u.Name = IfcSIUnitName.METRE;
            });

            IfcSIUnit squareMetre = instances.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.AREAUNIT;
                u.Name = IfcSIUnitName.SQUARE_METRE;
            });

            IfcSIUnit cubicMetre = instances.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.VOLUMEUNIT;
                u.Name = IfcSIUnitName.CUBIC_METRE;
            });

            IfcSIUnit radian = instances.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.PLANEANGLEUNIT;
                u.Name = IfcSIUnitName.RADIAN;
            });

            // Mass is in kilograms, expressed as the SI gram with the KILO prefix.
            IfcSIUnit kilogram = instances.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.MASSUNIT;
                u.Prefix = IfcSIPrefix.KILO;
                u.Name = IfcSIUnitName.GRAM;
            });

            IfcSIUnit celsius = instances.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT;
                u.Name = IfcSIUnitName.DEGREE_CELSIUS;
            });

            IfcSIUnit kiloNewton = instances.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.FORCEUNIT;
                u.Prefix = IfcSIPrefix.KILO;
                u.Name = IfcSIUnitName.NEWTON;
            });

            // Despite the variable name, the MEGA prefix makes the pressure unit the megapascal.
            IfcSIUnit pascal = instances.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.PRESSUREUNIT;
                u.Prefix = IfcSIPrefix.MEGA;
                u.Name = IfcSIUnitName.PASCAL;
            });

            IfcUnitAssignment ua = instances.New<IfcUnitAssignment>();
            // The derived units below reference these instances, so they must be created first.
            // Their position within the list does not matter.
            ua.Units.AddRange(new[] { metre, squareMetre, cubicMetre, radian, kilogram, kiloNewton, pascal, celsius });
            project.UnitsInContext = ua;

            // Linear force: kN^1 · m^-1, that is kN/m.
            ua.Units.Add(instances.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.LINEARFORCEUNIT;
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -1;
                }));
            }));

            // Linear moment: kN^1 · m^1 · m^-1. The two metre elements cancel, leaving kN·m per
            // metre.
            ua.Units.Add(instances.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.LINEARMOMENTUNIT;
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -1;
                }));
            }));

            // Linear stiffness is built from the same elements as linear force, kN/m, and differs
            // only in its unit type.
            ua.Units.Add(instances.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.LINEARSTIFFNESSUNIT;
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -1;
                }));
            }));

            // Rotational stiffness: kN·m per radian, using the radian unit declared above.
            ua.Units.Add(instances.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.ROTATIONALSTIFFNESSUNIT;
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = radian;
                    e.Exponent = -1;
                }));
            }));

            // Planar force: kN · m^-2, that is kN/m².
            ua.Units.Add(instances.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.PLANARFORCEUNIT;
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -2;
                }));
            }));

            // Mass density: kg · m^-3, that is kg/m³.
            ua.Units.Add(instances.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.MASSDENSITYUNIT;
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kilogram;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -3;
                }));
            }));

            // Section modulus is m³ and moment of inertia is m⁴, each built from a single metre
            // element.
            ua.Units.Add(instances.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.SECTIONMODULUSUNIT;
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = 3;
                }));
            }));

            ua.Units.Add(instances.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.MOMENTOFINERTIAUNIT;
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = 4;
                }));
            }));

            // Thermal expansion coefficient as 1/°C, from the Celsius unit with exponent -1.
            ua.Units.Add(instances.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.THERMALEXPANSIONCOEFFICIENTUNIT;
                du.Elements.Add(instances.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = celsius;
                    e.Exponent = -1;
                }));
            }));

            //Mandatory for Tekla
            IfcGeometricRepresentationContext modelContext = instances.New<IfcGeometricRepresentationContext>(c =>
            {
                c.ContextType = "Model";
                c.CoordinateSpaceDimension = 3;
                // Precision 0.00001 is in the project length unit, which is metres here.
                c.Precision = 0.00001;
                c.WorldCoordinateSystem = instances.New<IfcAxis2Placement3D>(a =>
                {
                    a.Location = instances.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                    a.Axis = instances.New<IfcDirection>(p => p.SetXYZ(0, 0, 1));
                    a.RefDirection = instances.New<IfcDirection>(p => p.SetXYZ(1, 0, 0));
                });
            });

            //Mandatory for Tekla
            project.RepresentationContexts.Add(modelContext);
            // The Body sub-context is reached through its ParentContext link to the 3D model
            // context and is not added to the project's list itself.
            instances.New<IfcGeometricRepresentationSubContext>(sc =>
            {
                sc.ContextIdentifier = "Body";
                sc.ContextType = "Model";
                sc.ParentContext = modelContext;
                sc.TargetView = IfcGeometricProjectionEnum.MODEL_VIEW;
            });

            //Mandatory for Tekla
            project.RepresentationContexts.Add(instances.New<IfcGeometricRepresentationContext>(c =>
            {
                c.ContextType = "Plan";
                c.CoordinateSpaceDimension = 2;
                c.Precision = 0.00001;
                c.WorldCoordinateSystem = instances.New<IfcAxis2Placement2D>(a =>
                {
                    a.Location = instances.New<IfcCartesianPoint>(p => p.SetXY(0, 0));
                    a.RefDirection = instances.New<IfcDirection>(p => p.SetXY(1, 0));
                });
            }));

            return project;
        }

        /// <summary>
        /// Icon shown for the component, taken from the embedded project resources.
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.road;

        /// <summary>
        /// Grasshopper identifies a component in saved definitions by this GUID. Changing it makes
        /// existing files lose track of this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("6995B882-0BB0-44EF-9B97-5A9D287D3066");
    }
}
