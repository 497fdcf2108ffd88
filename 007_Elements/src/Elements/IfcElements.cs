/*
 * Adds IFC 4x3 elements of a user-chosen class to an existing IFC file from inside Grasshopper,
 * then saves the file back to the same path. SolveMatchFEMInstance reads the inputs and resolves
 * the class name to an Xbim type and its TypeEnum by reflection. It checks the requested type, the
 * material and the spatial container names against the file, then opens one transaction. Inside
 * it, CreateElement builds each element with its body representation, placement, containment,
 * material link and a NetVolume quantity. The component outputs a new IfcBIM wrapper for the saved
 * path and the GlobalIds of the created elements.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Xbim.Ifc;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.GeometricModelResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.PropertyResource;
using Xbim.Ifc4x3.QuantityResource;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc4x3.RoadDomain;

namespace Elements
{
    public class IfcElements : MatchFEM.Licensing.MatchFEMBaseComponent
    {
        public IfcElements() : base("Elements", "IfcElementc", "Create IfcElements and define its parameters (name, material...)",
                "MatchFEM", "03 MatchElements")
        { }

        /// <summary>
        /// Input indices 0 to 6 are read by position in SolveMatchFEMInstance, so reordering or
        /// inserting parameters here shifts every DA.GetData index there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("IfcElementClass", "IfcE", "IfcElement class such as IfcDoor, IfcPavement, IfcStair, IfcMechanicalFastener...", GH_ParamAccess.item);
            pManager.AddTextParameter("Names", "N", "Names of the elements", GH_ParamAccess.list);
            pManager.AddTextParameter("Material", "M", "Material of the element", GH_ParamAccess.item);
            pManager.AddTextParameter("SpatialElement", "SE", "Storeys or Bridge Parts of the elements", GH_ParamAccess.list);
            pManager.AddGenericParameter("GeometricalRep", "GP", "Geometrical representation of the elements (Breps, AdvancedBreps, SweptSolids, SweptDisks)",
                GH_ParamAccess.list);
            pManager.AddTextParameter("Types", "T", "Types of the elements", GH_ParamAccess.item);
        }

        /// <summary>
        /// Output 0 carries the model wrapper for the rewritten file and output 1 the GlobalIds in
        /// creation order.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("GlobalIDs", "GIDs", "GlobalIDs of the created elements", GH_ParamAccess.list);
        }

        /// <summary>
        /// Item inputs 0, 1, 3 and 6 are passed to CheckSingleItemInput first, and the solve stops
        /// when it returns false, before any data is read.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            if (!IfcBIMmodel.GHInputUtils.CheckSingleItemInput(this, 0, "IfcBIM")) return;
            if (!IfcBIMmodel.GHInputUtils.CheckSingleItemInput(this, 1, "IfcElementClass")) return;
            if (!IfcBIMmodel.GHInputUtils.CheckSingleItemInput(this, 3, "Material")) return;
            if (!IfcBIMmodel.GHInputUtils.CheckSingleItemInput(this, 6, "Type")) return;

            IfcBIMmodel.IfcBIM IfcBIMInput = null;
            string IfcElementClass = null;
            List<string> Names = new List<string>();
            string Material = null;
            List<string> SpatialElements = new List<string>();
            List<IfcBIMmodel.Geometries> GeometricalReps = new List<IfcBIMmodel.Geometries>();
            string Type = null;

            if (!DA.GetData(0, ref IfcBIMInput)) return;
            if (!DA.GetData(1, ref IfcElementClass)) return;
            if (!DA.GetDataList(2, Names)) return;
            if (!DA.GetData(3, ref Material)) return;
            if (!DA.GetDataList(4, SpatialElements)) return;
            if (!DA.GetDataList(5, GeometricalReps)) return;
            if (!DA.GetData(6, ref Type)) return;

            string[] namespaces =
            {
              "Xbim.Ifc4x3.SharedBldgElements",
              "Xbim.Ifc4x3.SharedComponentElements",
              "Xbim.Ifc4x3.SharedFacilitiesElements",
              "Xbim.Ifc4x3.SharedInfrastructureElements",
              "Xbim.Ifc4x3.StructuralElementsDomain"
            };

            System.Type ifcType = null;
            string topns = null;
            foreach (var ns in namespaces)
            {
                // Builds an assembly-qualified name such as
                // "Xbim.Ifc4x3.SharedBldgElements.IfcDoor, Xbim.Ifc4x3". The first namespace where
                // the type exists and derives from IfcProduct wins, and only topns, not ifcType,
                // records that a match was found.
                ifcType = System.Type.GetType($"{ns}.{IfcElementClass}, Xbim.Ifc4x3");
                if (ifcType != null && typeof(IfcProduct).IsAssignableFrom(ifcType))
                {
                    topns = ns;
                    break;
                }
            }

            if (topns == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The element class is not an IfcElement, such as IfcDoor, IfcStair, please check your input");
                return;
            }

            // The predefined-type enum is looked up in the same namespace as the element class by
            // appending "TypeEnum", e.g. IfcDoor gives IfcDoorTypeEnum.
            System.Type IfcTypeEnum = System.Type.GetType($"{topns}.{IfcElementClass}TypeEnum, Xbim.Ifc4x3");

            if (IfcTypeEnum == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"No TypeEnum found for {IfcElementClass}");
                return;
            }
            Array enumValues = Enum.GetValues(IfcTypeEnum);

            List<string> typesList = new List<string>();
            foreach (object val in enumValues) typesList.Add(val.ToString());

            // Only the text is changed, never the order, so typesList[i] still matches
            // enumValues[i]. This is what lets IndexOf(Type) map back to an enum value later. The
            // rewritten entry shows users the "USERDEFINED:text" form in the error message.
            for (int i = 0; i < typesList.Count; i++) if (typesList[i] == "USERDEFINED") typesList[i] = "USERDEFINED:DEFINITION";
            string warningTypes = string.Join(", ", typesList);
            
            // A bare "USERDEFINED" is rejected because that entry was rewritten above, so
            // user-defined types must carry the prefix, e.g. "USERDEFINED:Bench".
            if (!typesList.Contains(Type) && !Type.StartsWith("USERDEFINED:"))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    $"The type of the elements are not a standard type, the standard types of {IfcElementClass} are: {warningTypes}");
                return;
            }

            List<object> PredefinedType = new List<object>();

            if (Type.StartsWith("USERDEFINED:"))
            {
                PredefinedType.Add(Enum.Parse(IfcTypeEnum, "USERDEFINED"));
            }
            else
            {
                PredefinedType.Add(Enum.Parse(IfcTypeEnum, Type));
            }

            // Names and SpatialElements are paired by index, so the i-th name is placed in the
            // i-th spatial element.
            if (Names.Count != SpatialElements.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All list inputs must have the same number of items");
                return;
            }

            if (GeometricalReps.Count != Names.Count && GeometricalReps.Count != Names.Count && Names.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Multiple geometries can be added to an entity only for a single element");
                return;
            }

            string IfcPath = IfcBIMInput.Path;
            XbimEditorCredentials credentials = IfcBIMInput.credentials;

            List<string> createdEntGUIDs = new List<string>();

            // The file at IfcBIMInput.Path is opened with the wrapper's credentials. Every early
            // return inside this block leaves both outputs unset.
            using (var model = IfcStore.Open(IfcPath, credentials))
            {
                // Only the presence of an IfcMaterial with this name is checked here.
                // CreateElement later attaches the element to the IfcRelAssociatesMaterial whose
                // Name equals the same string.
                if (model.Instances.FirstOrDefault<IfcMaterial>(d => d.Name == Material) == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The material do not exist in the IFC file, please check your inputs");
                    return;
                }

                // The spatial kind follows a fixed precedence: bridge parts if any IfcBridge
                // exists, else road parts if any IfcRoad exists, else building storeys.
                // CreateElement uses the same precedence to choose the placement parent.
                IfcBridge bridgeP = model.Instances.FirstOrDefault<IfcBridge>();
                IfcRoad roadP = model.Instances.FirstOrDefault<IfcRoad>();
                
                if (bridgeP != null)
                {
                    foreach (string parent in SpatialElements)
                    {
                        // Each name must match at least one bridge part. The first missing name
                        // stops the whole solve before anything is written.
                        if (model.Instances.Where<IfcBridgePart>(d => d.Name == parent).Count() == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more bridge parts do not exist in the IFC file, please check your inputs");
                            return;
                        }
                    }
                }

                else if (roadP != null)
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

                IfcBIMmodel.IfcOwnershipUtils.ReuseExistingOwnerHistory(model);

                // Every element is created in this single transaction and committed once after the
                // loops, so the GUID list and the file reflect the same batch.
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    // (Single content to multi-geometries or multi-content to single geometry) OR NamesEqualsGeomReps
                    if (Names.Count > 1)
                    {
                        //NamesEqualsGeomReps
                        
                        for (int i = 0; i < GeometricalReps.Count; i++)
                        {

                            List<IfcRepresentationItem> bodies = new List<IfcRepresentationItem>();

                            (IfcRepresentationItem itemForshapeRep, double volume) = IfcBIMmodel.CreateBodies.CreateBody(model, GeometricalReps[i], Names[i]);

                            bodies.Add(itemForshapeRep);

                            // CreateElement receives a one-item body list here, so the
                            // representation type it picks depends on that single item's class.
                            var Ent = CreateElement(model, ifcType, bodies, Names[i], Material, SpatialElements[i], volume);

                            if (Type.StartsWith("USERDEFINED:"))
                            {
                                var predefinedTypeProperty = Ent.GetType().GetProperty("PredefinedType");
                                var enumCount = enumValues.Length;
                                predefinedTypeProperty.SetValue(Ent, enumValues.GetValue(enumCount - 2)); //-2 because USERDEFINED.NOTDEFINED

                                // Substring(12) drops the 12-character "USERDEFINED:" prefix, so
                                // "USERDEFINED:Bench" stores "Bench" as ObjectType.
                                string objectType = Type.Substring(12);
                                Ent.ObjectType = objectType;
                            }
                            else
                            {
                                // PredefinedType is set by reflection because the property lives
                                // on each concrete element class, not on IfcElement.
                                var predefinedTypeProperty = Ent.GetType().GetProperty("PredefinedType");
                                // IndexOf works because typesList keeps the enum order. For
                                // example, the third listed type selects enumValues[2].
                                var indexOfTypeEnum = typesList.IndexOf(Type);
                                predefinedTypeProperty.SetValue(Ent, enumValues.GetValue(indexOfTypeEnum));
                            }

                            createdEntGUIDs.Add(Ent.GlobalId);
                        }
                    }
                    else
                        {
                        // (Single content to multi-geometries or multi-content to single geometry)

                        List<IfcRepresentationItem> bodies = new List<IfcRepresentationItem>();
                        double totalVolume = 0;

                        for (int i = 0; i < GeometricalReps.Count; i ++)
                        {
                            (IfcRepresentationItem itemForshapeRep, double volume) = IfcBIMmodel.CreateBodies.CreateBody(model, GeometricalReps[i], Names[0]);
                            bodies.Add(itemForshapeRep);
                            totalVolume = totalVolume + volume;
                        }

                        var Ent = CreateElement(model, ifcType, bodies, Names[0], Material, SpatialElements[0], totalVolume);

                        if (Type.StartsWith("USERDEFINED:"))
                        {
                            var predefinedTypeProperty = Ent.GetType().GetProperty("PredefinedType");
                            var enumCount = enumValues.Length;
                            predefinedTypeProperty.SetValue(Ent, enumValues.GetValue(enumCount - 2)); //-2 because USERDEFINED.NOTDEFINED

                            string objectType = Type.Substring(12);
                            Ent.ObjectType = objectType;
                        }
                        else
                        {
                            var predefinedTypeProperty = Ent.GetType().GetProperty("PredefinedType");
                            var indexOfTypeEnum = typesList.IndexOf(Type);
                            predefinedTypeProperty.SetValue(Ent, enumValues.GetValue(indexOfTypeEnum));
                        }

                        createdEntGUIDs.Add(Ent.GlobalId);
                    }
                    

                    txn.Commit();
                }

                // The model is saved over the input path, so downstream components see the added
                // elements at the same location.
                model.SaveAs(IfcPath, Xbim.IO.StorageType.Ifc);

                // A fresh wrapper with the same path and credentials is output rather than the
                // input object, so Grasshopper sees new data on output 0.
                IfcBIMmodel.IfcBIM output = new IfcBIMmodel.IfcBIM(IfcPath, credentials);
                DA.SetData(0, output);
            }

            // The GUID list is set after the model is disposed. It holds plain strings copied from
            // each GlobalId during creation.
            DA.SetDataList(1, createdEntGUIDs);
        }

        /// <summary>
        /// Builds one element of the runtime type and wires it into the model: containment by
        /// parent name, a "Body" shape representation, an origin placement, a material association
        /// by name and a BaseQuantities set holding NetVolume. It must run inside an open
        /// transaction.
        /// </summary>
        private static IfcElement CreateElement(IfcStore model, System.Type ifcElementType, List<IfcRepresentationItem> bodies, string name,
                string material, string parent, double volume)
        {
            // Finds the generic, parameterless New<T> on the instance collection and closes it
            // over ifcElementType, because the element class is known only as a System.Type.
            var ent = (IfcElement)model.Instances.GetType().GetMethods()
            .FirstOrDefault(m => m.Name == "New"
                                      && m.IsGenericMethod
                                      && m.GetParameters().Length == 0)
                        .MakeGenericMethod(ifcElementType).Invoke(model.Instances, null);

            ent.Name = name;


            // Containment uses the IfcRelContainedInSpatialStructure whose Name equals the spatial
            // element name, not the spatial element itself.
            model.Instances.FirstOrDefault<IfcRelContainedInSpatialStructure>(d => d.Name == parent).RelatedElements.Add(ent);

            // Geometry
            
            string bodyKind;

            // The representation type names the body kind only when all items share one class. A
            // mix, such as an IfcFacetedBrep with an IfcExtrudedAreaSolid, is labelled "Solid".
            if (bodies.All(item => item is IfcFacetedBrep))
            {
                bodyKind = "Brep";
            }
            else if (bodies.All(item => item is IfcExtrudedAreaSolid))
            {
                bodyKind = "SweptSolid";
            }
            else if (bodies.All(item => item is IfcAdvancedBrep))
            {
                bodyKind = "AdvancedBrep";
            }
            else if (bodies.All(item => item is IfcSweptDiskSolid))
            {
                bodyKind = "AdvancedSweptSolid";
            }
            else
            {
                bodyKind = "Solid";
            }

            IfcShapeRepresentation shapeRep = model.Instances.New<IfcShapeRepresentation>();
            // The first IfcGeometricRepresentationContext in the file is used for every created
            // shape.
            var model3d = model.Instances.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
            shapeRep.ContextOfItems = model3d;
            shapeRep.RepresentationType = bodyKind;
            shapeRep.RepresentationIdentifier = "Body";

            foreach (var item in bodies)
                shapeRep.Items.Add(item);

            IfcProductDefinitionShape shape = model.Instances.New<IfcProductDefinitionShape>();
            shape.Representations.Add(shapeRep);
            ent.Representation = shape;

            // Placement

            IfcLocalPlacement lp = model.Instances.New<IfcLocalPlacement>();
            // The placement sits at the origin with default axes, so body coordinates are read in
            // the frame of the bridge, road or building placement chosen below.
            IfcAxis2Placement3D ax3d = model.Instances.New<IfcAxis2Placement3D>();
            IfcCartesianPoint cP = model.Instances.New<IfcCartesianPoint>();
            cP.SetXYZ(0, 0, 0);
            ax3d.Location = cP;

            var bridge = model.Instances.FirstOrDefault<IfcBridge>();
            var road = model.Instances.FirstOrDefault<IfcRoad>();
            if (bridge != null)
            {
                lp.PlacementRelTo = bridge.ObjectPlacement;
            }
            else if (road != null)
            {
                lp.PlacementRelTo = road.ObjectPlacement;
            }
            else
            {
                lp.PlacementRelTo = model.Instances.FirstOrDefault<IfcBuilding>().ObjectPlacement;
            }

            lp.RelativePlacement = ax3d;
            ent.ObjectPlacement = lp;

            // Material

            model.Instances.FirstOrDefault<IfcRelAssociatesMaterial>(d => d.Name == material).RelatedObjects.Add(ent);

            // Properties

            var volumeMeasure = model.Instances.New<IfcQuantityVolume>();
            // The unit is looked up as the model's IfcSIUnit named CUBIC_METRE, and the volume
            // value is stored as passed in.
            volumeMeasure.Name = "NetVolume";
            volumeMeasure.VolumeValue = volume;
            volumeMeasure.Unit = model.Instances.FirstOrDefault<IfcSIUnit>(d => d.Name == IfcSIUnitName.CUBIC_METRE);

            var quantityset = model.Instances.New<IfcElementQuantity>();
            quantityset.Name = "BaseQuantities";
            quantityset.Quantities.Add(volumeMeasure);

            // One IfcRelDefinesByProperties per element links it to its own quantity set.
            var relVQ = model.Instances.New<IfcRelDefinesByProperties>();
            relVQ.RelatedObjects.Add(ent);
            relVQ.RelatingPropertyDefinition = quantityset;

            return ent;

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.elements;
            }
        }

        /// <summary>
        /// Grasshopper identifies the component by this Guid in saved definitions, so it must stay
        /// constant for existing files to reconnect.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("55D48E88-41F0-4677-9F58-239BEA7EFAD6"); }
        }
    }

    /// <summary>
    /// Describes the compiled Grasshopper library as a whole. Its Id identifies the library,
    /// separately from each component's ComponentGuid.
    /// </summary>
    public class ElementsInfo : GH_AssemblyInfo
    {
        public override string Name
        {
            get
            {
                return "Elements";
            }
        }
        public override Bitmap Icon
        {
            get
            {
                //Return a 24x24 pixel bitmap to represent this GHA library.
                return null;
            }
        }
        public override string Description
        {
            get
            {
                //Return a short string describing the purpose of this GHA library.
                return "";
            }
        }
        public override Guid Id
        {
            get
            {
                return new Guid("8BBB4675-58F9-4D79-A912-E4C8930D3898");
            }
        }

        public override string AuthorName
        {
            get
            {
                return "";
            }
        }
        public override string AuthorContact
        {
            get
            {
                return "";
            }
        }
    }

    
}
