/*
 * Checks that SensorsComponent writes IfcSensor entities into the IFC file of a house built in
 * this class's temp folder. Each test builds a fresh model with one column and runs the component.
 * It then reopens the file at model.Path with IfcStore and reads back the sensor's name, type,
 * storey, placement, geometry, link to its parent and unit property. Runs that fail an input check
 * must report exactly one error.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using IfcBIMmodel;
using MatchFEM.Example;
using Rhino.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4x3.BuildingControlsDomain;
using Xbim.Ifc4x3.GeometricModelResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.PropertyResource;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc4x3.SharedBldgElements;
using Xunit;
using static MatchFEM.Tests.Plugin;

namespace MatchFEM.Tests
{
    public class SensorsModelTests : TempFolder
    {
        /// <summary>A building with a column C1 on the storey Ground, made with the Models, Geometry and Elements components.</summary>
        private (IfcBIM model, string column) BuildingWithAColumn()
        {
            // A 0.4 × 0.4 × 3 column of C30/37 on the Ground storey.
            var model = AddElements("Columns", House(dir, "C30/37"), "Ground", "COLUMN", "C30/37", ("C1", "{ box: [[0,0,0],[0.4,0.4,3]] }"));
            // The column's GlobalId is read from the written file. The using block closes the
            // store before any component writes the file again.
            using (var m = IfcStore.Open(model.Path)) return (model, m.Instances.FirstOrDefault<IfcColumn>().GlobalId);
        }

        /// <summary>
        /// Wraps the component for one sensor, T1, at (0.2, 0.2, 1.5). Unit is added only when
        /// given, so runs without it show that the input is optional.
        /// </summary>
        private static GH_Component Sensors(IfcBIM model, string parent, string type = "TEMPERATURESENSOR", double scale = 1, List<string> units = null)
        {
            var inputs = new List<(string, object)> { ("IfcBIM", model), ("Names", L("T1")), ("Description", L("Core temperature")),
                ("Parent", L(parent)), ("Location", L(new Point3d(0.2, 0.2, 1.5))), ("Types", L(type)),
                ("Display Scale", scale) };
            if (units != null) inputs.Add(("Unit", units));
            return Run("SensorsComponent", inputs.ToArray());
        }

        [Fact]
        public void SensorsSitOnTheirParentElement()
        {
            var (model, column) = BuildingWithAColumn();
            var c = Sensors(model, column, units: L("°C"));
            Assert.Empty(Messages(c));
            var box = (Box)Host.Value(c, "Sensors Display");
            // At display scale 1 the display is a cube of side 0.15.
            Assert.Equal(0.15 * 0.15 * 0.15, VolumeMassProperties.Compute(box.ToBrep()).Volume, 9);

            using (var m = IfcStore.Open(model.Path))
            {
                var sensor = m.Instances.OfType<IfcSensor>().Single();
                Assert.Equal(("T1", "Core temperature", IfcSensorTypeEnum.TEMPERATURESENSOR), ((string)sensor.Name, (string)sensor.Description, sensor.PredefinedType));
                Assert.Equal((string)sensor.GlobalId, Host.Value(c, "GlobalIDs"));
                // The sensor is held in the storey that holds its parent column.
                Assert.Equal("Ground", (string)sensor.IsContainedIn.Name);
                Assert.IsType<IfcFacetedBrep>(((IfcShapeRepresentation)sensor.Representation.Representations.Single()).Items.Single());
                // The sensor is placed relative to the building's placement.
                Assert.Same(m.Instances.FirstOrDefault<IfcBuilding>().ObjectPlacement, sensor.ObjectPlacement.PlacementRelTo);
                var connection = m.Instances.OfType<IfcRelConnectsElements>().Single();
                // The connection runs from parent to sensor and is named parent name + sensor
                // name.
                Assert.Equal((column, "C1+T1"), ((string)connection.RelatingElement.GlobalId, (string)connection.Name));
                Assert.Same(sensor, connection.RelatedElement);
                // The sensor's one property set holds just the unit.
                var unit = (IfcPropertySingleValue)m.Instances.OfType<IfcRelDefinesByProperties>().Where(r => r.RelatedObjects.Contains(sensor))
                    .Select(r => (IfcPropertySet)r.RelatingPropertyDefinition).Single().HasProperties.Single();
                Assert.Equal(("SensorUnitOfMeasure", "°C"), ((string)unit.Name, unit.NominalValue.ToString()));
            }

            // a parent held in no storey gives a sensor held in none
            string beam;
            using (var m = IfcStore.Open(model.Path))
            {
                // A beam added straight through xBIM with no storey, then saved over the model
                // file so the component sees it.
                using (var txn = m.BeginTransaction("Beam")) { beam = m.Instances.New<IfcBeam>(b => b.Name = "B1").GlobalId; txn.Commit(); }
                m.SaveAs(model.Path);
            }
            Assert.Empty(Messages(Sensors(model, beam)));
            // Last picks this run's sensor, since the first test's sensor is still in the file.
            using (var m = IfcStore.Open(model.Path))
                Assert.Null(m.Instances.OfType<IfcSensor>().Last().IsContainedIn);
        }

        [Fact]
        public void SensorsChecksItsInputs()
        {
            var (model, column) = BuildingWithAColumn();
            // Each bad input yields exactly one error.
            Assert.Equal(new[] { "Error: One or more types of the sensors are not a standard type, please read input description" }, Messages(Sensors(model, column, "THERMOMETER")));
            Assert.Equal(new[] { "Error: Sensors display scale must be greater than 0" }, Messages(Sensors(model, column, scale: 0)));
            Assert.Equal(new[] { "Error: All list inputs must have the same number of items" }, Messages(Sensors(model, column, units: L("°C", "%"))));
            Assert.Equal(new[] { "Error: One or more element parents do not exist in the IFC file, please check your inputs" }, Messages(Sensors(model, "0000000000000000000000")));

            // USERDEFINED with a colon keeps the text after it as ObjectType, and bare USERDEFINED
            // is accepted as well.
            Sensors(model, column, "USERDEFINED:fibre optic");
            Sensors(model, column, "USERDEFINED");
            using (var m = IfcStore.Open(model.Path))
            {
                var sensors = m.Instances.OfType<IfcSensor>().ToList();
                Assert.Equal(2, sensors.Count(s => s.PredefinedType == IfcSensorTypeEnum.USERDEFINED));
                // For sensors[0] to be the fibre optic one, the four failing runs above must have
                // written no sensor.
                Assert.Equal("fibre optic", (string)sensors[0].ObjectType);
            }
        }
    }
}
