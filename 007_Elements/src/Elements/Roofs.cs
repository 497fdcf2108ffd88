/*
 * Grasshopper component that adds IfcRoof elements to an IFC file on disk and passes the updated
 * model downstream. SolveTaldeLorInstance reads and checks the inputs, opens the file named by the
 * incoming IfcBIM, and checks that the material and every parent name exist. It then creates one
 * roof per body, or a single roof from all bodies, inside one transaction, and saves the file over
 * the same path. CreateRoof builds each roof's links: spatial container, shape representation,
 * placement, material, a NetVolume quantity and the predefined type. The output is a new IfcBIM
 * for that path plus the GlobalIds of the created roofs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using IfcBIMmodel;
using TaldeLor.Licensing;
using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.IO;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.GeometricModelResource;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.QuantityResource;
using Xbim.Ifc4x3.RoadDomain;
using Xbim.Ifc4x3.SharedBldgElements;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.RepresentationResource;
using System.Linq;

namespace Elements
{
    /// <summary>
    /// Grasshopper component whose solve step edits the IFC file referenced by its IfcBIM input and
    /// writes the file back to disk.
    /// </summary>
    public class Roofs : TaldeLorBaseComponent
    {

        /// <summary>
        /// Initializes a new instance of the Roofs class.
        /// </summary>
        public Roofs()
          : base("Roofs", "IfcRoofs",
              "Create IfcRoofs and define its parameters (name, section, material...)",
              "TaldeLor", "03 MatchElements")
        { }

        /// <summary>
        /// The registration order sets the indexes that SolveTaldeLorInstance reads: 0 model, 1
        /// names, 2 material, 3 parents, 4 geometries, 5 type.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            // Names and SpatialElements are parallel lists: the i-th name is placed in the i-th
            // spatial element.
            pManager.AddTextParameter("Names", "N", "Names of the roofs", GH_ParamAccess.list);
            pManager.AddTextParameter("Material", "M", "Material of the roofs", GH_ParamAccess.item);
            pManager.AddTextParameter("SpatialElements", "SE", "Storeys or Bridges Part of the roofs", GH_ParamAccess.list);
            // Items are read as Geometries and converted by CreateBodies.CreateBody; the number of
            // items decides how roofs are grouped.
            pManager.AddGenericParameter("GeometricalRep", "GP", "Geometrical representation of the roofs (Breps, AdvancedBreps, SweptSolids, SweptDisks)", GH_ParamAccess.list);
            pManager.AddTextParameter("Type", "T", "Type of the roofs (BARREL_ROOF, BUTTERFLY_ROOF, DOME_ROOF, FLAT_ROOF, " +
                "FREEFORM, GABLE_ROOF, GAMBREL_ROOF, HIPPED_GABLE_ROOF, HIP_ROOF, MANSARD_ROOF, PAVILION_ROOF, RAINBOW_ROOF, SHED_ROOF, " +
                "USERDEFINED:DEFINITION, NOTDEFINED)", GH_ParamAccess.item);
        }

        /// <summary>
        /// Output 0 is a new IfcBIM for the same path after saving; output 1 lists one GlobalId per
        /// created roof.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("GlobalIDs", "GIDs", "Global IDs of the roofs", GH_ParamAccess.list);
        }

        /// <summary>
        /// Returns early with a warning and no outputs whenever a check fails, so the file is never
        /// opened or saved on invalid input.
        /// </summary>
        protected override void SolveTaldeLorInstance(IGH_DataAccess DA)
        {

            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcBIM")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 2, "Material")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 5, "Type")) return;

            IfcBIM model = null;
            List<string> names = new List<string>();
            string Material = null;
            List<string> parents = new List<string>();
            List<Geometries> bodies = new List<Geometries>();
            string Type = null;



            if (!DA.GetData(0, ref model)) return;
            if (!DA.GetDataList(1, names)) return;
            if (!DA.GetData(2, ref Material)) return;
            if (!DA.GetDataList(3, parents)) return;
            if (!DA.GetDataList(4, bodies)) return;
            if (!DA.GetData(5, ref Type)) return;

            // Names and parents are matched by index later, so their counts must be equal.
            if (names.Count != parents.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "All list inputs must have the same number of items");
                return;
            }

            // Several names need exactly one body each; with a single name any number of bodies is
            // accepted. For example, 3 names and 2 bodies is rejected, while 1 name and 4 bodies
            // passes and builds one roof.
            if (bodies.Count != names.Count && bodies.Count != names.Count && names.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Multiple geometries can be added to an entity only for a single element");
                return;
            }

            // These strings match the IfcRoofTypeEnum branches in CreateRoof; any other value must
            // carry the USERDEFINED: prefix.
            List<string> allowedTypes = new List<string>
            {
                "BARREL_ROOF", "BUTTERFLY_ROOF", "DOME_ROOF", "FLAT_ROOF",
                "FREEFORM", "GABLE_ROOF", "GAMBREL_ROOF", "HIPPED_GABLE_ROOF", "HIP_ROOF", "MANSARD_ROOF", "PAVILION_ROOF",
                "RAINBOW_ROOF", "SHED_ROOF", "NOTDEFINED"
            };

            if (!allowedTypes.Contains(Type) && !Type.StartsWith("USERDEFINED:"))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The type of the element is not a standard type, please read input description");
                return;
            }

            // The same path is used both to open and to save the file, so the component overwrites
            // its input file in place.
            string path = model.Path;
            XbimEditorCredentials credentials = model.credentials;

            List<string> globalIDs = new List<string>();
            using (var ifcModel = IfcStore.Open(path, credentials))
            {
                // Material names are matched exactly, and the first IfcMaterial with that name is
                // enough to pass.
                var existingMaterial = ifcModel.Instances.FirstOrDefault<IfcMaterial>(d => d.Name == Material);
                if (existingMaterial == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The material does not exist in the IFC file, please check your inputs");
                    return;
                }

                // The kind of parent is chosen once for the whole file: bridge parts if any
                // IfcBridge exists, otherwise road parts if any IfcRoad exists, otherwise building
                // storeys. CreateRoof uses the same priority for placement.
                var existingBridge = ifcModel.Instances.FirstOrDefault<IfcBridge>();
                var existingRoad = ifcModel.Instances.FirstOrDefault<IfcRoad>();
                if (existingBridge != null)
                {
                    // A single unknown parent name stops the whole run before the transaction
                    // starts, so no roofs are created.
                    foreach (string parent in parents)
                    {
                        var bridgeExists = ifcModel.Instances.Where<IfcBridgePart>(d => d.Name == parent).Count() > 0;

                        if (!bridgeExists)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "One or more bridge parts do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }
                }
                else if (existingRoad != null)
                {
                    foreach (string parent in parents)
                    {
                        var roadExists = ifcModel.Instances.Where<IfcRoadPart>(d => d.Name == parent).Count() > 0;

                        if (!roadExists)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "One or more road parts do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }
                }
                else
                {
                    foreach (string parent in parents)
                    {
                        var storeyExists = ifcModel.Instances.Where<IfcBuildingStorey>(d => d.Name == parent).Count() > 0;

                        if (!storeyExists)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "One or more storeys do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }
                }


                IfcOwnershipUtils.ReuseExistingOwnerHistory(ifcModel);
                // All roofs are created in one transaction and committed together; an early exit
                // inside it would skip Commit.
                using (var txn = ifcModel.BeginTransaction("Creating content"))
                {
                    
                    // With several names, the parallel lists are walked by the body index. The
                    // count check above makes bodies.Count equal names.Count here, so each body
                    // becomes its own roof with its own volume.
                    if (names.Count > 1)
                    {
                        for (int i = 0; i < bodies.Count; i++)
                        {
                            List<IfcRepresentationItem> rep = new List<IfcRepresentationItem>();
                            var res = CreateBodies.CreateBody(ifcModel, bodies[i], names[i]);
                            rep.Add(res.body);
                            var volumeTot = res.volume;
                            var roof = CreateRoof(ifcModel, rep, names[i], Material, parents[i], Type, volumeTot);
                            globalIDs.Add(roof.GlobalId);
                        }     
                    }
                    else
                    {
                        // With one name, all bodies go into one roof's representation and their
                        // volumes are summed. For example, bodies of 1.5 and 2.0 give a NetVolume
                        // of 3.5.
                        List<IfcRepresentationItem> rep = new List<IfcRepresentationItem>();
                        var volumeTot = 0.0;
                        for (int i = 0; i < bodies.Count; i++)
                        {
                            var res = CreateBodies.CreateBody(ifcModel, bodies[i], names[0]);
                            rep.Add(res.body);
                            volumeTot += res.volume;

                        }

                        var roof = CreateRoof(ifcModel, rep, names[0], Material, parents[0], Type, volumeTot);
                        globalIDs.Add(roof.GlobalId);
                    }

                    txn.Commit();
                }

                // Saves only after the transaction is committed and while the store is still open;
                // the new IfcBIM wraps the same path and credentials.
                ifcModel.SaveAs(path, StorageType.Ifc);
                IfcBIM modelOut = new IfcBIM(path, credentials);
                DA.SetData(0, modelOut);
            }
            // Set after the store is disposed; the list holds plain strings, so it does not depend
            // on the open model.
            DA.SetDataList(1, globalIDs);
        }

        /// <summary>
        /// Creates one IfcRoof and links it to existing entities found by name. It must run inside
        /// an open transaction on the model.
        /// </summary>
        private static IfcRoof CreateRoof(IfcStore model, List<IfcRepresentationItem> bodies, string name, string material, string parent,
           string elemType, double volume)
        {
            IfcRoof roof = model.Instances.New<IfcRoof>(c =>
            {
                c.Name = name;
            });

            // Containment relies on an IfcRelContainedInSpatialStructure whose Name equals the
            // parent name, not on the spatial element itself.
            model.Instances.FirstOrDefault<IfcRelContainedInSpatialStructure>(d => d.Name == parent).RelatedElements.Add(roof);


            // A specific representation type is used only when every item has the same IFC class;
            // mixed items fall back to "Solid". On an empty list, All returns true, so "Brep" is
            // chosen.
            string representationTypeStr;
            if (bodies.All(item => item is IfcFacetedBrep))
            {
                representationTypeStr = "Brep";
            }
            else if (bodies.All(item => item is IfcExtrudedAreaSolid))
            {
                representationTypeStr = "SweptSolid";
            }
            else if (bodies.All(item => item is IfcAdvancedBrep))
            {
                representationTypeStr = "AdvancedBrep";
            }
            else if (bodies.All(item => item is IfcSweptDiskSolid))
            {
                representationTypeStr = "AdvancedSweptSolid";
            }
            else
            {
                representationTypeStr = "Solid";
            }

            var shape = model.Instances.New<IfcShapeRepresentation>();
            // Uses the first geometric representation context in the file for the body shape.
            var context = model.Instances.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
            shape.ContextOfItems = context;
            shape.RepresentationType = representationTypeStr;
            shape.RepresentationIdentifier = "Body";

            foreach (var body in bodies)
            {
                shape.Items.Add(body);
            }

            IfcProductDefinitionShape productShape = model.Instances.New<IfcProductDefinitionShape>();
            productShape.Representations.Add(shape);
            roof.Representation = productShape;

            // The roof sits at the origin of its own placement, so its geometry is read in the
            // coordinate system of the bridge, road or building placement chosen below.
            IfcLocalPlacement lp = model.Instances.New<IfcLocalPlacement>();
            IfcAxis2Placement3D ax = model.Instances.New<IfcAxis2Placement3D>();
            IfcCartesianPoint pnt = model.Instances.New<IfcCartesianPoint>();
            pnt.SetXYZ(0, 0, 0);
            ax.Location = pnt;

            // Follows the same bridge, then road, then building priority as the parent check in
            // SolveTaldeLorInstance.
            var existingBridge = model.Instances.FirstOrDefault<IfcBridge>();
            var existingRoad = model.Instances.FirstOrDefault<IfcRoad>();
            if (existingBridge != null)
            {
                lp.PlacementRelTo = existingBridge.ObjectPlacement;
            }
            else if (existingRoad != null)
            {
                lp.PlacementRelTo = existingRoad.ObjectPlacement;
            }
            else
            {
                lp.PlacementRelTo = model.Instances.FirstOrDefault<IfcBuilding>().ObjectPlacement;
            }
               
            lp.RelativePlacement = ax;
            roof.ObjectPlacement = lp;

            // The roof is attached to an IfcRelAssociatesMaterial whose Name equals the material
            // input, so several roofs can share one relationship.
            model.Instances.FirstOrDefault<IfcRelAssociatesMaterial>(d => d.Name == material).RelatedObjects.Add(roof);

            // The summed or single-body volume is stored as NetVolume in a "BaseQuantities" set,
            // with the file's first cubic-metre SI unit.
            var quantity = model.Instances.New<IfcQuantityVolume>();
            quantity.Name = "NetVolume";
            quantity.VolumeValue = volume;
            quantity.Unit = model.Instances.FirstOrDefault<IfcSIUnit>(d => d.Name == IfcSIUnitName.CUBIC_METRE);
            var baseQuantity = model.Instances.New<IfcElementQuantity>();
            baseQuantity.Quantities.Add(quantity);
            baseQuantity.Name = "BaseQuantities";

            // Each roof gets its own IfcRelDefinesByProperties and IfcElementQuantity; quantity
            // sets are not shared between roofs.
            var definesByProperties = model.Instances.New<IfcRelDefinesByProperties>(); // Set realtionship between declarable object and quantiy
            definesByProperties.RelatedObjects.Add(roof);
            definesByProperties.RelatingPropertyDefinition = baseQuantity;

            // BARREL_ROOF is only a starting value. Input validation means one of the branches
            // below always replaces it.
            IfcRoofTypeEnum predefinedType = IfcRoofTypeEnum.BARREL_ROOF;
            if (elemType == "BARREL_ROOF")
            {
                predefinedType = IfcRoofTypeEnum.BARREL_ROOF;
            }
            else if (elemType == "BUTTERFLY_ROOF")
            {
                predefinedType = IfcRoofTypeEnum.BUTTERFLY_ROOF;
            }
            else if (elemType == "DOME_ROOF")
            {
                predefinedType = IfcRoofTypeEnum.DOME_ROOF;
            }
            else if (elemType == "FLAT_ROOF")
            {
                predefinedType = IfcRoofTypeEnum.FLAT_ROOF;
            }
            else if (elemType == "FREEFORM")
            {
                predefinedType = IfcRoofTypeEnum.FREEFORM;
            }
            else if (elemType == "GABLE_ROOF")
            {
                predefinedType = IfcRoofTypeEnum.GABLE_ROOF;
            }
            else if (elemType == "GAMBREL_ROOF")
            {
                predefinedType = IfcRoofTypeEnum.GAMBREL_ROOF;
            }
            else if (elemType == "HIPPED_GABLE_ROOF")
            {
                predefinedType = IfcRoofTypeEnum.HIPPED_GABLE_ROOF;
            }
            else if (elemType == "HIP_ROOF")
            {
                predefinedType = IfcRoofTypeEnum.HIP_ROOF;
            }
            else if (elemType == "MANSARD_ROOF")
            {
                predefinedType = IfcRoofTypeEnum.MANSARD_ROOF;
            }
            else if (elemType == "PAVILION_ROOF")
            {
                predefinedType = IfcRoofTypeEnum.PAVILION_ROOF;
            }
            else if (elemType == "RAINBOW_ROOF")
            {
                predefinedType = IfcRoofTypeEnum.RAINBOW_ROOF;
            }
            else if (elemType == "SHED_ROOF")
            {
                predefinedType = IfcRoofTypeEnum.SHED_ROOF;
            }
            else if (elemType.Contains("USERDEFINED"))
            {
                predefinedType = IfcRoofTypeEnum.USERDEFINED;
                var elementType = elemType.Substring(12);
                roof.ObjectType = elementType;
            }
            else if (elemType == "NOTDEFINED")
            {
                predefinedType = IfcRoofTypeEnum.NOTDEFINED;
            }
            roof.PredefinedType = predefinedType;

            return roof;

        }

        /// <summary>
        /// Toolbar icon taken from the project's embedded resources.
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.roof;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("DC98FC23-E7F8-4A37-A896-67CF869AB2B9");
    }
}
