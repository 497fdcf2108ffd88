/*
 * Adds IFC beams to a model stored on disk, as a Grasshopper component. SolveTaldeLorInstance
 * reads the inputs and checks the list lengths and the type string. It then opens the IFC file
 * from the path and credentials held by the incoming IfcBIM and confirms that the material and
 * spatial containers exist. Inside one transaction it builds either one beam per name or one beam
 * from all geometries, each through CreateBeam, which links representation, placement,
 * containment, material, volume quantity and predefined type. The model is saved back over the
 * same path, and a new IfcBIM for that path is output with the GlobalIds of the new beams.
 */
using Elements.Properties;
using Grasshopper.Kernel;
using IfcBIMmodel;
using TaldeLor.Licensing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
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
using static Elements.Properties.Resources;

namespace Elements
{
    public class Beams : TaldeLorBaseComponent
    {

        //**********Constructor**********        
        public Beams()
            : base("Beams", "IfcBeams", "Create IfcBeams and define its parameters (name, section, material...)", "TaldeLor", "03 MatchElements")
        {

        }

        //**********Register input parameters**********

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Inputs are registered in this order, so the indices 0, 2 and 5 passed to
            // CheckSingleItemInput below refer to IfcBIM, Material and Type.
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Names", "N", "Names of the beams", GH_ParamAccess.list);            
            pManager.AddTextParameter("Material", "M", "Material of the beams", GH_ParamAccess.item);
            pManager.AddTextParameter("SpatialElements", "SE", "Storeys or Bridge Parts of the beams", GH_ParamAccess.list);
            pManager.AddGenericParameter("GeometricalReps", "GP", "Geometrical representations of the beams (Breps, AdvancedBreps, SweptSolids, SweptDisks)", GH_ParamAccess.list);
            pManager.AddTextParameter("Type", "T", "Type of the beams (BEAM, CORNICE, DIAPHRAGM, EDGEBEAM, GIRDER_SEGMENT, HATSTONE, HOLLOWCORE, JOIST, LINTEL, PIERCAP, SPANDREL, T_BEAM, USERDEFINED:DEFINITION, NOTDEFINED)", GH_ParamAccess.item);
        }

        //**********Register output parameters**********
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // These output names are the keys used by DA.SetData and DA.SetDataList at the end of
            // the solve.
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("GlobalIDs", "GIDs", "GlobalIDs of the created beams", GH_ParamAccess.list);
        }

        //**********Registering solution**********
        protected override void SolveTaldeLorInstance(IGH_DataAccess DA)
        {
            //Declaring input variables            
            IfcBIM Host = default;
            var Names = new List<string>();
            string Material = null;
            var Spatial = new List<string>();
            var GeometricalRepresentations = new List<Geometries>();
            string Type = null;          

            //Getting the data
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcBIM")) return;            
            if (!GHInputUtils.CheckSingleItemInput(this, 2, "Material")) return;            
            if (!GHInputUtils.CheckSingleItemInput(this, 5, "Type")) return;            

            // Any failed read returns before the file is opened, leaving both outputs unset.
            if (!DA.GetData("IfcBIM", ref Host)) return;                
            if (!DA.GetDataList("Names", Names)) return;
            if (!DA.GetData("Material", ref Material)) return;
            if (!DA.GetDataList("SpatialElements", Spatial)) return;            
            if (!DA.GetDataList("GeometricalReps", GeometricalRepresentations)) return;
            if (!DA.GetData("Type", ref Type)) return;            

            //Input checks
            if (Names.Count != Spatial.Count)
            {
                // Names and SpatialElements are paired by index, so name i is placed in spatial
                // element i.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All list inputs must have the same number of items");
                return;                
            }

            // This check fails only when the geometry count differs from the name count and there
            // is more than one name. With one name, any number of geometries passes and all go to
            // that single beam: 1 name with 3 geometries is accepted, while 2 names with 3
            // geometries is rejected.
            if (GeometricalRepresentations.Count != Names.Count && GeometricalRepresentations.Count != Names.Count && Names.Count != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Multiple geometries can be added to an entity only for a single element");
                return;
            }

            var PredefinedType = new List<string> { "BEAM", "CORNICE", "DIAPHRAGM", "EDGEBEAM", "GIRDER_SEGMENT", "HATSTONE", "HOLLOWCORE", "JOIST", "LINTEL", "PIERCAP", "SPANDREL", "T_BEAM", "NOTDEFINED" };
            // Any type outside the fixed list must start with "USERDEFINED:", and CreateBeam
            // stores the text after that prefix as the beam's ObjectType.
            if (!PredefinedType.Contains(Type) && !Type.StartsWith("USERDEFINED:"))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more types of the elements are not a standard type, please read input description");
                return;
            }

            //Declaring other variables
            string path = Host.Path;
            // Path and credentials are reused both to open the file and to build the output
            // IfcBIM.
            var credentials = Host.credentials;
            var created_elements = new List<string>();

            //Open model
            using (var m = IfcStore.Open(path, credentials))
            {
                //Checking that material, contexts and bridge parts/storeys exist 
                if (m.Instances.FirstOrDefault<IfcMaterial>(d => d.Name == Material) == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more materials do not exist in the IFC file, please check your inputs"); return; }
                // The kind of container depends on what the model holds. If there is a bridge,
                // every spatial name is checked against IfcBridgePart; otherwise, if there is a
                // road, against IfcRoadPart; otherwise against IfcBuildingStorey. CreateBeam uses
                // the same bridge, road, building order for placement.
                var bridge = m.Instances.FirstOrDefault<IfcBridge>();
                var road = m.Instances.FirstOrDefault<IfcRoad>();
                if (bridge != null)
                {
                    foreach (var parent in Spatial)
                    {
                        if (m.Instances.Where<IfcBridgePart>(d => d.Name == parent).Count() == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more bridge parts do not exist in the IFC file, please check your inputs"); return; }
                    }
                }
                else if (road != null) 
                {
                    foreach (var parent in Spatial)
                    {
                        if (m.Instances.Where<IfcRoadPart>(d => d.Name == parent).Count() == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more road parts do not exist in the IFC file, please check your inputs"); return; }
                    }
                }
                else 
                {
                    foreach (var parent in Spatial)
                    {
                        if (m.Instances.Where<IfcBuildingStorey>(d => d.Name == parent).Count() == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more storeys do not exist in the IFC file, please check your inputs"); return; }
                    }
                }                

                //Ownership History
                IfcOwnershipUtils.ReuseExistingOwnerHistory(m);

                //Created elements
                using (var txn = m.BeginTransaction("Creating content"))
                {
                    // With several names, each geometry i becomes its own beam named Names[i] in
                    // Spatial[i], with its own volume; the length checks above keep i within all
                    // three lists.
                    if (Names.Count > 1)
                    {
                        //Multiple elements                        
                        for (int i = 0; i < GeometricalRepresentations.Count; i++)
                        {
                            var bodies = new List<IfcRepresentationItem>();
                            // CreateBody returns a pair: the IFC representation item and the
                            // volume of that geometry.
                            var basebody = CreateBodies.CreateBody(m, GeometricalRepresentations[i], Names[i]);
                            bodies.Add(basebody.Item1);
                            var basevolume = basebody.Item2;
                            
                            var created_element = CreateBeam(m, bodies, Names[i], Material, Spatial[i], Type, basevolume);
                            //Output
                            created_elements.Add(created_element.GlobalId);
                        }
                    }
                    else
                    {
                        //Single element with multiple geometries                        
                        var bodies = new List<IfcRepresentationItem>();
                        // The volumes of all geometries are summed, so bodies of 0.4 and 1.1 give
                        // a NetVolume of 1.5 for the single beam.
                        double basevolume = 0;
                        for (int i = 0; i < GeometricalRepresentations.Count; i++)
                        {
                            var basebody = CreateBodies.CreateBody(m, GeometricalRepresentations[i], Names[0]);
                            bodies.Add(basebody.Item1);
                            basevolume = basevolume + basebody.Item2;
                        }
                        var created_element = CreateBeam(m, bodies, Names[0], Material, Spatial[0], Type, basevolume);
                        //Output
                        created_elements.Add(created_element.GlobalId);
                    }
                    // The commit happens before SaveAs, so the new entities are part of the model
                    // when it is written to the file.
                    txn.Commit();
                }
                // The file is overwritten in place while the store is still open. The new IfcBIM
                // points at the same path, so downstream components reopen the updated model.
                m.SaveAs(path, StorageType.Ifc);
                var newIfcBIM = new IfcBIM(path, credentials);
                DA.SetData("IfcBIM", newIfcBIM);                
            }
            // GlobalIDs is set after the store is disposed; it lists ids in creation order,
            // matching the order of the names, or holds a single id for the one-beam case.
            DA.SetDataList("GlobalIDs", created_elements);
        }

        //**********Creating a beam object******** 
        private static IfcBeam CreateBeam(IfcStore model, List<IfcRepresentationItem> bodies, string name, string material, string parent, string elemType, double volume)
        {
            // Creates the beam and its linked entities in the caller's open transaction. Each call
            // builds fresh representation, placement and quantity entities rather than sharing
            // them between beams.
            var beam = model.Instances.New<IfcBeam>(c =>
            {
                c.Name = name;
            });

            //Filling aggregate
            model.Instances.FirstOrDefault<IfcRelContainedInSpatialStructure>(d => d.Name == parent).RelatedElements.Add(beam);

            //Representation
            string representationType; //="Brep", "SweptSolid", "Tessellation", "SurfaceModel", "AdvancedBrep", "BoundingBox", "CoordinateOperation", "Curve2D","FastrackMask", "GeometricCurveSet", "MappedRepresentation", "Point", "SectionedSpine", "SegmentedCurve", "Annotation2D", "CoveredText", "Text", "Scan", "Solid", "FaceBasedSurfaceModel", "AdvancedFace", "AdvancedSweptSolid", "Arc",
            // A specific representation type is set only when every body has the same class; a mix
            // such as one IfcFacetedBrep and one IfcExtrudedAreaSolid falls to "Solid".
            if (bodies.All(item => item is IfcFacetedBrep)) { representationType = "Brep"; } //All standard breps
            else if (bodies.All(item => item is IfcExtrudedAreaSolid)) { representationType = "SweptSolid"; } //All swept solid
            else if (bodies.All(item => item is IfcAdvancedBrep)) { representationType = "AdvancedBrep"; } //All advance breps
            else if (bodies.All(item => item is IfcSweptDiskSolid)) { representationType = "AdvancedSweptSolid"; } 
            else { representationType = "Solid"; } //Undetermined case

            IfcShapeRepresentation rep = model.Instances.New<IfcShapeRepresentation>();
            // The first geometric representation context found in the model becomes the context
            // for the body.
            rep.ContextOfItems = model.Instances.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
            rep.RepresentationType = representationType;
            rep.RepresentationIdentifier = "Body";
            foreach (var brep in bodies)
            {
                rep.Items.Add(brep);
            }
            IfcProductDefinitionShape shape = model.Instances.New<IfcProductDefinitionShape>();            
            shape.Representations.Add(rep);
            beam.Representation = shape;
 
            //Placement
            var localPlacement = model.Instances.New<IfcLocalPlacement>();

            // The placement is an origin point with no axis or reference direction, so body
            // coordinates are taken directly in the parent's coordinate system.
            IfcAxis2Placement3D axis2Placement3D = model.Instances.New<IfcAxis2Placement3D>();
            IfcCartesianPoint cartesianPoint = model.Instances.New<IfcCartesianPoint>();
            cartesianPoint.SetXYZ(0, 0, 0);
            axis2Placement3D.Location = cartesianPoint;

            //Placing
            IfcBridge bridge = model.Instances.FirstOrDefault<IfcBridge>();
            IfcRoad road = model.Instances.FirstOrDefault<IfcRoad>();
            // The parent placement follows the same bridge, then road, then building order used
            // when the spatial elements were validated.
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
                localPlacement.PlacementRelTo = model.Instances.FirstOrDefault<IfcBuilding>().ObjectPlacement;
            }                
            localPlacement.RelativePlacement = axis2Placement3D;
            beam.ObjectPlacement = localPlacement;

            //Associating the material to the beam
            var material_ = model.Instances.FirstOrDefault<IfcRelAssociatesMaterial>(d => d.Name == material);
            // The material link is the IfcRelAssociatesMaterial whose Name equals the material
            // input, so the beam joins an existing association instead of getting a new one.
            material_.RelatedObjects.Add(beam);

            //Creating a quantity object
            IfcQuantityVolume ifcQuantity_ = model.Instances.New<IfcQuantityVolume>(p =>
            {
                p.Name = "NetVolume";                
                p.VolumeValue = volume;
                // The unit is the model's SI unit named CUBIC_METRE, looked up by its unit name.
                p.Unit = model.Instances.FirstOrDefault<IfcSIUnit>(d => d.Name == IfcSIUnitName.CUBIC_METRE);
            });
            //Creating the relationship
            IfcElementQuantity elemQuant = model.Instances.New<IfcElementQuantity>(p =>
            {
                p.Name = "BaseQuantities";
                p.Quantities.Add(ifcQuantity_);                
            });
            // This relationship attaches the BaseQuantities set, which holds NetVolume, to the
            // beam.
            var relQuant = model.Instances.New<IfcRelDefinesByProperties>();
            relQuant.RelatedObjects.Add(beam);
            relQuant.RelatingPropertyDefinition = elemQuant;

            //Setting the product type of the created element            
            var enumType = IfcBeamTypeEnum.BEAM;
            // Each fixed type string maps to the enum value of the same name; BEAM is the preset
            // starting value.
            if (elemType == "BEAM") { enumType = IfcBeamTypeEnum.BEAM; }
            else if (elemType == "CORNICE") { enumType = IfcBeamTypeEnum.CORNICE; }
            else if (elemType == "DIAPHRAGM") { enumType = IfcBeamTypeEnum.DIAPHRAGM; }
            else if (elemType == "EDGEBEAM") { enumType = IfcBeamTypeEnum.EDGEBEAM; }
            else if (elemType == "GIRDER_SEGMENT") { enumType = IfcBeamTypeEnum.GIRDER_SEGMENT; }
            else if (elemType == "HATSTONE") { enumType = IfcBeamTypeEnum.HATSTONE; }
            else if (elemType == "HOLLOWCORE") { enumType = IfcBeamTypeEnum.HOLLOWCORE; }
            else if (elemType == "JOIST") { enumType = IfcBeamTypeEnum.JOIST; }
            else if (elemType == "LINTEL") { enumType = IfcBeamTypeEnum.LINTEL; }
            else if (elemType == "PIERCAP") { enumType = IfcBeamTypeEnum.PIERCAP; }
            else if (elemType == "SPANDREL") { enumType = IfcBeamTypeEnum.SPANDREL; }
            else if (elemType == "T_BEAM") { enumType = IfcBeamTypeEnum.T_BEAM; }
            else if (elemType.StartsWith("USERDEFINED:"))
            {
                enumType = IfcBeamTypeEnum.USERDEFINED;
                // "USERDEFINED:" is 12 characters long, so Substring(12) keeps the text after the
                // colon: "USERDEFINED:Precast" gives the ObjectType "Precast".
                string definition = elemType.Substring(12);
                beam.ObjectType = definition;
            }
            else if (elemType == "NOTDEFINED") { enumType = IfcBeamTypeEnum.NOTDEFINED; }
            beam.PredefinedType = enumType;
            return beam;
        }

        //**********Icon**********
        protected override Bitmap Icon => Resources.beams;

        //**********Component Guid**********
        public override Guid ComponentGuid => new Guid("BABDD8F0-812C-40CF-AB99-FB91BC41A3DC");
    }
}
