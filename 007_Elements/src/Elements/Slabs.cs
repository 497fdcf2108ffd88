/*
 * Adds IfcSlab elements to an IFC model file as a Grasshopper component and outputs the updated
 * model together with the new slabs' GlobalIds. The solve method validates the inputs, opens the
 * file at the model's path and checks that the material and spatial parents exist. It then creates
 * slabs inside one transaction and saves the file back to the same path. CreateSlab builds each
 * slab's shape, placement, containment, material link, volume quantity and predefined type. Both
 * methods look for a bridge first, then a road, then fall back to buildings, so validation and
 * placement stay consistent.
 */
using Grasshopper.Kernel;
using IfcBIMmodel;
using MatchFEM.Licensing;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4x3.GeometricModelResource;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc;
using Xbim.IO;
using Xbim.Ifc4x3.SharedBldgElements;
using Xbim.Ifc4x3.QuantityResource;

namespace Elements
{
    /// <summary>
    /// Each solve reopens and rewrites the IFC file named by the incoming model, so no model state
    /// is kept between runs.
    /// </summary>
    public class Slabs : MatchFEMBaseComponent
    {
        /// <summary>
        /// Arguments are the display name, nickname, description, tab and panel under which the
        /// component appears.
        /// </summary>
        public Slabs() : base("Slabs", "IfcSlabs", "Create IfcSlabs and define its parameters (name, section, material...)",
            "MatchFEM", "03 MatchElements")
        {
        }

        /// <summary>
        /// SolveMatchFEMInstance reads inputs by index, so the order of these six registrations (0
        /// to 5) must stay in step with it.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Names", "N", "Names of the slabs", GH_ParamAccess.list);
            pManager.AddTextParameter("Material", "M", "Material of the slabs", GH_ParamAccess.item);
            pManager.AddTextParameter("SpatialElements", "SE", "Storeys or Bridge Parts of the slabs", GH_ParamAccess.list);
            pManager.AddGenericParameter("GeometricalRep", "GP", "Geometrical representation of the slabs " +
                "(Breps, AdvancedBreps, SweptSolids, SweptDisks)", GH_ParamAccess.list);
            pManager.AddTextParameter("Type", "T", "Type of the slabs (APPROACH_SLAB, BASESLAB, FLOOR, LANDING, " +
                "PAVING, ROOF, SIDEWALK, TRACKSLAB, WEARING, USERDEFINED:DEFINITION, NOTDEFINED)", GH_ParamAccess.item);
        }

        /// <summary>
        /// Output 0 receives a fresh IfcBIM pointing at the saved file, and output 1 receives one
        /// GlobalId per created slab.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("GlobalIDs", "GIDs", "Global IDs of the slabs", GH_ParamAccess.list);
        }

        /// <summary>
        /// Work runs in the order checks, model open, existence checks, transaction, save; every
        /// early return happens before the transaction, so a rejected input leaves the file on disk
        /// untouched.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // Check inputs
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcBIM")) return;
            // Indices 0, 2 and 5 are the item-access inputs, matching the registration order.
            if (!GHInputUtils.CheckSingleItemInput(this, 2, "Material")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 5, "Type")) return;

            // Inputs
            IfcBIM bim = null;
            // Names and spatial elements are paired by index, so names[i] is placed in
            // spatialElementNames[i].
            List<string> names = new List<string>();
            string materialName = null;
            List<string> spatialElementNames = new List<string>();
            // Geometries is a wrapper type from the wider library, passed on unchanged to
            // CreateBodies.CreateBody.
            List<Geometries> geoms = new List<Geometries>();
            string type = null;

            // Get inputs
            if (!DA.GetData(0, ref bim)) return;
            // A failed or empty list read ends the solve without setting outputs.
            if (!DA.GetDataList(1, names)) return;
            if (!DA.GetData(2, ref materialName)) return;
            if (!DA.GetDataList(3, spatialElementNames)) return;
            if (!DA.GetDataList(4, geoms)) return;
            if (!DA.GetData(5, ref type)) return;

            // Check
            if (names.Count != spatialElementNames.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All list inputs must have the same number of items");
                return;
            }

            if (geoms.Count != names.Count && geoms.Count != names.Count && names.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Multiple geometries can be added to an entity only for a single element");
                return;
            }

            // Accepted values are the listed keywords or any string with the "USERDEFINED:"
            // prefix, e.g. "USERDEFINED:Deck" passes but a bare "USERDEFINED" does not.
            if (!(new List<string> { "APPROACH_SLAB", "BASESLAB", "FLOOR", "LANDING", "PAVING", "ROOF",
                "SIDEWALK", "TRACKSLAB", "WEARING", "NOTDEFINED" }).Contains(type) && !type.StartsWith("USERDEFINED:"))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The type of the element is not a standard type, please read input description");
                return;
            }

            // Get & check model where to write
            string absoluteFilePath = bim.Path;
            // The same credentials are handed to the output model so downstream components can
            // reopen the file.
            var credentials = bim.credentials;

            var ElementIDs = new List<string>();
            // The store is disposed at the end of this block, so a return inside it discards the
            // open model without saving.
            using (var model = IfcStore.Open(absoluteFilePath, credentials))
            {
                #region Check existence of elements
                // Check material exists
                if (model.Instances.FirstOrDefault<IfcMaterial>(d => d.Name == materialName) == null)
                {
                    // The material is matched on its exact Name; an unmatched material stops the
                    // solve before any change is made.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The material does not exist in the IFC file, please check your inputs");
                    return;
                }

                // Check bridge parts exist
                IfcBridge ifcBridge = model.Instances.FirstOrDefault<IfcBridge>();
                // Whichever context is found first decides which kind of parent every spatial
                // element name must refer to.
                Xbim.Ifc4x3.RoadDomain.IfcRoad ifcRoad = model.Instances.FirstOrDefault<Xbim.Ifc4x3.RoadDomain.IfcRoad>();

                // The priority is bridge, then road, then building storey, and it is the same
                // order CreateSlab uses to choose the placement parent.
                if (ifcBridge != null)
                {
                    foreach (var parent in spatialElementNames)
                    {
                        // Each name needs at least one part with that exact Name; repeated names
                        // in the input are allowed.
                        if (model.Instances.Where<IfcBridgePart>(d => d.Name == parent).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more bridge parts do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }
                }
                else if (ifcRoad != null)
                {
                    foreach (var parent in spatialElementNames)
                    {
                        if (model.Instances.Where<Xbim.Ifc4x3.RoadDomain.IfcRoadPart>(d => d.Name == parent).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more road parts do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }
                }
                else
                {
                    foreach (var parent in spatialElementNames)
                    {
                        if (model.Instances.Where<IfcBuildingStorey>(d => d.Name == parent).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more storeys do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }
                }
                #endregion

                //Reuse the existing OwnerHistory
                IfcOwnershipUtils.ReuseExistingOwnerHistory(model);

                //It is only possible to modify a model inside a transaction
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    #region case where multiple geometries for a single slab
                    // With several names, each geometry becomes its own slab, taking its name and
                    // parent from the same index i.
                    if (names.Count > 1)
                    {
                        for (int i = 0; i < geoms.Count; ++i)
                        {
                            var bodies = new List<IfcRepresentationItem>();

                            // Create a body and add it to the model
                            var outputResult = CreateBodies.CreateBody(model, geoms[i], names[i]);
                            // Item1 is the representation item added to the shape, and Item2 is
                            // the volume recorded as the slab's NetVolume.
                            bodies.Add(outputResult.Item1);
                            double volume = outputResult.Item2;

                            // Each slab here holds exactly one body, so its volume is that single
                            // geometry's volume.
                            var slab = CreateSlab(model, bodies, names[i], materialName, spatialElementNames[i], type, volume);

                            ElementIDs.Add(slab.GlobalId);
                        }
                    }
                    #endregion
                    else
                    {
                        // With one name, every geometry becomes a body of that single slab.
                        var bodies = new List<IfcRepresentationItem>();
                        double volume = 0;

                        for (int i = 0; i < geoms.Count; ++i)
                        {
                            var outputResult = CreateBodies.CreateBody(model, geoms[i], names[0]);
                            bodies.Add(outputResult.Item1);
                            // Volumes are summed, e.g. bodies of 1.5 and 2.0 give a NetVolume of
                            // 3.5.
                            volume += outputResult.Item2;
                        }

                        IfcSlab slab = CreateSlab(model, bodies, names[0], materialName, spatialElementNames[0], type, volume);

                        ElementIDs.Add(slab.GlobalId);
                    }
                    //Commit changes. if process fails model remains unchanged.
                    txn.Commit();
                }
                //Write the model back to disk.
                model.SaveAs(absoluteFilePath, StorageType.Ifc);
                // The output refers to the same path, which now contains the saved slabs.
                var bimOutput = new IfcBIM(absoluteFilePath, credentials);
                DA.SetData(0, bimOutput); 
            }
            // This runs after the store is disposed, and only when no earlier return was taken.
            DA.SetDataList(1, ElementIDs);
        }

        /// <summary>
        /// The caller must hold an open transaction, because every entity here is created or linked
        /// through model.Instances.
        /// </summary>
        private static IfcSlab CreateSlab(
            IfcStore model,
            List<IfcRepresentationItem> bodies,
            string name,
            string material,
            string parent,
            string elemType,
            double volume)
        {
            // Create the slab
            IfcSlab ifcSlab = model.Instances.New<IfcSlab>(c =>
            {
                c.Name = name;
            });
            // Relate the slab to its spatial element
            model.Instances.FirstOrDefault<IfcRelContainedInSpatialStructure>(d => d.Name == parent).RelatedElements.Add(ifcSlab);

            #region Define IFC representations
            // A specific representation type is chosen only when all bodies share one class;
            // mixing a faceted brep with an extrusion gives "Solid". An empty list satisfies All
            // and gives "Brep".
            string type;
            if (bodies.All(item => item is IfcFacetedBrep)) type = "Brep";
            else if (bodies.All(item => item is IfcExtrudedAreaSolid)) type = "SweptSolid";
            else if (bodies.All(item => item is IfcAdvancedBrep)) type = "AdvancedBrep";
            else if (bodies.All(item => item is IfcSweptDiskSolid)) type = "AdvancedSweptSolid";
            else type = "Solid";

            // Create a Definition shape to hold the geometry
            var shape = model.Instances.New<IfcShapeRepresentation>();
            // The shape uses the first geometric representation context found in the model.
            var modelContext = model.Instances.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
            shape.ContextOfItems = modelContext;
            shape.RepresentationType = type;
            shape.RepresentationIdentifier = "Body";

            // Add the geometry to the slab by using a model definition
            foreach (var body in bodies) shape.Items.Add(body);

            // The product definition shape wraps the single "Body" representation so it can be
            // assigned to the slab.
            var rep = model.Instances.New<IfcProductDefinitionShape>();
            rep.Representations.Add(shape);
            ifcSlab.Representation = rep;

            #region Coordinates of local reference system
            // The slab's local frame sits at the origin of its parent placement with no axes set,
            // so body coordinates are read in the parent's frame.
            var localPlacement = model.Instances.New<IfcLocalPlacement>();
            var axis2Placement = model.Instances.New<IfcAxis2Placement3D>();

            var point = model.Instances.New<IfcCartesianPoint>();
            point.SetXYZ(0, 0, 0);

            axis2Placement.Location = point;

            var ifcBridge = model.Instances.FirstOrDefault<IfcBridge>();
            var ifcRoad = model.Instances.FirstOrDefault<Xbim.Ifc4x3.RoadDomain.IfcRoad>();
            // This follows the same bridge, road, building priority used for validation in the
            // solve method.
            if (ifcBridge != null)
            {
                localPlacement.PlacementRelTo = ifcBridge.ObjectPlacement;
            }
            else if (ifcRoad != null)
            {
                localPlacement.PlacementRelTo = ifcRoad.ObjectPlacement;
            }
            else
            {
                // Without a bridge or road, the first IfcBuilding's placement is used.
                localPlacement.PlacementRelTo = model.Instances.FirstOrDefault<IfcBuilding>().ObjectPlacement;
            }

            localPlacement.RelativePlacement = axis2Placement;
            ifcSlab.ObjectPlacement = localPlacement;
            #endregion
            #endregion

            #region Associate material
            // The material is linked through an existing IfcRelAssociatesMaterial whose Name
            // equals the material name, not through the IfcMaterial found during validation.
            model.Instances
                .FirstOrDefault<IfcRelAssociatesMaterial>(d => d.Name == material)
                .RelatedObjects.Add(ifcSlab);
            #endregion

            // Quantity volume
            #region Create quantity
            var quantityVolume = model.Instances.New<IfcQuantityVolume>();
            // The volume passed in is stored as "NetVolume" in a "BaseQuantities" element
            // quantity.
            quantityVolume.Name = "NetVolume";
            quantityVolume.VolumeValue = volume;
            // The unit is the model's existing cubic metre SI unit; if none exists, FirstOrDefault
            // returns null and the unit stays unset.
            quantityVolume.Unit = model.Instances.FirstOrDefault<IfcSIUnit>(
                d => d.Name == IfcSIUnitName.CUBIC_METRE);

            var elementQuantity = model.Instances.New<IfcElementQuantity>();
            elementQuantity.Name = "BaseQuantities";
            elementQuantity.Quantities.Add(quantityVolume);

            // This relationship attaches the quantity set to the slab.
            var relDefinesByProperties = model.Instances.New<IfcRelDefinesByProperties>();
            relDefinesByProperties.RelatedObjects.Add(ifcSlab);
            relDefinesByProperties.RelatingPropertyDefinition = elementQuantity;
            #endregion

            // Set Element Type Enum
            IfcSlabTypeEnum elementType = new IfcSlabTypeEnum();
            // Every value accepted by the solve method's type check matches exactly one branch
            // here.
            if (elemType == "APPROACH_SLAB") elementType = IfcSlabTypeEnum.APPROACH_SLAB;
            else if (elemType == "BASESLAB") elementType = IfcSlabTypeEnum.BASESLAB;
            else if (elemType == "FLOOR") elementType = IfcSlabTypeEnum.FLOOR;
            else if (elemType == "LANDING") elementType = IfcSlabTypeEnum.LANDING;
            else if (elemType == "PAVING") elementType = IfcSlabTypeEnum.PAVING;
            else if (elemType == "ROOF") elementType = IfcSlabTypeEnum.ROOF;
            else if (elemType == "SIDEWALK") elementType = IfcSlabTypeEnum.SIDEWALK;
            else if (elemType == "TRACKSLAB") elementType = IfcSlabTypeEnum.TRACKSLAB;
            else if (elemType == "WEARING") elementType = IfcSlabTypeEnum.WEARING;
            else if (elemType.StartsWith("USERDEFINED"))
            {
                elementType = IfcSlabTypeEnum.USERDEFINED;
                // "USERDEFINED:" is 12 characters long, so the text after the colon becomes
                // ObjectType, e.g. "USERDEFINED:Deck" gives "Deck".
                string elemTypeObject = elemType.Substring(12);
                ifcSlab.ObjectType = elemTypeObject;
            }
            else if (elemType == "NOTDEFINED") elementType = IfcSlabTypeEnum.NOTDEFINED;
            // PredefinedType is set after ObjectType so the user-defined name and the USERDEFINED
            // value are both stored on the slab.
            ifcSlab.PredefinedType = elementType;

            // return
            return ifcSlab;
        }

        /// <summary>
        /// The toolbar icon comes from the project's embedded resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.slabs;

        /// <summary>
        /// Grasshopper identifies this component in saved definitions by this Guid, so changing it
        /// stops existing definitions from finding the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C36166F8-6269-4ADF-AB3C-5F590BD30278");
    }
}
