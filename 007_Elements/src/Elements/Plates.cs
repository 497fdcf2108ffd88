/*
 * Adds IFC plate elements to an IFC file on disk from Grasshopper inputs and outputs the updated
 * model together with the new plates' global IDs. The solve method first checks the inputs: list
 * lengths, plate type, that the material exists, and that each named bridge part, road part or
 * storey exists. It then reopens the file and, inside one transaction, turns each geometry into a
 * body through CreateBodies. CreatePlate wires each plate to its spatial container, placement,
 * material, volume quantity and predefined type. The file is saved over its original path and a
 * fresh IfcBIM is built from that path.
 */
using Grasshopper.Kernel;
using IfcBIMmodel;
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.IO;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.GeometricModelResource;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.QuantityResource;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc4x3.RoadDomain;
using Xbim.Ifc4x3.SharedBldgElements;
using System.Linq;
using System.Drawing;
using System;
using MatchFEM.Licensing;


namespace Elements
{
    /// <summary>
    /// Grasshopper component that creates one plate per name, or a single multi-body plate when
    /// only one name is given.
    /// </summary>
    public class Plates : MatchFEMBaseComponent
    {

        public Plates()
          : base("Plates", "IfcPlates",
              "Create plates of an IFC model and define its parameters (name, section, material...)",
              "MatchFEM", "03 MatchElements")
        {
        }

        /// <summary>
        /// Input order matters: SolveMatchFEMInstance reads these by index 0 to 5, so reordering
        /// them requires updating every index there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Names", "N", "Names of the plates", GH_ParamAccess.list);
            pManager.AddTextParameter("Material", "M", "Material of the plates", GH_ParamAccess.item);
            pManager.AddTextParameter("SpatialElements", "SE", "Storeys or Bridge Parts of the plates", GH_ParamAccess.list);
            pManager.AddGenericParameter("GeometricalRep", "GP", "Geometrical representation of the plates (Breps, AdvancedBreps, SweptSolids, SweptDisks)", GH_ParamAccess.list);
            pManager.AddTextParameter("Type", "T", "Type of the plates (BASE_PLATE, COVER_PLATE, CURTAIN_PANEL, FLANGE_PLATE, GUSSET_PLATE, SHEET, SPLICE_PLATE, STIFFENER_PLATE, WEB_PLATE, USERDEFINED:DEFINITION, NOTDEFINED)", GH_ParamAccess.item);

        }

        /// <summary>
        /// Output 0 is set only when the file was saved; output 1 is set after the model is closed.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("GlobalIDs", "GIDs", "Global IDs of the plates", GH_ParamAccess.list);
        }

        /// <summary>
        /// Validates the inputs, writes the plates in one transaction, then saves the model back to
        /// the same path.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcBIM")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 2, "Material")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 5, "Type")) return;
            IfcBIM IfcB = null;
            List<string> Names = new List<string>();
            string Material = null;
            List<string> SpatialElnames = new List<string>();
            List<Geometries> GeometricalRep = new List<Geometries>();
            string Type = null;
            if (!DA.GetData(0, ref IfcB)) return;
            if (!DA.GetDataList(1, Names)) return;
            if (!DA.GetData(2, ref Material)) return;
            if (!DA.GetDataList(3, SpatialElnames)) return;
            if (!DA.GetDataList(4, GeometricalRep)) return;
            if (!DA.GetData(5, ref Type)) return;
            // Names and spatial elements are paired by index, so each name needs exactly one
            // storey, bridge part or road part.
            if (Names.Count != SpatialElnames.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All list inputs must have the same number of items"); return;
            }
            // The check fails only when the geometry count differs from the name count and there
            // is not exactly one name. For example, 3 names with 3 geometries pass, 1 name with 4
            // geometries passes, and 3 names with 2 geometries fail.
            if (GeometricalRep.Count != Names.Count && GeometricalRep.Count != Names.Count && Names.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Multiple geometries can be added to an entity only for a single element"); return;
            }
            // The user-defined form needs the colon because CreatePlate strips a fixed
            // 12-character prefix to get the object type.
            if (!new List<string>() { "BASE_PLATE", "COVER_PLATE", "CURTAIN_PANEL", "FLANGE_PLATE", "GUSSET_PLATE", "SHEET", "SPLICE_PLATE", "STIFFENER_PLATE", "WEB_PLATE", "NOTDEFINED" }.Contains(Type) && !Type.StartsWith("USERDEFINED:"))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The type of the element is not a standard type, please read input description"); return;
            }
            string pathFile = IfcB.Path;
            XbimEditorCredentials credentials = IfcB.credentials;
            List<string> globalIds = new List<string>();
            // The file is reopened from its path on every solve, so the model never outlives this
            // call and is disposed on each early return below.
            using (var model = IfcStore.Open(pathFile, credentials))
            {
                // Only existence is checked here; CreatePlate looks up the material association by
                // the same name.
                if (model.Instances.FirstOrDefault<IfcMaterial>(d => d.Name == Material) == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The material do not exist in the IFC file, please check your inputs"); return;
                }
                // A bridge takes precedence over a road, and a road over a building. CreatePlate
                // repeats this same precedence when choosing the placement parent.
                IfcBridge bridge = model.Instances.FirstOrDefault<IfcBridge>();
                IfcRoad road = model.Instances.FirstOrDefault<IfcRoad>();
                if (bridge != null)
                {
                    // Returns on the first missing name, before any transaction is opened, so a
                    // failed check leaves the file unchanged.
                    foreach (string parent in SpatialElnames)
                    {
                        if (model.Instances.Where<IfcBridgePart>(d => d.Name == parent).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more bridge parts do not exist in the IFC file, please check your inputs"); return;
                        }
                    }
                }
                else if (road != null)
                {
                    foreach (string parent in SpatialElnames)
                    {
                        if (model.Instances.Where<IfcRoadPart>(d => d.Name == parent).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more road parts do not exist in the IFC file, please check your inputs"); return;
                        }
                    }
                }
                else
                {
                    foreach (string parent in SpatialElnames)
                    {
                        if (model.Instances.Where<IfcBuildingStorey>(d => d.Name == parent).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more storeys do not exist in the IFC file, please check your inputs"); return;
                        }
                    }
                }
                // Called before the transaction starts, so every entity created below is made
                // under the owner-history setup it establishes.
                IfcOwnershipUtils.ReuseExistingOwnerHistory(model);
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    // With several names, each geometry becomes its own plate. The length check
                    // above guarantees that index i is valid in Names and SpatialElnames.
                    if (Names.Count > 1)
                    {
                        for (int i = 0; i < GeometricalRep.Count; i++)
                        {
                            List<IfcRepresentationItem> bodies = new List<IfcRepresentationItem>();
                            (IfcRepresentationItem, double) result = CreateBodies.CreateBody(model, GeometricalRep[i], Names[i]);
                            bodies.Add(result.Item1);
                            double volume = result.Item2;
                            IfcPlate Plate = CreatePlate(model, bodies, Names[i], Material, SpatialElnames[i], Type, volume);
                            globalIds.Add(Plate.GlobalId);
                        }
                    }
                    else
                    {
                        // With a single name, every geometry becomes a body of one plate, and
                        // their volumes are summed. For example, bodies of 0.2 and 0.3 give a
                        // NetVolume of 0.5.
                        List<IfcRepresentationItem> bodies = new List<IfcRepresentationItem>();
                        double volume = 0;
                        for (int i = 0; i < GeometricalRep.Count; i++)
                        {
                            (IfcRepresentationItem, double) result = CreateBodies.CreateBody(model, GeometricalRep[i], Names[0]);
                            bodies.Add(result.Item1);
                            volume = volume + result.Item2;
                        }
                        IfcPlate Plate = CreatePlate(model, bodies, Names[0], Material, SpatialElnames[0], Type, volume);
                        globalIds.Add(Plate.GlobalId);
                    }
                    // If an exception is thrown before this commit, the transaction is disposed
                    // without committing, so none of the new plates are kept.
                    txn.Commit();
                }
                // The file is overwritten in place, and the returned IfcBIM points at that same
                // path with the same credentials.
                model.SaveAs(pathFile, StorageType.Ifc);
                IfcBIM IfcBOut = new IfcBIM(pathFile, credentials);
                DA.SetData(0, IfcBOut);
            }
            // Runs only when the model block completes without an early return, so a missing
            // material leaves both outputs unset.
            DA.SetDataList(1, globalIds);
        }

        /// <summary>
        /// Builds one IfcPlate and links it to its containment, shape, placement, material,
        /// quantity and predefined type. The spatial-containment relation and the
        /// material-association relation are looked up by Name, so each must carry the same name as
        /// the spatial element or material passed in.
        /// </summary>
        static private IfcPlate CreatePlate(IfcStore model, List<IfcRepresentationItem> bodies, string name, string material, string parent, string elemType, double volume)
        {
            IfcPlate plate = model.Instances.New<IfcPlate>(c => c.Name = name);
            // The containment relation is found by its own Name matching the spatial element name,
            // not by the element itself. If no relation has that name, FirstOrDefault returns null
            // and this line throws.
            model.Instances.FirstOrDefault<IfcRelContainedInSpatialStructure>(d => d.Name == parent).RelatedElements.Add(plate);
            string representationType;
            // The representation type follows the kind of every body; any mix of kinds falls
            // through to "Solid". An empty list passes the first All test and becomes "Brep".
            if (bodies.All(item => item is IfcFacetedBrep))
            {
                representationType = "Brep";
            }
            else if (bodies.All(item => item is IfcExtrudedAreaSolid))
            {
                representationType = "SweptSolid";
            }
            else if (bodies.All(item => item is IfcAdvancedBrep))
            {
                representationType = "AdvancedBrep";
            }
            else if (bodies.All(item => item is IfcSweptDiskSolid))
            {
                representationType = "AdvancedSweptSolid";
            }
            else
            {
                representationType = "Solid";
            }
            var shapeRep = model.Instances.New<IfcShapeRepresentation>();
            // The first geometric representation context in the model is used, whichever context
            // that happens to be.
            var bodyContext = model.Instances.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
            shapeRep.ContextOfItems = bodyContext;
            shapeRep.RepresentationType = representationType;
            shapeRep.RepresentationIdentifier = "Body";
            foreach (IfcRepresentationItem body in bodies)
            {
                shapeRep.Items.Add(body);
            }
            var rep = model.Instances.New<IfcProductDefinitionShape>();
            rep.Representations.Add(shapeRep);
            plate.Representation = rep;
            IfcLocalPlacement localPlacement = model.Instances.New<IfcLocalPlacement>();
            // The placement sits at the origin with no axes set, so body coordinates are read
            // directly in the parent's placement frame.
            IfcAxis2Placement3D ifcAxis2Placement3D = model.Instances.New<IfcAxis2Placement3D>();
            IfcCartesianPoint ifcNullPoint = model.Instances.New<IfcCartesianPoint>();
            ifcNullPoint.SetXYZ(0, 0, 0);
            ifcAxis2Placement3D.Location = ifcNullPoint;
            IfcBridge bridge = model.Instances.FirstOrDefault<IfcBridge>();
            IfcRoad road = model.Instances.FirstOrDefault<IfcRoad>();
            if (bridge != null)
            {
                localPlacement.PlacementRelTo = bridge.ObjectPlacement;
            }
            else if (road != null)
            {
                localPlacement.PlacementRelTo = road.ObjectPlacement;
            }
            else
            {
                // Reached only when the model has neither a bridge nor a road, and it assumes a
                // building exists in that case.
                localPlacement.PlacementRelTo = model.Instances.FirstOrDefault<IfcBuilding>().ObjectPlacement;
            }

            localPlacement.RelativePlacement = ifcAxis2Placement3D;
            plate.ObjectPlacement = localPlacement;
            // The material association is found by a relation whose Name equals the material name,
            // mirroring the lookup used for spatial containment.
            model.Instances.FirstOrDefault<IfcRelAssociatesMaterial>(d => d.Name == material).RelatedObjects.Add(plate);
            IfcQuantityVolume quantityVolume = model.Instances.New<IfcQuantityVolume>();
            quantityVolume.Name = "NetVolume";
            quantityVolume.VolumeValue = volume;
            // Uses whatever cubic-metre SI unit instance the model already holds, or null if it
            // has none.
            quantityVolume.Unit = model.Instances.FirstOrDefault<IfcSIUnit>(d => d.Name == IfcSIUnitName.CUBIC_METRE);
            IfcElementQuantity elemQuant = model.Instances.New<IfcElementQuantity>();
            elemQuant.Quantities.Add(quantityVolume);
            elemQuant.Name = "BaseQuantities";
            // Attaches the BaseQuantities set to the plate through a new properties relation, one
            // relation per plate.
            IfcRelDefinesByProperties relDefinesByProperties = model.Instances.New<IfcRelDefinesByProperties>();
            relDefinesByProperties.RelatedObjects.Add(plate);
            relDefinesByProperties.RelatingPropertyDefinition = elemQuant;
            // BASE_PLATE is only the starting value, because the input check guarantees that one
            // of the branches below matches.
            IfcPlateTypeEnum plateType = IfcPlateTypeEnum.BASE_PLATE;
            if (elemType == "BASE_PLATE")
            {
                plateType = IfcPlateTypeEnum.BASE_PLATE;
            }
            else if (elemType == "COVER_PLATE")
            {
                plateType = IfcPlateTypeEnum.COVER_PLATE;
            }
            else if (elemType == "CURTAIN_PANEL")
            {
                plateType = IfcPlateTypeEnum.CURTAIN_PANEL;
            }
            else if (elemType == "FLANGE_PLATE")
            {
                plateType = IfcPlateTypeEnum.FLANGE_PLATE;
            }
            else if (elemType == "GUSSET_PLATE")
            {
                plateType = IfcPlateTypeEnum.GUSSET_PLATE;
            }
            else if (elemType == "SHEET")
            {
                plateType = IfcPlateTypeEnum.SHEET;
            }
            else if (elemType == "SPLICE_PLATE")
            {
                plateType = IfcPlateTypeEnum.SPLICE_PLATE;
            }
            else if (elemType == "STIFFENER_PLATE")
            {
                plateType = IfcPlateTypeEnum.STIFFENER_PLATE;
            }
            else if (elemType == "WEB_PLATE")
            {
                plateType = IfcPlateTypeEnum.WEB_PLATE;
            }
            else if (elemType.StartsWith("USERDEFINED"))
            {
                plateType = IfcPlateTypeEnum.USERDEFINED;
                // Twelve is the length of "USERDEFINED:", so "USERDEFINED:DECK_PLATE" stores
                // "DECK_PLATE" as the object type.
                string def = elemType.Substring(12);
                plate.ObjectType = def;
            }
            else if (elemType == "NOTDEFINED")
            {
                plateType = IfcPlateTypeEnum.NOTDEFINED;
            }
            plate.PredefinedType = plateType;
            return plate;
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.plates;
            }
        }

        /// <summary>
        /// Grasshopper identifies the component by this GUID, so changing it breaks existing
        /// definitions that use the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{552036C6-CE0E-4AA6-8362-1E90687E0D2C}"); }
        }

    }
}
