/*
 * Builds circular cross sections in an IFC structural model file. The solve method checks that the
 * name and radius lists pair up and that every radius is positive. It computes thirteen section
 * values per radius, writes each section into the stored file in one transaction, saves the file
 * back to the same path, and outputs a fresh handle to it. The value order is shared by three
 * places: the computed list, the name list on the outputs, and the indices read when writing
 * properties. Changing one of them means changing all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using IfcBIMmodel;
using System.Drawing;
using Xbim.Ifc;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.GeometryResource;
using Grasshopper.Kernel.Data;
using Xbim.Ifc4.MeasureResource;
using Xbim.Common;
using Grasshopper.Kernel.Types;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.PropertyResource;
using MatchFEM.Licensing;
using Structure.Properties;

namespace Structure
{
    /// <summary>
    /// Grasshopper component that adds one profile-with-properties entity per input name/radius
    /// pair to the model referenced by the incoming IfcSA value.
    /// </summary>
    public class CircleSection : MatchFEMBaseComponent
    {
        public CircleSection()
          : base("Circular Section", "IfcCircleProfileDef", "Create a circular cross section for an IFC structural model", "MatchFEM", "07 MatchStructure")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Item access: a single model handle is edited per solve, while names and radii arrive
            // as parallel lists.
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name of the cross section", GH_ParamAccess.list);
            pManager.AddNumberParameter("Radius", "R", "Radius of the circular cross section in meters", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddTextParameter("Cross Sections", "CS", "Cross Sections names", GH_ParamAccess.list);
            pManager.AddTextParameter("Mechanical Properties Names", "MPN", "Mechanical properties names of the cross sections", GH_ParamAccess.list);
            // Tree output: branch {i} holds the thirteen values for the i-th name, in the order
            // given by the MPN output.
            pManager.AddNumberParameter("Mechanical Properties Values", "MPV", "Mechanical properties values of the cross sections", GH_ParamAccess.tree);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcSA")) return;
            IfcSA ifcSA = null;
            List<string> names = new List<string>();
            List<double> radius = new List<double>();
            if (!DA.GetData(0, ref ifcSA)) return;
            if (!DA.GetDataList(1, names)) return;
            if (!DA.GetDataList(2, radius)) return;
            // Both checks run before the file is opened, so invalid input leaves the stored model
            // untouched instead of partly written.
            if (names.Count != radius.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Names and radius must have the same number of items");
                return;
            }
            for (int i = 0; i < names.Count; i++)
            {
                // Zero and negative radii are both rejected, and the first offending name stops
                // the whole solve.
                if (radius[i] <= 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Radius of '{names[i]}' must be greater than 0");
                    return;
                }
            }

            string outputPath = ifcSA.Path;
            var credentials = ifcSA.Credentials;
            List<string> mechPropNames = new List<string>();
            List<List<double>> mechPropValues = new List<List<double>>();
            // The model is reopened from its path on each solve. All sections from this call share
            // one transaction, committed once after the loop.
            using (var store = IfcStore.Open(outputPath, credentials))
            {
                IfcOwnershipUtils.ReuseExistingOwnerHistoryStructural(store);
                using (var txn = store.BeginTransaction("Creating content"))
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        // The same list is both written to the IFC properties and collected for
                        // the numeric tree output, so the two always agree.
                        var mechProp = CircleMechProp(radius[i]);
                        mechPropValues.Add(mechProp);
                        CreateCircleSection(store, names[i], radius[i], mechProp);
                    }
                    txn.Commit();
                }

                // The model is saved over the input path. The output is a new handle on that path,
                // not the in-memory store, which is disposed when the using block ends.
                store.SaveAs(outputPath, Xbim.IO.StorageType.Ifc);
                var result = new IfcSA(outputPath, credentials);

                DA.SetData(0, result);
            }
            // This order must match the list built by CircleMechProp and the MechProp indices 0–12
            // used in CreateCircleSection.
            mechPropNames = new List<string> { "CrossSectionArea", "Perimeter","CentreOfGravityInX", "CentreOfGravityInY", "ShearAreaZ", "ShearAreaY", "MomentOfInertiaY", "MomentOfInertiaZ", "TorsionalConstantX", "MinimumSectionModulusY", "MinimumSectionModulusZ", "MaximumSectionModulusY", "MaximumSectionModulusZ" };
            // This conversion runs after the store is disposed and depends only on the values
            // collected in the loop.
            var mechPropTree = ListOfListToTreeNumbers(mechPropValues);
            DA.SetDataList(1, names);
            DA.SetDataList(2, mechPropNames);
            DA.SetDataTree(3, mechPropTree);
        }


        /// <summary>
        /// Returns the thirteen section values for a solid circle, in the order named in
        /// SolveMatchFEMInstance. For radius 0.1 m the values are: area ≈ 0.031416, perimeter ≈
        /// 0.62832, centroid 0.1 and 0.1, shear areas ≈ 0.028274, Iy = Iz ≈ 7.854e-5, J ≈
        /// 1.5708e-4, minimum moduli ≈ 7.854e-4 and maximum moduli ≈ 1.3333e-3.
        /// </summary>
        private static List<double> CircleMechProp(double radius)
        {
            var area = Math.PI * radius * radius;
            var perimeter = 2 * Math.PI * radius;
            // Centroid coordinates are set to the radius, which places them relative to a corner
            // of the bounding square rather than the circle's centre.
            var cgX = radius;
            var cgY = radius;
            // Both shear areas are taken as 0.9 times the gross area. The circle is symmetric, so
            // Y and Z values are identical throughout.
            var shearAreaZ = 0.9 * area;
            var shearAreaY = 0.9 * area;
            var Iy = Math.PI * Math.Pow(radius, 4) / 4;
            var Iz = Math.PI * Math.Pow(radius, 4) / 4;
            // The torsional constant for a solid circle equals the polar moment, which is twice
            // Iy.
            var J = Math.PI * Math.Pow(radius, 4) / 2;
            var welMinY = Math.PI * Math.Pow(radius, 3) / 4;
            var welMinZ = Math.PI * Math.Pow(radius, 3) / 4;
            var welMaxY = (4.0 / 3.0) * Math.Pow(radius, 3);
            var welMaxZ = (4.0 / 3.0) * Math.Pow(radius, 3);
            return new List<double> { area, perimeter,cgX, cgY, shearAreaZ, shearAreaY, Iy, Iz, J, welMinY, welMinZ, welMaxY, welMaxZ };
        }

        /// <summary>
        /// Creates the property entities and circle geometry inside the caller's open transaction,
        /// then links them through the returned IfcProfileProperties. MechProp must hold at least
        /// thirteen values in CircleMechProp's order.
        /// </summary>
        static IfcProfileProperties CreateCircleSection(IfcStore model, string name, double radius, List<double> MechProp)
        {
            // Units are looked up among existing instances, not created. If the model holds no
            // matching unit, FirstOrDefault yields null and the property is written with no unit
            // attached.
            var areaUnit = model.Instances.FirstOrDefault<IfcSIUnit>(u => u.UnitType == IfcUnitEnum.AREAUNIT && u.Name == IfcSIUnitName.SQUARE_METRE);
            var lengthUnit = model.Instances.FirstOrDefault<IfcSIUnit>(u => u.UnitType == IfcUnitEnum.LENGTHUNIT && u.Name == IfcSIUnitName.METRE);
            var momentOfInertiaUnit = model.Instances.FirstOrDefault<IfcDerivedUnit>(u => u.UnitType == IfcDerivedUnitEnum.MOMENTOFINERTIAUNIT);
            var sectionModulusUnit = model.Instances.FirstOrDefault<IfcDerivedUnit>(u => u.UnitType == IfcDerivedUnitEnum.SECTIONMODULUSUNIT);
            // The profile-properties entity gets the section name, so sections are identified by
            // name in the model. Repeated names produce separate entities.
            var circSec = model.Instances.New<IfcProfileProperties>(pp =>
                {
                    pp.Name = name;
                    pp.Description = "Mechanical Properties of the Cross Section";
                });
            // Areas and Perimeter
            var NetCrossSectionArea = model.Instances.New<IfcPropertySingleValue>(p => {
                p.Name = "CrossSectionArea";
                // Each property reads a fixed index of MechProp. Reordering CircleMechProp without
                // updating these indices would attach values to the wrong names.
                p.NominalValue = new IfcAreaMeasure(MechProp[0]);
                p.Unit = areaUnit;
            });
            var Perimeter = model.Instances.New<IfcPropertySingleValue>(p => {
                p.Name = "Perimeter";
                // Perimeter uses the positive-length type because it is always greater than zero
                // after the radius check. The centroid values use the plain length type.
                p.NominalValue = new IfcPositiveLengthMeasure(MechProp[1]);
                p.Unit = lengthUnit;
            });

            var CentreOfGravityInX = model.Instances.New<IfcPropertySingleValue>(p => {
                p.Name = "CentreOfGravityInX";
                p.NominalValue = new IfcLengthMeasure(MechProp[2]);
                p.Unit = lengthUnit;
            });
            var CentreOfGravityInY = model.Instances.New<IfcPropertySingleValue>(p => {
                p.Name = "CentreOfGravityInY";
                p.NominalValue = new IfcLengthMeasure(MechProp[3]);
                p.Unit = lengthUnit;
            });
            var ShearAreaZ = model.Instances.New<IfcPropertySingleValue>(p => {
                p.Name = "ShearAreaZ";
                p.NominalValue = new IfcAreaMeasure(MechProp[4]);
                p.Unit = areaUnit;
            });
            var ShearAreaY = model.Instances.New<IfcPropertySingleValue>(p => {
                p.Name = "ShearAreaY";
                p.NominalValue = new IfcAreaMeasure(MechProp[5]);
                p.Unit = areaUnit;
            });
            // Second moments of area: Iy, Iz, J
            var MomentOfInertiaY = model.Instances.New<IfcPropertySingleValue>(p => {
                p.Name = "MomentOfInertiaY";
                p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[6]);
                p.Unit = momentOfInertiaUnit;
            });
            var MomentOfInertiaZ = model.Instances.New<IfcPropertySingleValue>(p => {
                p.Name = "MomentOfInertiaZ";
                p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[7]);
                p.Unit = momentOfInertiaUnit;
            });
            var TorsionalConstantX = model.Instances.New<IfcPropertySingleValue>(p => {
                p.Name = "TorsionalConstantX";
                // The torsional constant is stored with the moment-of-inertia measure and unit,
                // since it has the same dimension (length to the fourth power).
                p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[8]);
                p.Unit = momentOfInertiaUnit;
            });
            // Geometric section moduli: Wel,min, Wel,max 
            var MinimumSectionModulusY  = model.Instances.New<IfcPropertySingleValue>(p => {
                p.Name = "MinimumSectionModulusY";
                p.NominalValue = new IfcSectionModulusMeasure(MechProp[9]);
                p.Unit = sectionModulusUnit;
            });
            var MinimumSectionModulusZ = model.Instances.New<IfcPropertySingleValue>(p => {
                p.Name = "MinimumSectionModulusZ";
                p.NominalValue = new IfcSectionModulusMeasure(MechProp[10]);
                p.Unit = sectionModulusUnit;
            });
            var MaximumSectionModulusY = model.Instances.New<IfcPropertySingleValue>(p => {
                p.Name = "MaximumSectionModulusY";
                p.NominalValue = new IfcSectionModulusMeasure(MechProp[11]);
                p.Unit = sectionModulusUnit;
            });
            var MaximumSectionModulusZ = model.Instances.New<IfcPropertySingleValue>(p => {
                p.Name = "MaximumSectionModulusZ";
                p.NominalValue = new IfcSectionModulusMeasure(MechProp[12]);
                p.Unit = sectionModulusUnit;
            });
            circSec.Properties.Add(NetCrossSectionArea);
            circSec.Properties.Add(Perimeter);
            circSec.Properties.Add(CentreOfGravityInX);
            circSec.Properties.Add(CentreOfGravityInY);
            circSec.Properties.Add(ShearAreaZ);
            circSec.Properties.Add(ShearAreaY);
            circSec.Properties.Add(MomentOfInertiaY);
            circSec.Properties.Add(MomentOfInertiaZ);
            circSec.Properties.Add(TorsionalConstantX);
            circSec.Properties.Add(MinimumSectionModulusY);
            circSec.Properties.Add(MinimumSectionModulusZ);
            circSec.Properties.Add(MaximumSectionModulusY);
            circSec.Properties.Add(MaximumSectionModulusZ);
            // Circle geometry: the profile is placed at the 2D origin with its local x-axis along
            // (1, 0), so its centre is the profile origin.
            var c = model.Instances.New<IfcCircleProfileDef>();
            var pos = model.Instances.New<IfcAxis2Placement2D>();
            var loc = model.Instances.New<IfcCartesianPoint>(); 
            var dir = model.Instances.New<IfcDirection>();
            loc.Coordinates.Add(0);
            loc.Coordinates.Add(0);
            dir.DirectionRatios.Add(1);
            dir.DirectionRatios.Add(0);

            pos.Location = loc;
            pos.RefDirection = dir;

            // AREA marks the profile as a filled region rather than a curve outline.
            c.ProfileType = Xbim.Ifc4.Interfaces.IfcProfileTypeEnum.AREA;
            c.ProfileName = name;
            c.Radius = radius;
            c.Position = pos;
            // Linking the geometry to the property set is what ties the computed values to this
            // circle.
            circSec.ProfileDefinition = c;
            return circSec;
        }

        // Helper function to convert List<List<double>> to GH_Structure<GH_Number>
        static GH_Structure<GH_Number> ListOfListToTreeNumbers(List<List<double>> ListOfList)
        {
            GH_Structure<GH_Number> tree = new GH_Structure<GH_Number>();
            for (int i = 0; i < ListOfList.Count; i++)
            {
                var path = new GH_Path(i);
                var branch = new List<GH_Number>();
                foreach (var item in ListOfList[i])
                {
                    branch.Add(new GH_Number(item));
                }
                tree.AppendRange(branch, path);
            }
            return tree;
        }

        protected override Bitmap Icon => Resources.circleSection;
        /// <summary>
        /// Grasshopper identifies saved instances of the component by this GUID, so it must stay
        /// fixed for existing definitions to reload.
        /// </summary>
        public override Guid ComponentGuid => new Guid("3F8B1A6D-9C2E-4A7F-B5D1-6E0C4A29F37B");
    }

}
