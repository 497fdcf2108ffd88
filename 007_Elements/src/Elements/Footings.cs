/*
 * Adds IFC 4.3 footings to an existing IFC file from Grasshopper. The path and credentials come
 * from the incoming IfcBIM object. The inputs are checked against that file (material, then bridge
 * parts, road parts or storeys), and each footing is built in one transaction with its body shape,
 * placement, material link, volume quantity and predefined type. The file is then saved back to
 * the same path, and a new IfcBIM plus the new GlobalIds are output. With several names, each
 * geometry becomes its own footing; with one name, all geometries are merged into a single footing
 * with a summed volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using IfcBIMmodel;
using MatchFEM.Licensing;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.StructuralElementsDomain;
using Xbim.IO;


namespace Elements
{
    

    public class Footings : MatchFEMBaseComponent
    {
        public Footings() : base("Fottings", "IfcFootings", "Create IfcFootings" +
            " and define its parameters (name, section, material...)", "MatchFEM", "03 MatchElements")
        {
        }

        /// <summary>
        /// Inputs are read by index (0 to 5) in SolveMatchFEMInstance, so reordering them here
        /// breaks the reads and the single-item checks.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            // Names are paired by index with SpatialElements, and their count selects
            // one-footing-per-geometry or merged mode.
            pManager.AddTextParameter("Names", "N", "Names of the footings", GH_ParamAccess.list);
            pManager.AddTextParameter("Material", "M", "Material of the footings", GH_ParamAccess.item);
            pManager.AddTextParameter("SpatialElements", "SE", "Storeys or Bridge Parts of the footings", GH_ParamAccess.list);
            pManager.AddGenericParameter("GeometricalRep", "GP", "Geometrical representation of the footings (Breps, AdvancedBreps, SweptSolids, SweptDisks)", GH_ParamAccess.list);
            // Must be one of the listed words or start with "USERDEFINED:"; anything else is
            // rejected before the file is opened.
            pManager.AddTextParameter("Type", "T", "Type of the footings (CAISSON_FOUNDATION, FOOTING_BEAM, PAD_FOOTING, PILE_CAP, STRIP_FOOTING, USERDEFINED:DEFINITION, NOTDEFINED)", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Set only after a successful save, as a fresh IfcBIM on the same path.
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("GlobalIDs", "GIDs", "Global IDs of the footings", GH_ParamAccess.list);
        }

        /// <summary>
        /// Validates every input and every referenced name before opening a transaction, so a
        /// rejected input leaves the file untouched and no outputs set.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcBIM")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 2, "Material")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 5, "Type")) return;


            IfcBIM ifcBIMModel = null;
            List<string> name = new List<string>();
            string Material = null;
            List<string> parent = new List<string>();
            List<Geometries> geometries = new List<Geometries>();
            string elemType = null;

            // A missing input ends the solve silently, without an error message.
            if (!DA.GetData(0, ref ifcBIMModel)) return;
            if (!DA.GetDataList(1, name)) return;
            if (!DA.GetData(2, ref Material)) return;
            if (!DA.GetDataList(3, parent)) return;
            if (!DA.GetDataList(4, geometries)) return;
            if (!DA.GetData(5, ref elemType)) return;


            // Each footing takes parent[i] together with name[i], so the two lists must have equal
            // length.
            if (name.Count != parent.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All list inputs must have the same number of items");
                return;
            }

            // With more than one name, the geometry count must equal the name count; with one
            // name, any count passes. Example: 2 names and 3 geometries is rejected, while 1 name
            // and 4 geometries is accepted and merged.
            if (geometries.Count != name.Count && geometries.Count != name.Count && name.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Multiple geometries can be added to an entity only for a single element");
                return;
            }

            // Example: "USERDEFINED:Raft" passes, but "USERDEFINED" alone has no colon and is
            // rejected.
            if (!(new List<string>() { "CAISSON_FOUNDATION", "FOOTING_BEAM", "PAD_FOOTING", "PILE_CAP", "STRIP_FOOTING", "NOTDEFINED" }.Contains(elemType) || elemType.StartsWith("USERDEFINED:")))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The type of the element is not a standard type, please read input description");
                return;
            }

            string Path = ifcBIMModel.Path;
            var credentials = ifcBIMModel.credentials;
            var globalIds = new List<string>();

            // Returns inside this block leave without saving; leaving the block closes the store
            // either way.
            using (var model = IfcStore.Open(Path, credentials))
            {
                // Only the IfcMaterial name is checked here; CreateFooting also expects an
                // IfcRelAssociatesMaterial with this same name.
                if (model.Instances.FirstOrDefault<Xbim.Ifc4x3.MaterialResource.IfcMaterial>(d => d.Name == Material) == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The material does not exist in the IFC file, please check your inputs");
                    return;
                }


                // The kind of project decides what a parent name must match: a bridge takes
                // precedence over a road, and with neither, building storeys are used.
                var bridge = model.Instances.FirstOrDefault<IfcBridge>();
                var road = model.Instances.FirstOrDefault<Xbim.Ifc4x3.RoadDomain.IfcRoad>();

                if (bridge != null)
                {
                    // Every parent name must match at least one element, and the first miss aborts
                    // before any entity is created.
                    foreach (var parent1 in parent)
                    {
                        if (model.Instances.Where<IfcBridgePart>(d => d.Name == parent1).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more bridge parts do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }

                }
                else if (road != null)
                {
                    foreach (var parent1 in parent)
                    {
                        if (model.Instances.Where<Xbim.Ifc4x3.RoadDomain.IfcRoadPart>(d => d.Name == parent1).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more road parts do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }

                }
                else
                {
                    foreach (var parent1 in parent)
                    {
                        if (model.Instances.Where<IfcBuildingStorey>(d => d.Name == parent1).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more storeys do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }

                }



                // resue existing owner history
                IfcOwnershipUtils.ReuseExistingOwnerHistory(model);
                // All new entities are created inside this transaction and committed together
                // before the file is saved.
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    // Here the loop bound equals name.Count because of the earlier check, so each
                    // geometry gets its own name, parent and body.
                    if (name.Count > 1)
                    {
                        for (int i = 0; i < geometries.Count; i++)
                        {

                            var bodies = new List<Xbim.Ifc4x3.GeometryResource.IfcRepresentationItem>();
                            // CreateBody returns the representation item together with its volume.
                            var result = CreateBodies.CreateBody(model, geometries[i], name[i]);
                            bodies.Add(result.Item1);
                            var volume = result.Item2;

                            var footing = CreateFooting(model, bodies, name[i], Material, parent[i], elemType, volume);
                            globalIds.Add(footing.GlobalId);
                        }

                    }
                    else
                    {
                        // Single-name mode. Example: three geometries of 1.2, 0.8 and 2.0 give one
                        // footing with three body items and a NetVolume of 4.0, placed in
                        // parent[0].
                        var bodies = new List<Xbim.Ifc4x3.GeometryResource.IfcRepresentationItem>();
                        double volume = 0;
                        for (int i = 0; i < geometries.Count; i++)
                        {

                            var result = CreateBodies.CreateBody(model, geometries[i], name[0]);
                            bodies.Add(result.Item1);
                            volume += result.Item2;
                        }
                        var footing = CreateFooting(model, bodies, name[0], Material, parent[0], elemType, volume);
                        globalIds.Add(footing.GlobalId);
                    }

                    txn.Commit();
                }


                // Overwrites the input file in place in IFC format.
                model.SaveAs(Path, StorageType.Ifc);
                // A new IfcBIM with the same path and credentials is output, so downstream
                // components receive a new value.
                var ifcBIM = new IfcBIM(Path, credentials);
                DA.SetData(0, ifcBIM);
            }

            // Outside the using block; an early return inside it skips this, leaving GlobalIDs
            // empty.
            DA.SetDataList(1, globalIds);

        }


        /// <summary>
        /// Builds one IfcFooting in this order: containment, body shape, placement, material link,
        /// NetVolume quantity, then predefined type. It must run inside an open transaction.
        /// </summary>
        private static Xbim.Ifc4x3.StructuralElementsDomain.IfcFooting CreateFooting(Xbim.Ifc.IfcStore model,
           List<Xbim.Ifc4x3.GeometryResource.IfcRepresentationItem> bodies, string name, string material, string parent, string elemType, double volume)
        {
            var elem = model.Instances.New<Xbim.Ifc4x3.StructuralElementsDomain.IfcFooting>(c =>
            {
                c.Name = name;
            });

            // Containment goes through an IfcRelContainedInSpatialStructure whose own Name equals
            // the parent name, so such a relationship must exist for each parent.
            model.Instances.FirstOrDefault<Xbim.Ifc4x3.ProductExtension.IfcRelContainedInSpatialStructure>(d => d.Name == parent).RelatedElements.Add(elem);

            string repType;
            // A specific representation type is used only when every body is of the same kind.
            // Example: two IfcExtrudedAreaSolid give "SweptSolid", while an extruded solid mixed
            // with a faceted brep gives "Solid". On an empty list, All is true, so the result
            // would be "Brep".
            if (bodies.All(item => item is Xbim.Ifc4x3.GeometricModelResource.IfcFacetedBrep))
            {
                repType = "Brep";
            }
            else if (bodies.All(item => item is Xbim.Ifc4x3.GeometricModelResource.IfcExtrudedAreaSolid))
            {
                repType = "SweptSolid";
            }
            else if (bodies.All(item => item is Xbim.Ifc4x3.GeometricModelResource.IfcAdvancedBrep))
            {
                repType = "AdvancedBrep";
            }
            else if (bodies.All(item => item is Xbim.Ifc4x3.GeometricModelResource.IfcSweptDiskSolid))
            {
                repType = "AdvancedSweptSolid";
            }
            else
            {
                repType = "Solid";
            }

            var representation3D = model.Instances.New<Xbim.Ifc4x3.RepresentationResource.IfcShapeRepresentation>();                    // representation type according to item
            // The first geometric representation context in the file is used as the context for
            // the body.
            representation3D.ContextOfItems = model.Instances.OfType<Xbim.Ifc4x3.RepresentationResource.IfcGeometricRepresentationContext>().FirstOrDefault();
            representation3D.RepresentationType = repType;
            representation3D.RepresentationIdentifier = "Body";


            foreach (var body in bodies)
            {
                representation3D.Items.Add(body);
            }
            var shape = model.Instances.New<Xbim.Ifc4x3.RepresentationResource.IfcProductDefinitionShape>();
            shape.Representations.Add(representation3D);
            elem.Representation = shape;



            // The placement is at the origin, relative to the bridge, road or building placement,
            // so body coordinates are read in that parent's frame.
            var lp1 = model.Instances.New<Xbim.Ifc4x3.GeometricConstraintResource.IfcLocalPlacement>();
            var ax1 = model.Instances.New<Xbim.Ifc4x3.GeometryResource.IfcAxis2Placement3D>();
            var p1 = model.Instances.New<Xbim.Ifc4x3.GeometryResource.IfcCartesianPoint>();
            p1.SetXYZ(0, 0, 0);
            ax1.Location = p1;

            // Same precedence as the parent check in the solver: bridge, then road, then building.
            var bridge = model.Instances.FirstOrDefault<IfcBridge>();
            var road = model.Instances.FirstOrDefault<Xbim.Ifc4x3.RoadDomain.IfcRoad>();

            if (bridge != null)
            {
                lp1.PlacementRelTo = bridge.ObjectPlacement;
            }
            else if (road != null)
            {
                lp1.PlacementRelTo = road.ObjectPlacement;
            }
            else
            {
                // Without a bridge or road, the file must contain an IfcBuilding, whose placement
                // is used.
                lp1.PlacementRelTo = model.Instances.FirstOrDefault<IfcBuilding>().ObjectPlacement;
            }

            lp1.RelativePlacement = ax1;
            elem.ObjectPlacement = lp1;

            // The footing joins the existing material association named after the material,
            // instead of getting a new relationship.
            model.Instances.FirstOrDefault<Xbim.Ifc4x3.ProductExtension.IfcRelAssociatesMaterial>(d => d.Name == material).RelatedObjects.Add(elem);

            // The volume is stored as NetVolume in a BaseQuantities set linked by
            // IfcRelDefinesByProperties. Its unit is the file's CUBIC_METRE SI unit if one exists,
            // and null otherwise.
            var vpQ = model.Instances.New<Xbim.Ifc4x3.QuantityResource.IfcQuantityVolume>();
            vpQ.Name = "NetVolume";
            vpQ.VolumeValue = volume;
            vpQ.Unit = model.Instances.FirstOrDefault<Xbim.Ifc4x3.MeasureResource.IfcSIUnit>(d => d.Name == Xbim.Ifc4x3.MeasureResource.IfcSIUnitName.CUBIC_METRE);


            var qset = model.Instances.New<Xbim.Ifc4x3.ProductExtension.IfcElementQuantity>();
            qset.Quantities.Add(vpQ);
            qset.Name = "BaseQuantities";

            var relDef = model.Instances.New<Xbim.Ifc4x3.Kernel.IfcRelDefinesByProperties>();
            relDef.RelatedObjects.Add(elem);
            relDef.RelatingPropertyDefinition = qset;


            // Start value only; because the type text was validated earlier, one of the branches
            // below replaces it.
            var footingType = Xbim.Ifc4x3.StructuralElementsDomain.IfcFootingTypeEnum.CAISSON_FOUNDATION;

            if (elemType == "CAISSON_FOUNDATION")
            {
                footingType = Xbim.Ifc4x3.StructuralElementsDomain.IfcFootingTypeEnum.CAISSON_FOUNDATION;
            }
            else if (elemType == "FOOTING_BEAM")
            {
                footingType = Xbim.Ifc4x3.StructuralElementsDomain.IfcFootingTypeEnum.FOOTING_BEAM;
            }
            else if (elemType =="PAD_FOOTING")
            {
               footingType = Xbim.Ifc4x3.StructuralElementsDomain.IfcFootingTypeEnum.PAD_FOOTING; }
            else if (elemType =="PILE_CAP")
            {
                footingType = Xbim.Ifc4x3.StructuralElementsDomain.IfcFootingTypeEnum.PILE_CAP; }
            else if (elemType =="STRIP_FOOTING")
            {
                footingType = Xbim.Ifc4x3.StructuralElementsDomain.IfcFootingTypeEnum.STRIP_FOOTING;
            }
            else if (elemType.StartsWith("USERDEFINED"))
            {
                footingType = Xbim.Ifc4x3.StructuralElementsDomain.IfcFootingTypeEnum.USERDEFINED;
                // Drops the 12-character "USERDEFINED:" prefix. Example: "USERDEFINED:Raft" stores
                // "Raft" in ObjectType.
                string def = elemType.Substring(12);
                elem.ObjectType = def;
            }
            else if (elemType =="NOTDEFINED")
            {
                footingType = Xbim.Ifc4x3.StructuralElementsDomain.IfcFootingTypeEnum.NOTDEFINED;
            }



            
            elem.PredefinedType = footingType;

            return elem;
        }




        protected override System.Drawing.Bitmap Icon => Properties.Resources.footing;
        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so changing it
        /// detaches existing instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("3058A5CA-EAC5-4C7E-9976-847D0C253678");
    }
}
