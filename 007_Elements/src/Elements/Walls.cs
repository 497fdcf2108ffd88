/*
 * Adds wall elements to an IFC file on disk and returns the updated model plus the new walls'
 * global IDs. SolveMatchFEMInstance reads the inputs and checks that list sizes and the type
 * keyword agree. It opens the file from the wrapper's path and confirms that the material and
 * every parent name already exist. It then builds bodies and walls inside one transaction, saves
 * over the same path and emits a fresh wrapper. CreateWall links each wall into the existing
 * containment, material and quantity structures, which it finds by name.
 */
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Linq;
using Elements.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using MatchFEM.Licensing;
using IfcBIMmodel;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.SharedBldgElements;
using Xbim.IO;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.RoadDomain;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.GeometricModelResource;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc;
using Xbim.Ifc4x3.QuantityResource;

namespace Elements
{
    public class Walls : MatchFEMBaseComponent
    {
        public Walls() : base("Walls", "IfcWalls", "Create IfcWalls and define its parameters (name, section, material...)", "MatchFEM", "03 MatchElements") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Names", "N", "Names of the walls", GH_ParamAccess.list);
            pManager.AddTextParameter("Material", "M", "Material of the walls", GH_ParamAccess.item);
            pManager.AddTextParameter("SpatialElement", "SE", "Storeys or Bridge Parts of the walls", GH_ParamAccess.list);
            pManager.AddGenericParameter("GeometricalRep", "GP", "Geometrical representation of the walls (Breps, AdvancedBreps, SweptSolids, SweptDisks)", GH_ParamAccess.list);
            pManager.AddTextParameter("Type", "T", "Type of the walls (ELEMENTEDWALL, MOVABLE, PARAPET, PARTITIONING, PLUMBINGWALL, POLYGONAL, RETAININGWALL, SHEAR, SOLIDWALL, STANDARD, WAVEWALL, USERDEFINED:DEFINITION, NOTDEFINED)", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("GlobalIDs", "GIDs", "Global IDs of the walls", GH_ParamAccess.list);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // Material and Type must each arrive as one item, since a single material and
            // predefined type apply to every wall made in one solve.
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcBIM")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 2, "Material")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 5, "Type")) return;

            IfcBIM? modelWrapper = null;
            var names = new List<string>();
            string Material = null;
            var parents = new List<string>();
            var geometries = new List<Geometries>();
            string elemType = null;


            if (!DA.GetData(0, ref modelWrapper)) return;
            if (!DA.GetDataList(1, names)) return;
            if (!DA.GetData(2, ref Material)) return;
            if (!DA.GetDataList(3, parents)) return;
            if (!DA.GetDataList(4, geometries)) return;
            if (!DA.GetData(5, ref elemType)) return;

            // Names and parents pair by index: each wall's name at position i is placed in the
            // spatial element named at position i.
            if (names.Count != parents.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All list inputs must have the same number of items");
                return;
            }
            // Fails only when there is more than one name and the geometry count differs from the
            // name count. With a single name, any number of geometries is accepted and merged into
            // one wall.
            if (geometries.Count != names.Count && geometries.Count != names.Count && names.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Multiple geometries can be added to an entity only for a single element");
                return;
            }

            List<string> allowedElementTypes = new List<string> { "ELEMENTEDWALL", "MOVABLE", "PARAPET", "PARTITIONING", "PLUMBINGWALL", "POLYGONAL", "RETAININGWALL", "SHEAR", "SOLIDWALL", "STANDARD", "WAVEWALL", "NOTDEFINED" };

            // Besides the listed keywords, any value starting with "USERDEFINED:" passes; the text
            // after the colon later becomes the wall's ObjectType.
            if (!allowedElementTypes.Contains(elemType) && !elemType.StartsWith("USERDEFINED:"))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The type of the element is not a standard type, please read input description");
                return;
            }

            string filePath = modelWrapper.Path;
            var credentials = modelWrapper.credentials;
            List<string> globalIds = new List<string>();

            // The file is reopened from its path on each solve, and an early return inside this
            // block leaves it unsaved. In that case neither output is set.
            using (var model = IfcStore.Open(filePath, credentials))
            {
                // Materials are matched by exact name. CreateWall later also looks up a material
                // association relation by the same name.
                var matCheck = model.Instances.FirstOrDefault<IfcMaterial>(d => d.Name == Material);

                if (matCheck == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The material does not exist in the IFC file, please check your inputs");
                    return;
                }

                // Which parent kind is validated depends on what the file contains: bridge parts
                // if any bridge exists, else road parts if any road exists, else building storeys.
                // A bridge takes precedence over a road.
                var IfcBridgeMod = model.Instances.FirstOrDefault<IfcBridge>();
                var IfcRoadMod = model.Instances.FirstOrDefault<IfcRoad>();

                if (IfcBridgeMod != null)
                {
                    foreach (var parent in parents)
                    {
                        if (model.Instances.Where<IfcBridgePart>(d => d.Name == parent).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more bridge parts do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }
                }
                else if (IfcRoadMod != null)
                {
                    foreach (var parent in parents)
                    {
                        if (model.Instances.Where<IfcRoadPart>(d => d.Name == parent).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more road parts do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }
                }
                else
                {
                    foreach (var parent in parents)
                    {
                        if (model.Instances.Where<IfcBuildingStorey>(d => d.Name == parent).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more storeys do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }
                }

                // Runs before any new instance is created, so that the transaction's new entities
                // pick up the owner history this helper sets on the model.
                IfcBIMmodel.IfcOwnershipUtils.ReuseExistingOwnerHistory(model);

                // Every wall and its geometry, placement and quantities are created in one
                // transaction. The file is written only after it commits.
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    // In the many-walls case, each geometry becomes one wall with its own name,
                    // parent and volume. The earlier checks keep geometries, names and parents the
                    // same length here.
                    if (names.Count > 1)
                    {
                        for (int i = 0; i < geometries.Count; i++)
                        {
                            var bodies = new List<IfcRepresentationItem>();
                            var (representationItem, elemVolume) = IfcBIMmodel.CreateBodies.CreateBody(model, geometries[i], names[i]);

                            bodies.Add(representationItem);

                            var wall = CreateWall(model, bodies, names[i], Material, parents[i], elemType, elemVolume);
                            globalIds.Add(wall.GlobalId);
                        }

                    }
                    else
                    {
                        // In the single-name case, every geometry becomes a body of one wall and
                        // the volumes are summed. For example, bodies of 1.5 and 2.0 give a
                        // NetVolume of 3.5.
                        var bodies = new List<IfcRepresentationItem>();
                        double elemVolume = 0;
                        for (int i = 0; i < geometries.Count; i++)
                        {
                            var (representationItem, baseVol) = CreateBodies.CreateBody(model, geometries[i], names[0]);
                            bodies.Add(representationItem);
                            elemVolume += baseVol;
                        }

                        var wall = CreateWall(model, bodies, names[0], Material, parents[0], elemType, elemVolume);
                        globalIds.Add(wall.GlobalId);
                    }
                    txn.Commit();
                }

                // Overwrites the input file. A new wrapper is emitted so that downstream
                // components see an updated object and recompute.
                model.SaveAs(filePath, Xbim.IO.StorageType.Ifc);
                var newModelWrapper = new IfcBIMmodel.IfcBIM(filePath, credentials);
                DA.SetData(0, newModelWrapper);

            }
            // Set after the store is disposed; it holds one ID per wall created.
            DA.SetDataList(1, globalIds);
        }


        /// <summary>
        /// Builds one IfcWall from prepared bodies and attaches it to existing relations found by
        /// name. It adds a representation, a placement, a material link, a NetVolume quantity and
        /// the predefined type, and it must run inside an open transaction.
        /// </summary>
        private static IfcWall CreateWall(IfcStore model, List<IfcRepresentationItem> bodies, string name, string material, string parent, string elemType, double volume)
        {
            var newWall = model.Instances.New<IfcWall>(c => c.Name = name);


            // Relations
            model.Instances.FirstOrDefault<IfcRelContainedInSpatialStructure>(d => d.Name == parent).RelatedElements.Add(newWall);

            // Representation
            string GeomType = "";
            // The representation type reflects the body kind only when all bodies share it. Mixed
            // kinds fall back to "Solid", and a sweep-disk solid is labelled "AdvancedSweptSolid".
            if (bodies.All(item => item is IfcFacetedBrep))
            {
                GeomType = "Brep";
            }
            else if (bodies.All(item => item is IfcExtrudedAreaSolid))
            {
                GeomType = "SweptSolid";
            }
            else if (bodies.All(item => item is IfcAdvancedBrep))
            {
                GeomType = "AdvancedBrep";
            }
            else if (bodies.All(item => item is IfcSweptDiskSolid))
            {
                GeomType = "AdvancedSweptSolid";
            }
            else
            {
                GeomType = "Solid";
            }

            var rep = model.Instances.New<IfcShapeRepresentation>();
            // Uses the first geometric representation context in the file as the body's context.
            var repContext = model.Instances.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
            rep.ContextOfItems = repContext;
            rep.RepresentationType = GeomType;
            rep.RepresentationIdentifier = "Body";


            foreach (var body in bodies)
            {
                rep.Items.Add(body);
            }

            var productShape = model.Instances.New<IfcProductDefinitionShape>();
            productShape.Representations.Add(rep);
            newWall.Representation = productShape;

            // Placement

            var location = model.Instances.New<IfcLocalPlacement>();
            var axis = model.Instances.New<IfcAxis2Placement3D>();
            var origin = model.Instances.New<IfcCartesianPoint>();
            // The local origin is zero with no axis overrides, so body coordinates are read
            // directly in the frame of the placement chosen below.
            origin.SetXYZ(0, 0, 0);
            axis.Location = origin;

            // The placement parent follows the same precedence as the parent check: bridge first,
            // then road, then building.
            var bridge = model.Instances.FirstOrDefault<IfcBridge>();
            var road = model.Instances.FirstOrDefault<IfcRoad>();
            if (bridge != null)
            {
                location.PlacementRelTo = bridge.ObjectPlacement;
            }
            else if (road != null)
            {
                location.PlacementRelTo = road.ObjectPlacement;
            }
            else
            {
                location.PlacementRelTo = model.Instances.FirstOrDefault<IfcBuilding>().ObjectPlacement;
            }

            location.RelativePlacement = axis;
            newWall.ObjectPlacement = location;

            // Material is assigned by adding the wall to the material association relation that
            // carries the material's name.
            model.Instances.FirstOrDefault<IfcRelAssociatesMaterial>(d => d.Name == material).RelatedObjects.Add(newWall);

            // Volume

            var netVolume = model.Instances.New<IfcQuantityVolume>();
            netVolume.Name = "NetVolume";
            netVolume.VolumeValue = volume;
            // The volume is tagged with the file's cubic-metre SI unit. The value itself is passed
            // through from CreateBody without conversion.
            netVolume.Unit = model.Instances.FirstOrDefault<IfcSIUnit>(d => d.Name == IfcSIUnitName.CUBIC_METRE);

            // The quantity set is named "BaseQuantities" and linked to the wall through its own
            // IfcRelDefinesByProperties relation.
            var elemQuantities = model.Instances.New<IfcElementQuantity>();
            elemQuantities.Name = "BaseQuantities";
            elemQuantities.Quantities.Add(netVolume);

            var relDefinesByProperties = model.Instances.New<IfcRelDefinesByProperties>();
            relDefinesByProperties.RelatedObjects.Add(newWall);
            relDefinesByProperties.RelatingPropertyDefinition = elemQuantities;

            // Set Predefined Type
            IfcWallTypeEnum wallType = IfcWallTypeEnum.ELEMENTEDWALL;
            if (elemType == "ELEMENTEDWALL")
            {
                wallType = IfcWallTypeEnum.ELEMENTEDWALL;
            }
            else if (elemType == "MOVABLE")
            {
                wallType = IfcWallTypeEnum.MOVABLE;
            }
            else if (elemType == "PARAPET")
            {
                wallType = IfcWallTypeEnum.PARAPET;
            }
            else if (elemType == "PARTITIONING")
            {
                wallType = IfcWallTypeEnum.PARTITIONING;
            }
            else if (elemType == "PLUMBINGWALL")
            {
                wallType = IfcWallTypeEnum.PLUMBINGWALL;
            }
            else if (elemType == "POLYGONAL")
            {
                wallType = IfcWallTypeEnum.POLYGONAL;
            }
            else if (elemType == "RETAININGWALL")
            {
                wallType = IfcWallTypeEnum.RETAININGWALL;
            }
            else if (elemType == "SHEAR")
            {
                wallType = IfcWallTypeEnum.SHEAR;
            }
            else if (elemType == "SOLIDWALL")
            {
                wallType = IfcWallTypeEnum.SOLIDWALL;
            }
            else if (elemType == "STANDARD")
            {
                wallType = IfcWallTypeEnum.STANDARD;
            }
            else if (elemType == "WAVEWALL")
            {
                wallType = IfcWallTypeEnum.WAVEWALL;
            }
            else if (elemType.StartsWith("USERDEFINED"))
            {
                wallType = IfcWallTypeEnum.USERDEFINED;
                // Skips the 12 characters of "USERDEFINED:", so "USERDEFINED:Acoustic" stores
                // "Acoustic" as the ObjectType.
                var ObjTypeUserDef = elemType.Substring(12);
                newWall.ObjectType = ObjTypeUserDef;
            }
            else if (elemType == "NOTDEFINED")
            {
                wallType = IfcWallTypeEnum.NOTDEFINED;
            }

            newWall.PredefinedType = wallType;


            return newWall;
        }

        protected override Bitmap Icon => Resources.walls;

        /// <summary>
        /// This fixed identifier is what Grasshopper uses to recognise the component in saved
        /// definitions, so it must stay unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("F43760E7-BBA3-428F-AF1D-6070C01B9233");
    }
}
