/*
 * Adds one IfcSensor per input row to an IFC file on disk and returns a reloaded model, the new
 * GlobalIds and preview cubes. SolveMatchFEMInstance validates the parallel lists, the scale and
 * the type strings, then builds a cube at each location. It reopens the incoming model's file,
 * checks that every parent exists, and in one transaction turns each cube into a faceted body
 * passed to CreateSensor. CreateSensor attaches representation, placement, spatial container, a
 * connection to the parent, an optional unit property set and the predefined type. The file is
 * then overwritten in place.
 */
using Grasshopper.Kernel;

using IfcBIMmodel;

using Rhino.Geometry;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4x3.BuildingControlsDomain;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.PropertyResource;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.GeometricModelResource;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc4x3.UtilityResource;
using Xbim.IO;

namespace Sensors
{
    public class SensorsComponent : MatchFEM.Licensing.MatchFEMBaseComponent
    {
        public SensorsComponent()
          : base(" Sensors", "IfcSensor", "Create IfcSensors and define its parameters (name,location,parent...)", "MatchFEM", "05 MatchIoT") { }

        /// <summary>
        /// Indices 0 to 7 are read by position in SolveMatchFEMInstance, and only Unit (index 6) is
        /// optional. Reordering these lines shifts every index there.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Names", "N", "Name of the sensors", GH_ParamAccess.list);
            pManager.AddTextParameter("Description", "D", "Description of the sensors", GH_ParamAccess.list);
            pManager.AddTextParameter("Parent", "P", "Global ID of the sensors element parent", GH_ParamAccess.list);
            pManager.AddPointParameter("Location", "L", "3D Point location of the sensors", GH_ParamAccess.list);
            pManager.AddTextParameter("Types", "T", "Types of the sensors (CO2SENSOR, CONDUCTANCESENSOR, CONTACTSENSOR, COSENSOR, EARTHQUAKESENSOR, FIRESENSOR, FLOWSENSOR, FOREIGNOBJECTDETECTIONSENSOR, FROSTSENSOR, GASSENSOR, HEATSENSOR, HUMIDITYSENSOR, IDENTIFIERSENSOR, IONCONCENTRATIONSENSOR, LEVELSENSOR, LIGHTSENSOR, MOISTURESENSOR, MOVEMENTSENSOR, OBSTACLESENSOR, PHSENSOR, PRESSURESENSOR, RADIATIONSENSOR, RADIOACTIVITYSENSOR, RAINSENSOR, SMOKESENSOR, SNOWDEPTHSENSOR, SOUNDSENSOR, TEMPERATURESENSOR, TRAINSENSOR, TURNOUTCLOSURESENSOR, WHEELSENSOR, WINDSENSOR, USERDEFINED:DEFINITION, NOTDEFINED)", GH_ParamAccess.list);
            pManager.AddTextParameter("Unit", "U", "Unit of measure", GH_ParamAccess.list);
            pManager.AddNumberParameter("Display Scale", "DS", "Display scale of the sensors", GH_ParamAccess.item);
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("GlobalIDs", "GIDs", "GlobalIDs of the created sensors", GH_ParamAccess.list);
            pManager.AddBrepParameter("Sensors Display", "SP", "Display of the sensors", GH_ParamAccess.list);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            IfcBIMmodel.IfcBIM ifcbimModel = null;
            List<string> name = new List<string>();
            List<string> description = new List<string>();
            List<string> Parents = new List<string>();
            List<Point3d> Locations = new List<Point3d>();
            List<string> Types = new List<string>();
            List<string> Units = new List<string>();
            double DisplayScale = 0;

            if (!DA.GetData(0, ref ifcbimModel))
                return;
            if (!DA.GetDataList(1, name))
                return;
            if (!DA.GetDataList(2, description))
                return;
            if (!DA.GetDataList(3, Parents))
                return;
            if (!DA.GetDataList(4, Locations))
                return;
            if (!DA.GetDataList(5, Types))
                return;
            // A missing Unit list becomes null. That switches the count check to ignore units and
            // makes CreateSensor skip the property set.
            if (!DA.GetDataList(6, Units))
            {
                Units = null;
            }
            if (!DA.GetData(7, ref DisplayScale))
                return;
            // Lists are matched by index, so row i of names, descriptions, parents, locations,
            // types and units describes one sensor. Differing counts stop the solve before the
            // file is opened.
            if (Units == null)
            {
                if (name.Count != description.Count || name.Count != Parents.Count || name.Count != Locations.Count || name.Count != Types.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All list inputs must have the same number of items");
                    return;
                }
            }
            else
            {
                if (name.Count != description.Count || name.Count != Parents.Count || name.Count != Locations.Count || name.Count != Units.Count || name.Count != Types.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All list inputs must have the same number of items");
                    return;
                }
            }

            // A scale of zero would give a zero-sized display cube, so zero and negative values
            // are rejected.
            if (DisplayScale <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sensors display scale must be greater than 0");
                return;
            }

            // These are the accepted type strings, matched case-sensitively. Any string beginning
            // with "USERDEFINED:" also passes and carries its own label after the colon.
            List<string> IfcSessorList = new List<string>
            {
                "CO2SENSOR",
                "CONDUCTANCESENSOR",
                "CONTACTSENSOR",
                "COSENSOR",
                "EARTHQUAKESENSOR",
                "FIRESENSOR",
                "FLOWSENSOR",
                "FOREIGNOBJECTDETECTIONSENSOR",
                "FROSTSENSOR",
                "GASSENSOR",
                "HEATSENSOR",
                "HUMIDITYSENSOR",
                "IDENTIFIERSENSOR",
                "IONCONCENTRATIONSENSOR",
                "LEVELSENSOR",
                "LIGHTSENSOR",
                "MOISTURESENSOR",
                "MOVEMENTSENSOR",
                "OBSTACLESENSOR",
                "PHSENSOR",
                "PRESSURESENSOR",
                "RADIATIONSENSOR",
                "RADIOACTIVITYSENSOR",
                "RAINSENSOR",
                "SMOKESENSOR",
                "SNOWDEPTHSENSOR",
                "SOUNDSENSOR",
                "TEMPERATURESENSOR",
                "TRAINSENSOR",
                "TURNOUTCLOSURESENSOR",
                "WHEELSENSOR",
                "WINDSENSOR",
                "USERDEFINED",
                "NOTDEFINED",
            };

            // One bad entry rejects the whole batch before any geometry or file work is done.
            for (int i = 0; i < Types.Count; i++)
            {
                if (!IfcSessorList.Contains(Types[i]) && !Types[i].StartsWith("USERDEFINED:"))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more types of the sensors are not a standard type, please read input description");
                    return;
                }
            }

            List<Box> boxes = new List<Box>();

            // The cube edge scales with DisplayScale: a scale of 2 gives 0.15 * 2 = 0.3 model
            // units per edge.
            double sideLength = 0.15 * DisplayScale;
            
            foreach (var pt in Locations)
            {
                // Lowering the base plane by half an edge and spanning Z from 0 to a full edge
                // centres the cube on the point. For example, with an edge of 0.3 and a point at z
                // = 1, the cube runs from z = 0.85 to z = 1.15.
                Point3d centerPt = pt - Vector3d.ZAxis * (sideLength / 2);

                // Crear un plano horizontal (XY) en esa ubicación
                Plane basePlane = new Plane(centerPt, Vector3d.ZAxis);

                // Crear la caja desde el plano, con ejes X, Y, Z
                Box box = new Box(
                    basePlane,
                    new Interval(-sideLength / 2, sideLength / 2),
                    new Interval(-sideLength / 2, sideLength / 2),
                    new Interval(0, sideLength)
                );

                boxes.Add(box);
            }



            string path = ifcbimModel.Path;
            Xbim.Ifc.XbimEditorCredentials credentials = ifcbimModel.credentials;
            List<string> GlobalIDs = new List<string>();

            // The file is reopened from disk on every solve, so the edits below land in the file
            // named by the incoming model's Path.
            using (var model = Xbim.Ifc.IfcStore.Open(path, credentials))
            {
                // All parents are checked before the transaction starts, so a missing parent
                // returns without creating or saving anything. Each input string is cast to
                // IfcGloballyUniqueId and compared against the stored GlobalIds.
                for (int j = 0; j < Parents.Count; j++)
                {
                    var parentElement = model.Instances.FirstOrDefault<IfcElement>(d => d.GlobalId == (IfcGloballyUniqueId)Parents[j]);
                    if (parentElement == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more element parents do not exist in the IFC file, please check your inputs");
                        return;
                    }
                }

                IfcOwnershipUtils.ReuseExistingOwnerHistory(model);

                // All sensors are created in this one transaction and committed together. If an
                // exception occurs partway through, Commit is never reached.
                using (ITransaction txn = model.BeginTransaction("Creating content"))
                {
                    for (int i = 0; i < name.Count; i++)
                    {
                        // Obtain Body vertices
                        Brep BrepBox = boxes[i].ToBrep();
                        // The mass properties supply the centroid and volume. Together with the
                        // vertex data from BrepVertices.brepVertices, they form the FacetedBrep
                        // passed to CreateBodies.CreateBody, and only Item1 of its result is used
                        // as the sensor body.
                        var BrepProperties = VolumeMassProperties.Compute(BrepBox);
                        var vertices = BrepVertices.brepVertices(BrepBox);
                        Point3d basePoint = BrepProperties.Centroid;
                        double v = BrepProperties.Volume;
                        FacetedBrep brep = new FacetedBrep(basePoint, vertices.Item1, vertices.Item2, v);
                        var body = IfcBIMmodel.CreateBodies.CreateBody(model, brep, name[i]).Item1;
                        // Parents[i] is looked up again inside CreateSensor, which relies on the
                        // existence check made above. Units[i] is passed only when a Unit list was
                        // supplied.
                        var mySensor = CreateSensor(model, name[i], description[i], Parents[i], body, Types[i], Units != null ? Units[i] : null);
                        GlobalIDs.Add((string)mySensor.GlobalId);
                    }

                    txn.Commit();
                }
                // The committed model overwrites the file at path before a fresh IfcBIM is built
                // from that same path and credentials.
                model.SaveAs(path, StorageType.Ifc, null);
                var ifcbimmodel = new IfcBIMmodel.IfcBIM(path, credentials); 
                DA.SetData(0, ifcbimmodel);
                DA.SetDataList(1, GlobalIDs);
                // The preview boxes are the same cubes that were converted to IFC bodies, listed
                // in input order.
                DA.SetDataList(2, boxes);
            }
        }

        /// <summary>
        /// Creates one sensor and its relations in the open model. It is called inside the
        /// transaction opened by SolveMatchFEMInstance, and parent must be the GlobalId of an
        /// existing IfcElement.
        /// </summary>
        private static IfcSensor CreateSensor(IfcStore model, string name, string description, string parent, IfcRepresentationItem body, string elemType, string unit)
        {
            IfcSensor mySensor = model.Instances.New<IfcSensor>(c =>
            {
                c.Name = (IfcLabel)name;
            });
            mySensor.Description = (IfcText)description;

            var shape = model.Instances.New<IfcShapeRepresentation>();
            // The first geometric representation context in the file is used. If the file has
            // none, ContextOfItems stays null.
            var modelContext = model.Instances.OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
            shape.ContextOfItems = modelContext;
            shape.RepresentationType = (IfcLabel)"Solid";
            shape.RepresentationIdentifier = (IfcLabel)"Body";
            shape.Items.Add(body);

            var productShape = model.Instances.New<IfcProductDefinitionShape>();
            productShape.Representations.Add(shape);
            mySensor.Representation = productShape;

            var ifcLocalPlacement1 = model.Instances.New<IfcLocalPlacement>();
            var ax2Placement3D = model.Instances.New<IfcAxis2Placement3D>();

            var cp = model.Instances.New<IfcCartesianPoint>();
            // The placement itself is an origin point relative to the chosen parent placement and
            // adds no offset of its own.
            cp.SetXYZ(0, 0, 0);
            ax2Placement3D.Location = cp;

            // Placement is relative to the first IfcBridge when the file has one, otherwise to the
            // first IfcBuilding. If the file has neither, PlacementRelTo is null.
            if (model.Instances.FirstOrDefault<IfcBridge>() == null)
            {
                ifcLocalPlacement1.PlacementRelTo = model.Instances.FirstOrDefault<IfcBuilding>()?.ObjectPlacement;
            }
            else
            {
                ifcLocalPlacement1.PlacementRelTo = model.Instances.FirstOrDefault<IfcBridge>().ObjectPlacement;
            }

            ifcLocalPlacement1.RelativePlacement = ax2Placement3D;
            mySensor.ObjectPlacement = ifcLocalPlacement1;

            // First throws if no element has this GlobalId, so this call depends on the caller's
            // existence check.
            var parentElement = model.Instances.OfType<IfcElement>().First(d => d.GlobalId == (IfcGloballyUniqueId)parent);

            // The sensor joins the containment relation whose Name equals the name of the parent's
            // container, and the first such relation is used. If none matches, the sensor is added
            // to no container.
            var containerName = parentElement.IsContainedIn?.Name;
            string spatialStrucName = containerName.HasValue ? (string)containerName.Value : null;

            model.Instances.FirstOrDefault<IfcRelContainedInSpatialStructure>(d => d.Name == (IfcLabel)spatialStrucName)?.RelatedElements.Add(mySensor);

            // The relation is named after the parent, then a plus sign, then the sensor. A parent
            // without a name gives "+" followed by the sensor name.
            var relConnects = model.Instances.New<IfcRelConnectsElements>();
            
            relConnects.RelatingElement = parentElement;
            relConnects.RelatedElement = mySensor;
            relConnects.Name = (IfcLabel)((parentElement.Name.HasValue ? (string)parentElement.Name.Value : null) + "+" + name);

            // Each sensor with a unit gets its own property set, which holds a single
            // SensorUnitOfMeasure label.
            if (unit != null)
            {
                var property = model.Instances.New<IfcPropertySet>();
                property.Name = (IfcLabel)"SensorsProperties";
                var unitProperty = model.Instances.New<IfcPropertySingleValue>();
                unitProperty.Name = (IfcIdentifier)"SensorUnitOfMeasure";

                unitProperty.NominalValue = (IfcLabel)unit;
                property.HasProperties.Add(unitProperty);

                var relDefinesByProperties = model.Instances.New<IfcRelDefinesByProperties>();
                relDefinesByProperties.RelatedObjects.Add(mySensor);
                relDefinesByProperties.RelatingPropertyDefinition = property;
            }

            // The CO2SENSOR start value is replaced by the chain below for every string that the
            // caller's validation lets through.
            IfcSensorTypeEnum TypeOfSesnor = IfcSensorTypeEnum.CO2SENSOR;

            if (elemType == "CO2SENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.CO2SENSOR;
            }
            else if (elemType == "CONDUCTANCESENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.CONDUCTANCESENSOR;
            }
            else if (elemType == "CONTACTSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.CONTACTSENSOR;
            }
            else if (elemType == "COSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.COSENSOR;
            }
            else if (elemType == "EARTHQUAKESENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.EARTHQUAKESENSOR;
            }
            else if (elemType == "FIRESENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.FIRESENSOR;
            }
            else if (elemType == "FLOWSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.FLOWSENSOR;
            }
            else if (elemType == "FOREIGNOBJECTDETECTIONSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.FOREIGNOBJECTDETECTIONSENSOR;
            }
            else if (elemType == "FROSTSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.FROSTSENSOR;
            }
            else if (elemType == "GASSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.GASSENSOR;
            }
            else if (elemType == "HEATSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.HEATSENSOR;
            }
            else if (elemType == "HUMIDITYSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.HUMIDITYSENSOR;
            }
            else if (elemType == "IDENTIFIERSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.IDENTIFIERSENSOR;
            }
            else if (elemType == "IONCONCENTRATIONSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.IONCONCENTRATIONSENSOR;
            }
            else if (elemType == "LEVELSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.LEVELSENSOR;
            }
            else if (elemType == "LIGHTSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.LIGHTSENSOR;
            }
            else if (elemType == "MOISTURESENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.MOISTURESENSOR;
            }
            else if (elemType == "MOVEMENTSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.MOVEMENTSENSOR;
            }
            else if (elemType == "OBSTACLESENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.OBSTACLESENSOR;
            }
            else if (elemType == "PHSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.PHSENSOR;
            }
            else if (elemType == "PRESSURESENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.PRESSURESENSOR;
            }
            else if (elemType == "RADIATIONSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.RADIATIONSENSOR;
            }
            else if (elemType == "RADIOACTIVITYSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.RADIOACTIVITYSENSOR;
            }
            else if (elemType == "RAINSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.RAINSENSOR;
            }
            else if (elemType == "SMOKESENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.SMOKESENSOR;
            }
            else if (elemType == "SNOWDEPTHSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.SNOWDEPTHSENSOR;
            }
            else if (elemType == "SOUNDSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.SOUNDSENSOR;
            }
            else if (elemType == "TEMPERATURESENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.TEMPERATURESENSOR;
            }
            else if (elemType == "TRAINSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.TRAINSENSOR;
            }
            else if (elemType == "TURNOUTCLOSURESENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.TURNOUTCLOSURESENSOR;
            }
            else if (elemType == "WHEELSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.WHEELSENSOR;
            }
            else if (elemType == "WINDSENSOR")
            {
                TypeOfSesnor = IfcSensorTypeEnum.WINDSENSOR;
            }
            else if (elemType.StartsWith("USERDEFINED:"))
            {
                // The "USERDEFINED:" prefix test comes before the plain USERDEFINED test.
                // Substring(12) drops that 12-character prefix, so "USERDEFINED:Vibration" stores
                // the ObjectType "Vibration".
                TypeOfSesnor = IfcSensorTypeEnum.USERDEFINED;
                string objectType = elemType.Substring(12); // Extrae todo después del ':'
                mySensor.ObjectType = (IfcLabel)objectType;
            }
            else if (elemType == "NOTDEFINED")
            {
                TypeOfSesnor = IfcSensorTypeEnum.NOTDEFINED;
            }
            else if (elemType == "USERDEFINED")
            {
                // Plain USERDEFINED sets the enum but leaves ObjectType unset.
                TypeOfSesnor = IfcSensorTypeEnum.USERDEFINED;
            }

            mySensor.PredefinedType = TypeOfSesnor;

            return mySensor;
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.sensors;

        /// <summary>
        /// This GUID identifies the component in saved Grasshopper definitions, so changing it
        /// detaches existing instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("D3F6C3C4-18FF-4DE4-AF67-97F390DBDCC4");
    }
}
