/*
 * Builds a new IFC4x3 model from Grasshopper inputs, holding one project, one building and a list
 * of named storeys with elevations, then saves it as an .ifc file and outputs it as an IfcBIM
 * value. SolveMatchFEMInstance reads and checks every input first and returns with an error
 * message before any model is created. Inside one transaction it then calls InitializeProject,
 * CreateBuilding and AddStoreys in that order, because each step links to the entity returned by
 * the step before. The header is applied and the file saved only after the transaction commits.
 */
using Grasshopper.Kernel;
using Xbim.Common;
using Xbim.Ifc;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.Kernel;
using System.Drawing;
using MatchFEM.Licensing;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.IO;
using Xbim.Common.Step21;
using System.IO;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.GeometryResource;
using System;
using IfcBIMmodel;
using Rhino.Geometry;
using Models;
using Rhino.Geometry.Collections;

namespace Models
{

    public class Building : MatchFEMBaseComponent
    
    {
        /// <summary>
        /// Icon shown for the component, read from the assembly's embedded resources.
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.building;

        /// <summary>
        /// Fixed identifier that Grasshopper stores in saved definitions to find this component
        /// again, so changing it would stop existing definitions from loading it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("F3818A73-5862-4D20-9AEC-E97E33C8B4F1");

        /// <summary>
        /// Passes the display name, nickname, description, category and subcategory to the base
        /// component.
        /// </summary>
        public Building()
          : base("Building", "IfcBuilding", "Create an IFC building model and define its parameters (name, storeys,...)"
              , "MatchFEM", "01 MatchModels")
        {
            

        }

        public override void CreateAttributes()
        {
            // Replaces the default attributes with a RoadComponentAttributes instance that wraps
            // this component.
            m_attributes = new RoadComponentAttributes(this);
        }

        /// <summary>
        /// The order of registration sets the input indices 0 to 5 that SolveMatchFEMInstance reads
        /// with GetData.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("ProjectName", "PN", "Name of the Project", GH_ParamAccess.item);
            pManager.AddTextParameter("Building", "B", "Name of the building", GH_ParamAccess.item);
            // Each entry must hold exactly one comma, with the storey name before it and a number
            // after it, for example "Level 1,3.00".
            pManager.AddTextParameter("Storeys", "St", "Names and elevation of the building's storeys as a list (Level,0.00)", GH_ParamAccess.list);
            pManager.AddTextParameter("FileName", "FN", "Name of the File", GH_ParamAccess.item);
            pManager.AddTextParameter("FilePath", "Fp", "File Path to save the model", GH_ParamAccess.item);
            // Expected as three comma-separated parts, which are split and trimmed before use.
            pManager.AddTextParameter("Editor", "E", "Editors info (name,last name,organization)", GH_ParamAccess.item);
      

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output index 0, set at the end of SolveMatchFEMInstance to the IfcBIM wrapper of the
            // saved file.
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
   
        }

        /// <summary>
        /// Reads the inputs, rejects bad ones with an error message, then builds, saves and outputs
        /// the model; any early return leaves the output unset and writes no file.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            var projectName = "ProjectName";
            var buildingName = "BuildingName";
            List<string> Storeys = new List<string>();
            var fileName = "FileName";
            var filePath = "FilePath";
            var editor = (string)null;




            // Each GetData call fails when its input has no data, and the method then stops
            // quietly without adding an error message.
            if (!DA.GetData(0, ref projectName)) return;
            if (!DA.GetData(1, ref buildingName)) return;
            if (!DA.GetDataList(2, Storeys)) return;
            if (!DA.GetData(3, ref fileName)) return;
            if (!DA.GetData(4, ref filePath)) return;
            if (!DA.GetData(5, ref editor)) return;

            // Checked before any IFC content is created, so a missing folder never leaves a
            // half-built store behind.
            if (!Directory.Exists(filePath))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The path does not exist");
                return;
            }

            // Storeys Format Check 
            for (int i = 0; i < Storeys.Count; i++)
            {
                // Check each storey string is separated only by one comma 
                int indexO = Storeys[i].IndexOf(",");
                // Equal first and last comma positions together with Contains(',') mean there is
                // exactly one comma: "Level 1,3.00" passes, while "Level,1,3" and "Level 1" both
                // fail.
                int indexL = Storeys[i].LastIndexOf(",");

                // This check also guarantees that Split(',') gives exactly two parts, so the [1]
                // index below cannot go out of range.
                if (Storeys[i].Contains(',') && indexO == indexL)
                {
                    // Check the second list element is converted to a number
                    if (!double.TryParse(Storeys[i].Split(',')[1], out double level))
                    {
                        // The loop stops at the first bad entry, so later entries are not checked.
                        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Storey input list is not in the correct format, please read input description");
                        return;
                    }
                }
                else
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Storey input list is not in the correct format, please read input description");
                    return;
                }
            }

            // The result must have exactly three parts: "given, family, org" becomes "given",
            // "family" and "org" after trimming, while a value with two or four commas is
            // rejected.
            var editorInfo = editor.Split(',');

            string name,surname,company;
            // Verify correct format of editor input
            if (editorInfo.Length == 3)
            {
                name = editorInfo[0].Trim();
                surname = editorInfo[1].Trim();
                company = editorInfo[2].Trim();
            }
            else
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Editor info is not in the correct format, please read input description");
                return; 
            }


            // Main code
            XbimEditorCredentials credentials = new XbimEditorCredentials
            {
                ApplicationDevelopersName = "Alex Sample",
                ApplicationFullName = "MatchFEM",
                ApplicationIdentifier = "MatchFEM",
                ApplicationVersion = "1.0",
                EditorsFamilyName = surname,
                EditorsGivenName = name,
                EditorsOrganisationName = company
                
            };
            // The folder is already known to exist, and the combined path goes through
            // WithIfcExtension before it is used for both saving and the IfcBIM output.
            string fileDir = Path.Combine(filePath, fileName);
            fileDir = IfcOwnershipUtils.WithIfcExtension(fileDir);
            // The store is backed by an Esent database and disposed at the end of the using block,
            // after the file has been written.
            using (var model = IfcStore.Create(credentials, XbimSchemaVersion.Ifc4x3, XbimStoreType.EsentDatabase))
            {             
                // xbim only allows new entities inside an open transaction, so all three building
                // steps and the application signature run here.
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    // Create the project and set the units of measurement
                    var project = InitializeProject(model, projectName);

                    // Create a building
                    var building = CreateBuilding(model, project, buildingName);

                    // Add the storeys to the building
                    AddStoreys(model, Storeys, building);

                    // Apply MatchFEM software signature
                    IfcOwnershipUtils.ApplyMatchFemApplication(model);

                    // The commit comes before ApplyHeader and SaveAs, so the saved file holds the
                    // committed entities.
                    txn.Commit();
                }

                // Set metadata and save the model
                IfcOwnershipUtils.ApplyHeader(model, fileDir);

                // Save the model to a file
                model.SaveAs(fileDir, StorageType.Ifc);


                // Output representation
                IfcBIM modelBIM = new IfcBIM(fileDir, credentials);
                // The wrapper is built from the saved file path and the same credentials that were
                // used to create the model.
                DA.SetData(0, modelBIM);
            }
        }



        /// <summary>
        /// Create an IfcBuilding and adds it to the project
        /// </summary>
        /// <param name="model"></param>
        /// <param name="project"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static IfcBuilding CreateBuilding(IfcStore model, IfcProject project, string name)
        {
            // The building gets the name from input 1 and is linked to the project by the
            // aggregation relation at the end of this method.
            var building = model.Instances.New<IfcBuilding>(b =>
            {
                b.Name = name;
            });
            // ELEMENT marks the building as one complete unit, not as part of a complex or a
            // partial building.
            building.CompositionType = IfcElementCompositionEnum.ELEMENT;
            // Identity placement: origin at (0,0,0), Z axis up and X as the reference direction.
            var buildingPlacement = model.Instances.New<IfcAxis2Placement3D>(a =>
            {
                a.Location = model.Instances.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                a.Axis = model.Instances.New<IfcDirection>(p => p.SetXYZ(0, 0, 1));
                a.RefDirection = model.Instances.New<IfcDirection>(p => p.SetXYZ(1, 0, 0));
            });
            // No PlacementRelTo is set, so the building placement is relative to the world
            // coordinate system.
            var buildingLocalPlacement = model.Instances.New<IfcLocalPlacement>();
            buildingLocalPlacement.RelativePlacement = buildingPlacement;
            building.ObjectPlacement = buildingLocalPlacement;

            // This relation makes the building a decomposition child of the project and is the
            // only link between the two.
            var rel = model.Instances.New<IfcRelAggregates>();
            rel.Name = "Project: " + name;
            rel.RelatingObject = project;
            rel.RelatedObjects.Add(building);
            return building;
        }

        /// <summary>
        /// Add a list of storeys as IfcBuildingStorey and add them to a building
        /// </summary>
        /// <param name="model"></param>
        /// <param name="Storeys"></param>
        /// <param name="building"></param>
        /// <returns>An IfcBuildingStorey list </returns>
        public List<IfcBuildingStorey> AddStoreys(IfcStore model, List<string> Storeys, IfcBuilding building)
        {
            List<IfcBuildingStorey> ifcStoreys = new List<IfcBuildingStorey>();
            foreach (var storey in Storeys)
            {
                // Splitting "Level 1,3.00" gives the name "Level 1" and the elevation 3.0, which
                // is stored as the storey Elevation.
                string name = storey.Split(',')[0];
                double elevation = double.Parse(storey.Split(',')[1]);
                var ifcBuildingStorey = model.Instances.New<IfcBuildingStorey>(p => p.Name = name);
                ifcBuildingStorey.Elevation = elevation;

                // Find the existing IfcRelAggregates instance for the building if it exists
                var existingRelAggregates = model.Instances.FirstOrDefault<IfcRelAggregates>(d => d.Name == "Building: " + building.Name);
                if (existingRelAggregates == null)
                {
                    // Create a new IfcRelAggregates instance if it doesn't exist
                    var rel = model.Instances.New<IfcRelAggregates>();
                    rel.Name = "Building: " + building.Name;
                    rel.RelatingObject = building;
                    rel.RelatedObjects.Add(ifcBuildingStorey);
                }
                else
                {
                    // Reuse the existing IfcRelAggregates instance
                    existingRelAggregates.RelatedObjects.Add(ifcBuildingStorey);
                }

                // Relate any objects in the levels to the building storey with an inverse reference (slabs, walls, beams, columns..)
                var containsRelations = model.Instances.New<IfcRelContainedInSpatialStructure>();
                containsRelations.Name = ifcBuildingStorey.Name;
                containsRelations.RelatingStructure = ifcBuildingStorey;
                // The returned list keeps the input order; SolveMatchFEMInstance does not use the
                // returned value.
                ifcStoreys.Add(ifcBuildingStorey);
                
            }
            return ifcStoreys;
        }

        /// <summary>
        /// Creates the project with its unit assignment and its geometric representation contexts,
        /// so the project holds all the units and contexts that later geometry uses.
        /// </summary>
        private static IfcProject InitializeProject(IModel model, string projectName)
        {
            IEntityCollection collection = model.Instances;

            var project = collection.New<IfcProject>(p => p.Name = projectName);

            // Set the default units - first create case-specific base units
            IfcSIUnit metre = collection.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.LENGTHUNIT;
                u.Name = IfcSIUnitName.METRE;

            });

            IfcSIUnit meter2 = collection.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.AREAUNIT;
                u.Name = IfcSIUnitName.SQUARE_METRE;

            });

            IfcSIUnit meter3 = collection.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.VOLUMEUNIT;
                u.Name = IfcSIUnitName.CUBIC_METRE;
            });

            IfcSIUnit radian = collection.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.PLANEANGLEUNIT;
                u.Name = IfcSIUnitName.RADIAN;
            });

            IfcSIUnit kilogram = collection.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.MASSUNIT;
                u.Prefix = IfcSIPrefix.KILO;
                u.Name = IfcSIUnitName.GRAM;
            });

            IfcSIUnit celsius = collection.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT;
                u.Name = IfcSIUnitName.DEGREE_CELSIUS;
            });

            IfcSIUnit kiloNewton = collection.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.FORCEUNIT;
                u.Prefix = IfcSIPrefix.KILO;
                u.Name = IfcSIUnitName.NEWTON;
            });

            // The prefix makes this pressure unit megapascals, although the variable is named
            // pascal.
            IfcSIUnit pascal = collection.New<IfcSIUnit>(u =>
            {
                u.UnitType = IfcUnitEnum.PRESSUREUNIT;
                u.Prefix = IfcSIPrefix.MEGA;
                u.Name = IfcSIUnitName.PASCAL;
            });

            IfcUnitAssignment assignment = collection.New<IfcUnitAssignment>();
            // Eight base units go in first, and the derived units appended below refer to these
            // same instances.
            assignment.Units.AddRange(new[] { metre, meter2, meter3, radian, kilogram, kiloNewton, pascal, celsius });
            // Set the units in the project
            project.UnitsInContext = assignment;
    

            // These derived units use the base units defined above
            assignment.Units.Add(collection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.LINEARFORCEUNIT;
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1; //kN^1
                }));
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -1; // m^-1
                }));
            }));

            // Three elements are listed here: kN¹, m¹ and m⁻¹.
            assignment.Units.Add(collection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.LINEARMOMENTUNIT;
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1; //kN^1
                }));
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = 1; // m^1
                }));
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -1; // m^-1
                }));
            }));

            assignment.Units.Add(collection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.LINEARSTIFFNESSUNIT;
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
            {
                e.Unit = kiloNewton;
                e.Exponent = 1; //kN^1
            }));
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -1; // m^-1
                }));

            }));

            // The result is kN·m·rad⁻¹, which uses the radian base unit defined above.
            assignment.Units.Add(collection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.ROTATIONALSTIFFNESSUNIT;
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1; //kN^1
                }));
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = 1; // m^1
                }));
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = radian;
                    e.Exponent = -1; // rad^-1
                }));
            }));

            // The result is kN·m⁻², a force per unit area.
            assignment.Units.Add(collection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.PLANARFORCEUNIT;
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1; //kN^1
                }));
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -2; // m^-2
                }));
            }));

            // The result is kg·m⁻³, which builds on the kilogram defined as KILO plus GRAM.
            assignment.Units.Add(collection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.MASSDENSITYUNIT;
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kilogram;
                    e.Exponent = 1; // kg^1
                }));
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -3; // 1/m^3
                }));
            }));

            assignment.Units.Add(collection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.SECTIONMODULUSUNIT;
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = 3; // 1 m^3
                }));

            }));

            assignment.Units.Add(collection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.MOMENTOFINERTIAUNIT;
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = 4; // 1 m^4
                }));

            }));


            // The only element is the Celsius base unit raised to the power −1, which gives 1/°C.
            assignment.Units.Add(collection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.THERMALEXPANSIONCOEFFICIENTUNIT;
                du.Elements.Add(collection.New<IfcDerivedUnitElement>(e =>
                {
                    e.Unit = celsius;
                    e.Exponent = -1; // 1 /°C
                }));

            }));

            

            // Model for Geometry
            var modelContext = collection.New<IfcGeometricRepresentationContext>(c =>
            {
                c.ContextType = "Model";
                c.CoordinateSpaceDimension = 3;
                // The precision is in the project length unit, so 0.00001 m is 0.01 mm.
                c.Precision = 0.00001;
                c.WorldCoordinateSystem = collection.New<IfcAxis2Placement3D>(a =>
                {
                    a.Location = collection.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                    a.Axis = collection.New<IfcDirection>(p => p.SetXYZ(0, 0, 1));
                    a.RefDirection = collection.New<IfcDirection>(p => p.SetXYZ(1, 0, 0));
                });
            });
            project.RepresentationContexts.Add(modelContext);

            //sub context for 3d representation
            collection.New<IfcGeometricRepresentationSubContext>(sc =>
            {
                sc.ContextIdentifier = "Body";
                sc.ContextType = "Model";
                sc.ParentContext = modelContext;
                sc.TargetView = IfcGeometricProjectionEnum.MODEL_VIEW;
            });

            // Plan for Model drawings
            project.RepresentationContexts.Add(collection.New<IfcGeometricRepresentationContext>(c =>
            {
                c.ContextType = "Plan";
                c.CoordinateSpaceDimension = 2;
                c.Precision = 0.00001;
                c.WorldCoordinateSystem = collection.New<IfcAxis2Placement2D>(a =>
                {
                    a.Location = collection.New<IfcCartesianPoint>(p => p.SetXY(0, 0));
                    a.RefDirection = collection.New<IfcDirection>(p => p.SetXY(1, 0));
                });
            }));

            return project;
        }
    }
}
