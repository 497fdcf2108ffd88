/*
 * Builds an IFC 4x3 bridge model as a Grasshopper component and saves it to disk. The solve step
 * reads seven text inputs, checks the bridge type, the "name, type" part entries and the
 * three-field editor string, and stops with an error message at the first input that fails. Inside
 * one transaction on a new IfcStore, InitializeProject creates the project, its units and its
 * representation contexts. CreateBridge then hangs the bridge under that project, and AddParts
 * hangs each part under the bridge. After the commit, the header is applied and the file is
 * written, and the component outputs an IfcBIM wrapper that points at the saved file.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters.Hints;
using System;
using Rhino.Geometry;
using System.Windows;
using System.IO;
using Xbim.Common.Geometry;
using IfcBIMmodel;
using Xbim.Ifc;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Xbim.Common;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Common.Step21;
using MatchFEM.Licensing;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.ProductExtension;

namespace Models
{
    /// <summary>
    /// Grasshopper component whose solve step goes through the MatchFEMBaseComponent override
    /// SolveMatchFEMInstance rather than SolveInstance directly.
    /// </summary>
    public class Bridge : MatchFEMBaseComponent
    {
        /// <summary>
        /// The arguments are the display name, nickname, description, tab and panel under which the
        /// component appears on the Grasshopper toolbar.
        /// </summary>
        public Bridge() : base("Bridge", "IfcBridge", "Create an IFC bridge model and define its parameters (name, type,...)", "MatchFEM", "01 MatchModels")
        {
        }
        /// <summary>
        /// Swaps the default component attributes for RoadComponentAttributes, which decides how
        /// the component is drawn and handled on the canvas.
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new RoadComponentAttributes(this);
        }
        /// <summary>
        /// The seven inputs are registered in a fixed order, and SolveMatchFEMInstance reads them
        /// back by index 0 to 6, so inserting or reordering a parameter here shifts every index
        /// used there.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // All inputs except BridgeParts are single items; BridgeParts is a list, one "name,
            // type" string per part.
            pManager.AddTextParameter("ProjectName", "PN", "Name of the Project", GH_ParamAccess.item);
            pManager.AddTextParameter("Bridge", "B", "Name of the bridge", GH_ParamAccess.item);
            pManager.AddTextParameter("BridgeType", "BT", "Type of the bridge (" +
                "ARCHED, " +
                "CABLE_STAYED, " +
                "CANTILEVER, " +
                "CULVERT, " +
                "FRAMEWORK, " +
                "GIRDER, " +
                "SUSPENSION, " +
                "TRUSS, " +
                "USERDEFINED:DEFINITION, " +
                "NOTDEFINED)", GH_ParamAccess.item);
            // Each list entry must contain exactly one comma, and a user-defined part type must be
            // written as "USERDEFINED:" followed by its own label.
            pManager.AddTextParameter("BridgeParts", "BP", "Bridge Parts as list (name, type). Types(" +
                "ABUTMENT, " +
                "DECK, " +
                "DECK_SEGMENT, " +
                "FOUNDATION, " +
                "PIER, " +
                "PIER_SEGMENT, " +
                "PYLON, " +
                "SUBSTRUCTURE, " +
                "SUPERSTRUCTURE, " +
                "SURFACESTRUCTURE, " +
                "USERDEFINED, " +
                "NOTDEFINED)", GH_ParamAccess.list);
            pManager.AddTextParameter("FileName", "FN", "Name of the File", GH_ParamAccess.item);
            pManager.AddTextParameter("FilePath", "Fp", "File Path to save the model", GH_ParamAccess.item);
            // Expected as "given name, family name, organisation"; the solve step maps the fields
            // in that order.
            pManager.AddTextParameter("Editor", "E", "Editors info (name,last name,organization)", GH_ParamAccess.item);
        }

        /// <summary>
        /// The single output carries the IfcBIM object built from the saved file, not the in-memory
        /// store.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
        }
        /// <summary>
        /// Validates every input before any IFC entity is created, so a rejected input leaves no
        /// model and no file behind.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // These defaults are only placeholders; when a GetData call fails the method returns
            // at once, so no default ever reaches the model.
            string projectName = "ProjectName";
            string bridgeName = "BridgeName";
            string bridgeType = "BridgeType";
            List<string> bridgeParts = new List<string>();
            string fileName = "FileName";
            string filePath = "FilePath";
            string editor = null;
            // Each read returns early on a missing input, which leaves the output empty for this
            // solve.
            if (!DA.GetData(0, ref projectName)) return;
            if (!DA.GetData(1, ref bridgeName)) return;
            if (!DA.GetData(2, ref bridgeType)) return;
            if (!DA.GetDataList(3, bridgeParts)) return;
            if (!DA.GetData(4, ref fileName)) return;
            if (!DA.GetData(5, ref filePath)) return;
            if (!DA.GetData(6, ref editor)) return;

            // The bridge type is compared case-sensitively: "GIRDER" passes, while "girder" is
            // rejected because this value is not upper-cased, unlike part types.
            var validBridgeTypes = new List<string>
            {
                "ARCHED",
                "CABLE_STAYED",
                "CANTILEVER",
                "CULVERT",
                "FRAMEWORK",
                "GIRDER",
                "SUSPENSION",
                "TRUSS",
                "NOTDEFINED"
            };

            // Accepts either an exact name from the list or any string starting with
            // "USERDEFINED:"; for example, "USERDEFINED:Footbridge" passes and later becomes the
            // ObjectType "Footbridge".
            if (!validBridgeTypes.Contains(bridgeType) && !bridgeType.StartsWith("USERDEFINED:"))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The type '{bridgeType}' of the Bridge is not a standard type. Please check the input description.");
                return;
            }


            // Allowed part types; these match the case labels of the part switch in AddParts one
            // for one.
            var validBridgePartTypes = new List<string>
            {
                "ABUTMENT",
                "DECK",
                "DECK_SEGMENT",
                "FOUNDATION",
                "PIER",
                "PIER_SEGMENT",
                "PYLON",
                "SUBSTRUCTURE",
                "SUPERSTRUCTURE",
                "SURFACESTRUCTURE",
                "NOTDEFINED"
            };

            // Two parallel lists filled at the same index, names and types, which AddParts later
            // reads pairwise.
            List<string> validatedBridgeParts = new List<string>();
            List<string> partTypes = new List<string>();
            foreach (string bridgePart in bridgeParts)
            {
                // A name that itself contains a comma yields three pieces and is rejected, so part
                // names cannot contain commas.
                var components = bridgePart.Split(',');
                if (components.Length == 2)
                {
                    validatedBridgeParts.Add(components[0].Trim());
                    // The type is trimmed and upper-cased before checking, so " pier" is accepted
                    // as "PIER" while the name keeps its original case.
                    string partType = components[1].Trim().ToUpper();

                    // One bad entry aborts the whole solve, even when earlier entries were valid.
                    if (!validBridgePartTypes.Contains(partType) && !partType.StartsWith("USERDEFINED:"))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The type '{partType}' of the Bridge Part is not a standard type. Please check the input description.");
                        return;
                    }
                    partTypes.Add(partType);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Bridge Parts are not in the correct format ('name, type'). Please check the input description.");
                    return;
                }
            }
            // The editor string is split on commas and must give exactly three fields, for example
            // "Ada, Smith, Acme" gives given name Ada, family name Smith and organisation Acme.
            string[] editorInfo = editor.Split(',');
            string editorFamilyName;
            string editorGivenName;
            string editorOrganisationName;
            // Field 0 goes to the given name and field 1 to the family name, so the input order is
            // given name first.
            if (editorInfo.Length == 3)
            {
                editorFamilyName = editorInfo[1].Trim();
                editorGivenName = editorInfo[0].Trim();
                editorOrganisationName = editorInfo[2].Trim();
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Editor info is not in the correct format, please read input description");
                return;
            }

            // These credentials are passed to IfcStore.Create for the model's ownership data and
            // reused for the IfcBIM output wrapper.
            var credentials = new XbimEditorCredentials
            {

                ApplicationDevelopersName = "Sample Developer",
                ApplicationFullName = "IfcFEM",
                ApplicationIdentifier = "IfcToFEM",
                ApplicationVersion = "1.0",
                EditorsFamilyName = editorFamilyName,
                EditorsGivenName = editorGivenName,
                EditorsOrganisationName = editorOrganisationName

            };
            // Path.Combine returns fileName unchanged when it is already a rooted path; the
            // combined path then goes through IfcOwnershipUtils.WithIfcExtension and is used for
            // both the header and the save.
            string ifcFilePath = Path.Combine(filePath, fileName);
            ifcFilePath = IfcOwnershipUtils.WithIfcExtension(ifcFilePath);
            // Creates an empty IFC 4x3 store backed by an Esent database; disposing it at the end
            // of the using block releases the store after the file has been written.
            using (var model = IfcStore.Create(credentials, XbimSchemaVersion.Ifc4x3, Xbim.IO.XbimStoreType.EsentDatabase))
            {
                using (var txn = model.BeginTransaction("Creating content"))
                {

                    // The order matters: the project must exist before the bridge is aggregated
                    // under it, and the bridge before its parts are aggregated under it.
                    var project = InitializeProject(model, projectName);
                    var bridge = CreateBridge(model, project, bridgeName, bridgeType);
                    AddParts(model, validatedBridgeParts, partTypes, bridge);
                    IfcOwnershipUtils.ApplyMatchFemApplication(model);

                    // Entity creation happens only inside the transaction, and the header and save
                    // below run only after this commit.
                    txn.Commit();

                }

                // The file has to be written before IfcBIM is built, because the wrapper is given
                // the file path rather than the live model.
                IfcOwnershipUtils.ApplyHeader(model, ifcFilePath);
                model.SaveAs(ifcFilePath, Xbim.IO.StorageType.Ifc);

                // The output is the file-based IfcBIM built from the path just saved.
                var ifcModel = new IfcBIM(ifcFilePath, credentials);
                DA.SetData(0, ifcModel);
            }


        }
        /// <summary>
        /// Creates the bridge entity, sets its predefined type, places it at the origin, and links
        /// it to the project through an IfcRelAggregates named "Project: " plus the bridge name.
        /// </summary>
        private static Xbim.Ifc4x3.ProductExtension.IfcBridge CreateBridge(Xbim.Ifc.IfcStore model, Xbim.Ifc4x3.Kernel.IfcProject project, string name, string type)
        {
            var bridge = model.Instances.New<Xbim.Ifc4x3.ProductExtension.IfcBridge>(b => b.Name = name);

            // For "USERDEFINED:Footbridge", the enum becomes USERDEFINED and the text after the
            // twelve-character prefix, "Footbridge", goes into ObjectType.
            if (type.StartsWith("USERDEFINED:"))
            {
                bridge.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgeTypeEnum.USERDEFINED;
                // The prefix length is computed from the literal itself, so the label starts right
                // after the colon.
                string userType = type.Substring("USERDEFINED:".Length);
                bridge.ObjectType = userType;
            }
            else
            {
                // The switch has no default case; the input checks in the solve step only let
                // through the listed names, each of which has a case here.
                switch (type)
                {
                    case "ARCHED":
                        bridge.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgeTypeEnum.ARCHED;
                        break;
                    case "CABLE_STAYED":
                        bridge.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgeTypeEnum.CABLE_STAYED;
                        break;
                    case "CANTILEVER":
                        bridge.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgeTypeEnum.CANTILEVER;
                        break;
                    case "CULVERT":
                        bridge.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgeTypeEnum.CULVERT;
                        break;
                    case "FRAMEWORK":
                        bridge.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgeTypeEnum.FRAMEWORK;
                        break;
                    case "GIRDER":
                        bridge.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgeTypeEnum.GIRDER;
                        break;
                    case "SUSPENSION":
                        bridge.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgeTypeEnum.SUSPENSION;
                        break;
                    case "TRUSS":
                        bridge.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgeTypeEnum.TRUSS;
                        break;
                    case "NOTDEFINED":
                        bridge.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgeTypeEnum.NOTDEFINED;
                        break;
                }
            }
            // ELEMENT is the composition type for the bridge as a whole.
            bridge.CompositionType = Xbim.Ifc4x3.ProductExtension.IfcElementCompositionEnum.ELEMENT;

            // An identity placement: origin point, Z axis (0,0,1) up, and X reference direction
            // (1,0,0). The bridge therefore sits at the world origin with no rotation.
            var localPlacement = model.Instances.New<IfcAxis2Placement3D>(a =>
            {
                a.Location = model.Instances.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                a.Axis = model.Instances.New<IfcDirection>(p => p.SetXYZ(0, 0, 1));
                a.RefDirection = model.Instances.New<IfcDirection>(p => p.SetXYZ(1, 0, 0));
            });

            var ifcObjectPlacement = model.Instances.New<IfcLocalPlacement>();
            ifcObjectPlacement.RelativePlacement = localPlacement;

            bridge.ObjectPlacement = ifcObjectPlacement;

            // The relation name carries the prefix "Project: "; AddParts looks for a different
            // prefix, "Bridge: ", so it never picks this relation up.
            var projectSpatialInformation = model.Instances.New<IfcRelAggregates>();
            projectSpatialInformation.Name = "Project: " + name;
            projectSpatialInformation.RelatingObject = project;
            projectSpatialInformation.RelatedObjects.Add(bridge);

            return bridge;
        }
        /// <summary>
        /// Index i of Parts and of Types describe the same part, so both lists must have the same
        /// length; the solve step fills them together in one loop.
        /// </summary>
        public List<IfcBridgePart> AddParts(IfcStore model, List<string> Parts, List<string> Types, IfcBridge bridge)
        {
            List<IfcBridgePart> bridgeParts = new List<IfcBridgePart>();
            // Each pass creates one IfcBridgePart, sets its type the same way CreateBridge does,
            // and adds it under the bridge.
            for (int i = 0; i < Parts.Count; i++)
            {
                // The lambda reads Parts[i] while the loop variable still holds the current index,
                // because the initialiser runs inside New.
                var part = model.Instances.New<IfcBridgePart>(b => b.Name = Parts[i]);
                string partType = Types[i];
                if (partType.StartsWith("USERDEFINED:"))
                {
                    part.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgePartTypeEnum.USERDEFINED;
                    string userType = partType.Substring("USERDEFINED:".Length);
                    part.ObjectType = userType;
                }
                else
                {
                    // Types[i] is already upper-cased and validated, so every value that reaches
                    // this point matches one of the cases.
                    switch (Types[i])
                    {
                        case "ABUTMENT":
                            part.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgePartTypeEnum.ABUTMENT;
                            break;
                        case "DECK":
                            part.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgePartTypeEnum.DECK;
                            break;
                        case "DECK_SEGMENT":
                            part.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgePartTypeEnum.DECK_SEGMENT;
                            break;
                        case "FOUNDATION":
                            part.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgePartTypeEnum.FOUNDATION;
                            break;
                        case "PIER":
                            part.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgePartTypeEnum.PIER;
                            break;
                        case "PIER_SEGMENT":
                            part.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgePartTypeEnum.PIER_SEGMENT;
                            break;
                        case "PYLON":
                            part.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgePartTypeEnum.PYLON;
                            break;
                        case "SUBSTRUCTURE":
                            part.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgePartTypeEnum.SUBSTRUCTURE;
                            break;
                        case "SUPERSTRUCTURE":
                            part.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgePartTypeEnum.SUPERSTRUCTURE;
                            break;
                        case "SURFACESTRUCTURE":
                            part.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgePartTypeEnum.SURFACESTRUCTURE;
                            break;
                        case "NOTDEFINED":
                            part.PredefinedType = Xbim.Ifc4x3.ProductExtension.IfcBridgePartTypeEnum.NOTDEFINED;
                            break;
                    }
                }


                // The first part creates the "Bridge: " aggregation and later parts find it and
                // append to it, so all parts share one relation whose RelatingObject is the
                // bridge.
                var projectSpatialInformation = model.Instances.Where<IfcRelAggregates>(d => d.Name == "Bridge: " + bridge.Name).FirstOrDefault();
                if (projectSpatialInformation == null)
                {
                    projectSpatialInformation = model.Instances.New<IfcRelAggregates>();
                    projectSpatialInformation.Name = "Bridge: " + bridge.Name;
                    projectSpatialInformation.RelatingObject = bridge;
                    projectSpatialInformation.RelatedObjects.Add(part);
                }
                else
                {
                    projectSpatialInformation.RelatedObjects.Add(part);
                }

                // Creates one containment relation per part, named after the part, with the part
                // itself set as the relating structure.
                var containmentRel = model.Instances.New<IfcRelContainedInSpatialStructure>();
                containmentRel.Name = part.Name;
                containmentRel.RelatingStructure = part;
                bridgeParts.Add(part);
            }
            return bridgeParts;
        }
        /// <summary>
        /// Creates the project, assigns SI units with kilo and mega prefixes for mass, force and
        /// pressure, and adds a 3D model context, a Body subcontext and a 2D plan context.
        /// </summary>
        private static Xbim.Ifc4x3.Kernel.IfcProject InitializeProject(Xbim.Common.IModel model, string projectName)
        {
            var instances = model.Instances;

            var project = instances.New<Xbim.Ifc4x3.Kernel.IfcProject>(p => p.Name = projectName);
            // Base units are metre, square metre, cubic metre, radian, kilogram (GRAM with the
            // KILO prefix), degree Celsius, kilonewton and megapascal.
            var metre = instances.New<Xbim.Ifc4x3.MeasureResource.IfcSIUnit>(u =>
            {
                u.UnitType = Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.LENGTHUNIT;
                u.Name = Xbim.Ifc4x3.MeasureResource.IfcSIUnitName.METRE;
            });
            var squareMetre = instances.New<Xbim.Ifc4x3.MeasureResource.IfcSIUnit>(u =>
            {
                u.UnitType = Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.AREAUNIT;
                u.Name = Xbim.Ifc4x3.MeasureResource.IfcSIUnitName.SQUARE_METRE;
            });
            var cubicMetre = instances.New<Xbim.Ifc4x3.MeasureResource.IfcSIUnit>(u =>
            {
                u.UnitType = Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.VOLUMEUNIT;
                u.Name = Xbim.Ifc4x3.MeasureResource.IfcSIUnitName.CUBIC_METRE;
            });
            var radian = instances.New<Xbim.Ifc4x3.MeasureResource.IfcSIUnit>(u =>
            {
                u.UnitType = Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.PLANEANGLEUNIT;
                u.Name = Xbim.Ifc4x3.MeasureResource.IfcSIUnitName.RADIAN;
            });
            // Mass is expressed as GRAM with the KILO prefix, which is how a kilogram is written
            // as an SI unit here.
            var kilogram = instances.New<Xbim.Ifc4x3.MeasureResource.IfcSIUnit>(u =>
            {
                u.UnitType = Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.MASSUNIT;
                u.Prefix = Xbim.Ifc4x3.MeasureResource.IfcSIPrefix.KILO;
                u.Name = Xbim.Ifc4x3.MeasureResource.IfcSIUnitName.GRAM;
            });
            var celsius = instances.New<Xbim.Ifc4x3.MeasureResource.IfcSIUnit>(u =>
            {
                u.UnitType = Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT;
                u.Name = Xbim.Ifc4x3.MeasureResource.IfcSIUnitName.DEGREE_CELSIUS;
            });
            var kiloNewton = instances.New<Xbim.Ifc4x3.MeasureResource.IfcSIUnit>(u =>
            {
                u.UnitType = Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.FORCEUNIT;
                u.Prefix = Xbim.Ifc4x3.MeasureResource.IfcSIPrefix.KILO;
                u.Name = Xbim.Ifc4x3.MeasureResource.IfcSIUnitName.NEWTON;
            });
            var megaPascal = instances.New<Xbim.Ifc4x3.MeasureResource.IfcSIUnit>(u =>
            {
                u.UnitType = Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.PRESSUREUNIT;
                u.Prefix = Xbim.Ifc4x3.MeasureResource.IfcSIPrefix.MEGA;
                u.Name = Xbim.Ifc4x3.MeasureResource.IfcSIUnitName.PASCAL;
            });
            // The unit assignment is attached to the project after the base units are added; the
            // derived units are appended afterwards to the same assignment, so they still end up
            // in it.
            var unitAssignment = instances.New<Xbim.Ifc4x3.MeasureResource.IfcUnitAssignment>();
            unitAssignment.Units.AddRange(new[] { metre, squareMetre, cubicMetre, radian, kilogram, kiloNewton, megaPascal, celsius });
            project.UnitsInContext = unitAssignment;
            // Derived units are products of powers of base units; this one is kN^1·m^-1, a force
            // per metre.
            unitAssignment.Units.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnit>(du =>
            {
                du.UnitType = Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitEnum.LINEARFORCEUNIT;
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -1;
                }));
            }));
            // Linear moment is kN^1·m^1·m^-1; the metre terms cancel in magnitude, leaving kN·m
            // per metre.
            unitAssignment.Units.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnit>(du =>
            {
                du.UnitType = Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitEnum.LINEARMOMENTUNIT;
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -1;
                }));
            }));
            // Linear stiffness uses the same elements as linear force, kN·m^-1, and only the unit
            // type tells the two apart.
            unitAssignment.Units.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnit>(du =>
            {
                du.UnitType = Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitEnum.LINEARSTIFFNESSUNIT;
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -1;
                }));
            }));
            // Rotational stiffness is kN·m·rad^-1, the moment per radian of rotation.
            unitAssignment.Units.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnit>(du =>
            {
                du.UnitType = Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitEnum.ROTATIONALSTIFFNESSUNIT;
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = radian;
                    e.Exponent = -1;
                }));
            }));
            // Planar force is kN·m^-2, force per square metre.
            unitAssignment.Units.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnit>(du =>
            {
                du.UnitType = Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitEnum.PLANARFORCEUNIT;
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kiloNewton;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -2;
                }));
            }));
            // Mass density is kg·m^-3, built on the prefixed kilogram unit.
            unitAssignment.Units.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnit>(du =>
            {
                du.UnitType = Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitEnum.MASSDENSITYUNIT;
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = kilogram;
                    e.Exponent = 1;
                }));
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = -3;
                }));
            }));
            // Section modulus is m^3 and the next unit, moment of inertia, is m^4, each with a
            // single element.
            unitAssignment.Units.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnit>(du =>
            {
                du.UnitType = Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitEnum.SECTIONMODULUSUNIT;
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = 3;
                }));
            }));
            unitAssignment.Units.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnit>(du =>
            {
                du.UnitType = Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitEnum.MOMENTOFINERTIAUNIT;
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = metre;
                    e.Exponent = 4;
                }));
            }));
            // Thermal expansion coefficient is 1/°C, a single Celsius element with exponent -1.
            unitAssignment.Units.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnit>(du =>
            {
                du.UnitType = Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitEnum.THERMALEXPANSIONCOEFFICIENTUNIT;
                du.Elements.Add(instances.New<Xbim.Ifc4x3.MeasureResource.IfcDerivedUnitElement>(e =>
                {
                    e.Unit = celsius;
                    e.Exponent = -1;
                }));
            }));

            // define a 3d model
            var modelContext = instances.New<Xbim.Ifc4x3.RepresentationResource.IfcGeometricRepresentationContext>(c =>
            {
                // The context type "Model" marks this as the 3D model context.
                c.ContextType = "Model";
                c.CoordinateSpaceDimension = 3;
                // Precision is in the project length unit, metres, so 0.00001 is 0.01 mm.
                c.Precision = 0.00001;
                c.WorldCoordinateSystem = instances.New<Xbim.Ifc4x3.GeometryResource.IfcAxis2Placement3D>(a =>
                {
                    a.Location = instances.New<Xbim.Ifc4x3.GeometryResource.IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                    a.Axis = instances.New<Xbim.Ifc4x3.GeometryResource.IfcDirection>(p => p.SetXYZ(0, 0, 1));
                    a.RefDirection = instances.New<Xbim.Ifc4x3.GeometryResource.IfcDirection>(p => p.SetXYZ(1, 0, 0));
                });
            });

            // Only the main 3D context goes into RepresentationContexts; the Body subcontext below
            // is linked to it through its ParentContext.
            project.RepresentationContexts.Add(modelContext);

            // define a 3d model subcontext
            instances.New<Xbim.Ifc4x3.RepresentationResource.IfcGeometricRepresentationSubContext>(sc =>
            {
                // "Body" with MODEL_VIEW is the subcontext for body geometry in the 3D model view.
                sc.ContextIdentifier = "Body";
                sc.ContextType = "Model";
                sc.ParentContext = modelContext;
                sc.TargetView = Xbim.Ifc4x3.RepresentationResource.IfcGeometricProjectionEnum.MODEL_VIEW;
            });

            // Define a 2d plan
            project.RepresentationContexts.Add(instances.New<Xbim.Ifc4x3.RepresentationResource.IfcGeometricRepresentationContext>(c =>
            {
                // The plan context is 2D, with origin (0,0) and X reference direction (1,0), and
                // the same precision as the model context.
                c.ContextType = "Plan";
                c.CoordinateSpaceDimension = 2;
                c.Precision = 0.00001;
                c.WorldCoordinateSystem = instances.New<Xbim.Ifc4x3.GeometryResource.IfcAxis2Placement2D>(a =>
                {
                    a.Location = instances.New<Xbim.Ifc4x3.GeometryResource.IfcCartesianPoint>(p => p.SetXY(0, 0));
                    a.RefDirection = instances.New<Xbim.Ifc4x3.GeometryResource.IfcDirection>(p => p.SetXY(1, 0));
                });
            }));
            return project;
        }
        /// <summary>
        /// The toolbar icon comes from the project's embedded resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.bridge;

        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so changing it
        /// breaks files that already contain this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("2C838B70-76ED-457E-8CAE-00BC8628E12F"); }
        }
    }
}
