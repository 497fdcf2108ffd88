/*
 * Adds one or more IfcColumn entities to an existing IFC file chosen by the incoming IfcBIM model,
 * then saves the file in place and outputs a new IfcBIM that points to it, along with the new
 * columns' GlobalIds. SolveMatchFEMInstance checks the inputs, opens the file, and confirms that
 * the material and every named storey, bridge part or road part exist. It then calls CreateColumn
 * inside a single transaction. CreateColumn builds the body representation, placement, material
 * link, a NetVolume quantity and the predefined type for each column. The model counts as a bridge
 * if any IfcBridge exists, otherwise as a road if any IfcRoad exists, otherwise as a building, and
 * both methods make this choice the same way.
 */
using System;
using Grasshopper.Kernel;
using System.Drawing;
using MatchFEM.Licensing;
using Rhino.Geometry;
using Rhino.DocObjects;
using Elements.Properties;
using IfcBIMmodel;
using Xbim.Ifc;
using Xbim.Ifc4x3.Kernel;
using System.Linq;
using System.Collections.Generic;
using Xbim.Ifc4x3.GeometricModelResource;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.QuantityResource;
using Xbim.Ifc4x3.TopologyResource;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.PresentationAppearanceResource;
using Xbim.Ifc4x3.PropertyResource;
using Xbim.Ifc4x3.SharedBldgElements;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.DateTimeResource;
using Xbim.Ifc4x3.ExternalReferenceResource;
using Xbim.Ifc4x3.RoadDomain;

namespace Elements
{
    public class Columns : MatchFEMBaseComponent
    {
        public Columns()
          : base("Columns", "IfcColumns",
              "Create IfcColumns and define its parameters (name, section, material...)",
              "MatchFEM", "03 MatchElements")
        {
        }

        /// <summary>
        /// Each input's index in registration order is the index read through DA in
        /// SolveMatchFEMInstance, so reordering these calls means changing those indices too.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Names", "N", "Names of the columns", GH_ParamAccess.list);
            pManager.AddTextParameter("Material", "M", "Material of the columns", GH_ParamAccess.item);
            pManager.AddTextParameter("SpatialElements", "SE", "Storeys or Bridge Parts of the columns", GH_ParamAccess.list);
            pManager.AddGenericParameter("GeometricalRep", "GP", "Geometrical representation of the columns (Breps, AdvancedBreps, SweptSolids, SweptDisks)", GH_ParamAccess.list);
            pManager.AddTextParameter("Type", "T", "Type of the columns (COLUMN, PIERSTEM, PIERSTEM_SEGMENT, PILASTER, STANDCOLUMN, USERDEFINED:DEFINITION, NOTDEFINED)", GH_ParamAccess.item);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("GlobalIDs", "GIDs", "Global IDs of the columns", GH_ParamAccess.list);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            if (!IfcBIMmodel.GHInputUtils.CheckSingleItemInput(this, 0, "IfcBIM")) return;
            if (!IfcBIMmodel.GHInputUtils.CheckSingleItemInput(this, 2, "Material")) return;
            if (!IfcBIMmodel.GHInputUtils.CheckSingleItemInput(this, 5, "Type")) return;

            IfcBIMmodel.IfcBIM IfcBIM = null;
            List<string> Names = new List<string>();
            String Material = null;
            List<String> SpatialElements = new List<String>();
            List<IfcBIMmodel.Geometries> GeometricalRep = new List<IfcBIMmodel.Geometries>();
            String Type = null;

            // If any input is missing, the method returns without setting either output.
            if (!DA.GetData<IfcBIMmodel.IfcBIM>(0, ref IfcBIM)) return;
            if (!DA.GetDataList<string>(1, Names)) return;
            if (!DA.GetData<String>(2, ref Material)) return;
            if (!DA.GetDataList<String>(3, SpatialElements)) return;
            if (!DA.GetDataList<Geometries>(4, GeometricalRep)) return;
            if (!DA.GetData<String>(5, ref Type)) return;

            // Names and SpatialElements are paired by index, so each name needs its own parent.
            if (Names.Count != SpatialElements.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All list inputs must have the same number of items");
                return;
            }
            // With one name, any number of geometries is accepted and they all become one column;
            // with several names, there must be exactly one geometry per name.
            if (GeometricalRep.Count != Names.Count && GeometricalRep.Count != Names.Count && Names.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Multiple geometries can be added to an entity only for a single element");
                return;
            }

            List<String> AllowedTypes = new List<String>()
            {
                "COLUMN", "PIERSTEM", "PIERSTEM_SEGMENT", "PILASTER", "STANDCOLUMN", "NOTDEFINED"
            };
            // Listed types must match exactly; any other value passes only with the "USERDEFINED:"
            // prefix, which CreateColumn later strips.
            if (!AllowedTypes.Contains(Type) && !Type.StartsWith("USERDEFINED:"))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The type of the element is not a standard type, please read input description");
                return;
            }

            string Ipath = IfcBIM.Path;
            XbimEditorCredentials Icredentials = IfcBIM.credentials;
            List<string> globalIDs = new List<string>();

            // The file is opened from disk using the stored credentials, edited, saved back to the
            // same path and disposed when the block ends.
            using (var model = Xbim.Ifc.IfcStore.Open(Ipath, Icredentials))
            {
                // This checks only that an IfcMaterial with this name exists; CreateColumn
                // separately expects an IfcRelAssociatesMaterial with the same name.
                if (model.Instances.FirstOrDefault<IfcMaterial>(d => d.Name == Material) == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The material does not exist in the IFC file, please check your inputs");
                    return;
                }

                IfcBridge ifcBridge = model.Instances.FirstOrDefault<IfcBridge>();
                IfcRoad ifcRoad = model.Instances.FirstOrDefault<IfcRoad>();
                // Bridge takes precedence over road, and road over building. The same order picks
                // the placement parent in CreateColumn, so validation and placement always agree.
                if (ifcBridge != null)
                {
                    foreach (string parent in SpatialElements)
                    {
                        if (model.Instances.Where<IfcBridgePart>(d => d.Name == parent).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more bridge parts do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }
                }
                else if (ifcRoad != null)
                {
                    foreach (string parent in SpatialElements)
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
                    foreach (string parent in SpatialElements)
                    {
                        if (model.Instances.Where<IfcBuildingStorey>(d => d.Name == parent).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more storeys do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }
                }

                IfcOwnershipUtils.ReuseExistingOwnerHistory(model);

                using (var txn = model.BeginTransaction("Creating content"))
                {

                    // With several names, GeometricalRep.Count equals Names.Count after the check
                    // above, so index i selects a matching name, geometry and parent.
                    if (Names.Count > 1)
                    {
                        for (int i = 0; i < GeometricalRep.Count; i++)
                        {
                            List<IfcRepresentationItem> body = new List<IfcRepresentationItem>();
                            (IfcRepresentationItem, double) item = IfcBIMmodel.CreateBodies.CreateBody(model, GeometricalRep[i], Names[i]);
                            body.Add(item.Item1);
                            double volume = item.Item2;
                            IfcColumn col = CreateColumn(model, body, Names[i], Material, SpatialElements[i], Type, volume);
                            globalIDs.Add(col.GlobalId);
                        }
                    }
                    else
                    {
                        // With a single name, every geometry becomes an item of one column and
                        // their volumes are summed; for example, bodies of 0.5 and 1.5 give one
                        // column with two items and a NetVolume of 2.0.
                        List<IfcRepresentationItem> bodies = new List<IfcRepresentationItem>();
                        double volume = 0;
                        for (int i = 0; i < GeometricalRep.Count; i++)
                        {
                            (IfcRepresentationItem, double) item = IfcBIMmodel.CreateBodies.CreateBody(model, GeometricalRep[i], Names[0]);
                            bodies.Add(item.Item1);
                            volume += item.Item2;
                        }
                        IfcColumn col = CreateColumn(model, bodies, Names[0], Material, SpatialElements[0], Type, volume);
                        globalIDs.Add(col.GlobalId);
                    }

                    // The commit comes before SaveAs so that the written file includes the new
                    // entities.
                    txn.Commit();
                }

                model.SaveAs(Ipath, Xbim.IO.StorageType.Ifc);
                // A fresh IfcBIM carrying the same path and credentials is output so downstream
                // components reopen the updated file.
                IfcBIMmodel.IfcBIM output = new IfcBIM(Ipath, Icredentials);
                DA.SetData(0, output);
            }

            // The GlobalIds are set only when no earlier check returned; their order follows the
            // order of Names.
            DA.SetDataList(1, globalIDs);

        }

        /// <summary>
        /// Creates one column from already-built representation items and wires it into the model's
        /// spatial, material and quantity relationships. The parent and material are found by
        /// relationship Name, so the file must contain an IfcRelContainedInSpatialStructure named
        /// after the parent and an IfcRelAssociatesMaterial named after the material.
        /// </summary>
        private static Xbim.Ifc4x3.SharedBldgElements.IfcColumn CreateColumn(Xbim.Ifc.IfcStore model, List<Xbim.Ifc4x3.GeometryResource.IfcRepresentationItem> bodies, string name, string material, String parent, String elemType, double volume)
        {
            var column = model.Instances.New<Xbim.Ifc4x3.SharedBldgElements.IfcColumn>(c =>
            {
                c.Name = name;
            });

            // The column is contained by adding it to the containment relationship whose Name
            // equals the parent string, not by searching for the storey or part itself.
            model.Instances.FirstOrDefault<Xbim.Ifc4x3.ProductExtension.IfcRelContainedInSpatialStructure>(d => d.Name == parent).RelatedElements.Add(column);

            // The RepresentationType label is chosen by testing the item kinds in order, and a mix
            // of kinds falls back to "Solid". Because All is true on an empty sequence, an empty
            // bodies list is labelled "Brep".
            bool allFaceted = bodies.All(item => item is IfcFacetedBrep);
            string representationType;
            if (allFaceted) representationType = "Brep";
            else
            {
                bool allSwept = bodies.All(item => item is IfcExtrudedAreaSolid);
                if (allSwept) representationType = "SweptSolid";
                else
                {
                    bool allAdvanced = bodies.All(item => item is IfcAdvancedBrep);
                    if (allAdvanced) representationType = "AdvancedBrep";
                    else
                    {
                        bool allSweptDisk = bodies.All(item => item is IfcSweptDiskSolid);
                        if (allSweptDisk) representationType = "AdvancedSweptSolid";
                        else representationType = "Solid";
                    }
                }
            }
            // Every body goes into one shape representation identified as "Body", which is wrapped
            // in the product definition shape assigned to the column.
            IfcShapeRepresentation surfaceRepresentations = model.Instances.New<Xbim.Ifc4x3.RepresentationResource.IfcShapeRepresentation>();
            // The column uses the first geometric representation context found in the model.
            surfaceRepresentations.ContextOfItems = model.Instances.OfType<Xbim.Ifc4x3.RepresentationResource.IfcGeometricRepresentationContext>().FirstOrDefault();
            surfaceRepresentations.RepresentationType = representationType;
            surfaceRepresentations.RepresentationIdentifier = "Body";
            foreach (IfcRepresentationItem body in bodies)
            {
                surfaceRepresentations.Items.Add(body);
            }
            IfcProductDefinitionShape shape = model.Instances.New<Xbim.Ifc4x3.RepresentationResource.IfcProductDefinitionShape>();
            shape.Representations.Add(surfaceRepresentations);
            column.Representation = shape;


            // The placement has its origin at 0,0,0 and sets no axes, so the body coordinates are
            // read directly in the parent's placement frame.
            IfcLocalPlacement localPlacement = model.Instances.New<IfcLocalPlacement>();
            IfcAxis2Placement3D ifcAxis2Placement3D = model.Instances.New<IfcAxis2Placement3D>();
            var origin = model.Instances.New<IfcCartesianPoint>();
            origin.SetXYZ(0, 0, 0);
            ifcAxis2Placement3D.Location = origin;

            IfcBridge ifcBridge = model.Instances.FirstOrDefault<IfcBridge>();
            IfcRoad ifcRoad = model.Instances.FirstOrDefault<IfcRoad>();
            // The parent placement is the bridge's, the road's or the first IfcBuilding's
            // placement, using the same precedence as the validation in SolveMatchFEMInstance.
            if (ifcBridge != null) localPlacement.PlacementRelTo = ifcBridge.ObjectPlacement;
            else if(ifcRoad != null) localPlacement.PlacementRelTo = ifcRoad.ObjectPlacement;
            else localPlacement.PlacementRelTo = model.Instances.FirstOrDefault<IfcBuilding>().ObjectPlacement;
            localPlacement.RelativePlacement = ifcAxis2Placement3D;
            column.ObjectPlacement = localPlacement;


            // The column joins the existing material association instead of getting a new one, so
            // all columns using a material share one relationship.
            model.Instances.FirstOrDefault<IfcRelAssociatesMaterial>(d => d.Name == material).RelatedObjects.Add(column);


            // The volume is stored as computed by CreateBody or summed by the caller. Its unit is
            // the model's cubic-metre SI unit when one exists.
            IfcQuantityVolume ifcQuantityVolume = model.Instances.New<IfcQuantityVolume>();
            ifcQuantityVolume.Name = "NetVolume";
            ifcQuantityVolume.VolumeValue = volume;
            ifcQuantityVolume.Unit = model.Instances.FirstOrDefault<Xbim.Ifc4x3.MeasureResource.IfcSIUnit>(d => d.Name == IfcSIUnitName.CUBIC_METRE);

            // Every column gets its own "BaseQuantities" set and its own IfcRelDefinesByProperties
            // linking that set to the column.
            var elementQuantity = model.Instances.New<Xbim.Ifc4x3.ProductExtension.IfcElementQuantity>();
            elementQuantity.Name = "BaseQuantities";
            elementQuantity.Quantities.Add(ifcQuantityVolume);

            Xbim.Ifc4x3.Kernel.IfcRelDefinesByProperties relDefinesByProperties = model.Instances.New<Xbim.Ifc4x3.Kernel.IfcRelDefinesByProperties>();
            relDefinesByProperties.RelatedObjects.Add(column);

            relDefinesByProperties.RelatingPropertyDefinition = elementQuantity;

            // COLUMN is the default, so any value that matches no branch below keeps it.
            IfcColumnTypeEnum elemT = IfcColumnTypeEnum.COLUMN;
            if (elemType == "COLUMN") elemT = IfcColumnTypeEnum.COLUMN;
            else if (elemType == "PIERSTEM") elemT = IfcColumnTypeEnum.PIERSTEM;
            else if (elemType == "PIERSTEM_SEGMENT") elemT = IfcColumnTypeEnum.PIERSTEM_SEGMENT;
            else if (elemType == "PILASTER") elemT = IfcColumnTypeEnum.PILASTER;
            else if (elemType == "STANDCOLUMN") elemT = IfcColumnTypeEnum.STANDCOLUMN;
            else if (elemType.StartsWith("USERDEFINED"))
            {
                elemT = IfcColumnTypeEnum.USERDEFINED;
                string justType = elemType.Substring(12);
                column.ObjectType = justType;
            }
            else if (elemType == "NOTDEFINED") elemT = IfcColumnTypeEnum.NOTDEFINED;

            column.PredefinedType = elemT;

            return column;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.columns; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this fixed GUID in saved definitions, so
            // changing it stops existing files from finding the component.
            get { return new Guid("55B66F2F-7967-44BC-BEF0-8487396BEA91"); }
        }
    }
}
