/*
 * Adds rectangular cross sections to an IFC structural analysis model that lives in a file on
 * disk. SolveMatchFEMInstance reads a model reference and three lists of names, widths and depths
 * that are matched by index. It opens the file and, inside one transaction, takes each index in
 * turn: RectangleMechProp computes thirteen section values and CreateRectangleSection writes them
 * with a rectangle profile. The file is then saved back to the same path, and the component
 * outputs a fresh model reference, the names, a fixed list of property names and a tree of values.
 * The value order in RectangleMechProp must match both that name list and the indices
 * CreateRectangleSection reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using IfcBIMmodel;

using MatchFEM.Licensing;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;

using System.Windows.Forms;
using Xbim.Ifc;
using Xbim.Ifc4;
using Xbim.Common;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.IO;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PresentationDefinitionResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.Interfaces;

namespace Structure
{
    /// <summary>
    /// Grasshopper component that writes section data into the IFC file itself rather than only
    /// passing geometry downstream.
    /// </summary>
    public class RectSection : MatchFEMBaseComponent
    {
        public RectSection() : base("Rectangular Section", "IfcRectangleProfileDef", "Create a rectangular cross section for an IFC structural model", "MatchFEM", "07 MatchStructure")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Item access: exactly one model reference is expected, and SolveMatchFEMInstance
            // checks this before reading it.
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            // Names, widths and depths are read as parallel lists, so entry i of each describes
            // the same section.
            pManager.AddTextParameter("Name", "N", "Name of the cross section", GH_ParamAccess.list);
            pManager.AddNumberParameter("Widths", "W", "Width of the rectangular cross section in meters", GH_ParamAccess.list);
            pManager.AddNumberParameter("Depths", "D", "Depth of the rectangular cross section in meters", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddTextParameter("Cross Sections", "CS", "Cross Sections names", GH_ParamAccess.list);
            pManager.AddTextParameter("Mechanical Properties Names", "MPN", "Mechanical properties names of the cross sections", GH_ParamAccess.list);
            // Tree output with one branch per section: branch {i} holds the thirteen values for
            // Names[i].
            pManager.AddNumberParameter("Mechanical Properties Values", "MPV", "Mechanical properties values of the cross sections", GH_ParamAccess.tree);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            //variables
            if (GHInputUtils.CheckSingleItemInput(this, 0, "IfcSA") == false) { return; }
            // Holds the path and editor credentials of the model file that this component
            // rewrites.
            IfcSA IfcSA = null;
            List<string> Names = new List<string>();
            List<double> Widths = new List<double>();
            List<double> Depths = new List<double>();

            //inputs            
            if (!DA.GetData(0, ref IfcSA)) return;
            // If any list input cannot be read, the method returns before the file is opened, so
            // no outputs are set.
            if (!DA.GetDataList(1, Names)) return;
            if (!DA.GetDataList(2, Widths)) return;
            if (!DA.GetDataList(3, Depths)) return;

            // Lists of unequal length are rejected rather than truncated, e.g. 2 names with 3
            // widths gives an error and leaves the file untouched.
            if (Names.Count != Widths.Count || Names.Count != Depths.Count)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Names, depths and widths must have the same number of items");
                return;
            }

            //process
            string ifcFilePath = IfcSA.Path;
            // The same credentials are used to open the file and to build the output reference.
            XbimEditorCredentials XbimEditorCredentials = IfcSA.Credentials;

            List<List<double>> mechanicalProperties = new List<List<double>>();

            using (var model = IfcStore.Open(ifcFilePath, XbimEditorCredentials))
            {
                IfcOwnershipUtils.ReuseExistingOwnerHistoryStructural(model);
                // All sections go into a single transaction, which is committed only after the
                // loop ends, so an exception partway through leaves nothing committed.
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    for (int i = 0; i < Names.Count; i++)
                    {
                        // The same value list feeds both the IFC properties and the MPV output, so
                        // the two always agree.
                        List<double> mechProp = RectangleMechProp(Widths[i], Depths[i]);
                        mechanicalProperties.Add(mechProp);
                        CreateRectangleSection(model, Names[i], Widths[i], Depths[i], mechProp);
                    }
                    txn.Commit();
                }
                // The model is saved over the file it was opened from before the new reference is
                // emitted.
                model.SaveAs(ifcFilePath, StorageType.Ifc);

                // A new reference to the same path is output so downstream components open the
                // file as just saved.
                IfcSA IfcSa = new IfcSA(ifcFilePath, XbimEditorCredentials);
                DA.SetData(0, IfcSa);
            }

            // Order must match the list returned by RectangleMechProp, because the tree branches
            // carry values only and this list supplies their meaning.
            List<string> mechanicalPropertiesNames = new List<string>
            {
                "CrossSectionArea",
                "Perimeter",
                "CentreOfGravityInX",
                "CentreOfGravityInY",
                "ShearAreaZ",
                "ShearAreaY",
                "MomentOfInertiaY",
                "MomentOfInertiaZ",
                "TorsionalConstantX",
                "MinimumSectionModulusY",
                "MinimumSectionModulusZ",
                "MaximumSectionModulusY",
                "MaximumSectionModulusZ"
            };

            // Converts the per-section lists into the branch-per-section tree described for output
            // 3.
            GH_Structure<GH_Number> tree = ListOfListToTreeNumbers(mechanicalProperties);

            DA.SetDataList(1, Names);
            DA.SetDataList(2, mechanicalPropertiesNames);
            DA.SetDataTree(3, tree);
        }

        /// <summary>
        /// Derives all thirteen values from width and depth in closed form. For example, width 0.2
        /// and depth 0.4 give area 0.08, perimeter 1.2, centroid (0.1, 0.2), IY about 0.0010667 and
        /// IZ about 0.0002667.
        /// </summary>
        private static List<double> RectangleMechProp(double width, double depth)
        {
            //unvertified properties

            //area
            double area = width * depth;

            //perimeter
            double perimeter = 2.0 * width + 2.0 * depth;

            //centroid
            double eX = width / 2.0;
            double eY = depth / 2.0;

            //shear area
            double AsY = 0.0 * width * depth;
            double AsZ = 0.0 * width * depth;

            //moment of inertia
            double IY = width * Math.Pow(depth, 3.0) / 12.0;
            double IZ = depth * Math.Pow(width, 3.0) / 12.0;

            //torsional constant J
            double a = 0.0;
            double b = 0.0;
            // a becomes half the longer side and b half the shorter. Equal sides take the else
            // branch, which gives a equal to b.
            if (width - depth < 0.0)
            {
                a = depth / 2.0;
                b = width / 2.0;
            }
            else
            {
                a = width / 2.0;
                b = depth / 2.0;
            }
            // Series approximation for a rectangle's torsional constant written in half-sides. For
            // a=0.2 and b=0.1 the bracket is 16/3 - 1.68*0.99479 ≈ 3.6621, and a*b^3 = 0.0002, so
            // J ≈ 0.000732.
            double J = a * Math.Pow(b, 3.0) * (16.0 / 3.0 - 3.36 * b / a * (1 - Math.Pow(b, 4.0) / 12 / Math.Pow(a, 4.0)));


            //section modulus
            double WyMin = width * Math.Pow(depth, 2.0) / 6.0;
            double WzMin = depth * Math.Pow(width, 2.0) / 6.0;
            double WyMax = width * Math.Pow(depth, 2.0) / 4.0;
            double WzMax = depth * Math.Pow(width, 2.0) / 4.0;

            // The index order here is fixed: CreateRectangleSection reads MechProp[0] to
            // MechProp[12] by position, and the output names follow the same order.
            return new List<double> { area, perimeter, eX, eY, AsY, AsZ, IY, IZ, J, WyMin, WzMin, WyMax, WzMax };
        }
        /// <summary>
        /// Creates an IfcProfileProperties entity holding thirteen single-value properties and
        /// links a centred rectangle profile to it. The model must have an open transaction when it
        /// is called. The caller ignores the return value.
        /// </summary>
        private static IfcProfileProperties CreateRectangleSection(IfcStore model, string name, double width, double depth, List<double> MechProp)
        {
            #region CrossSection
            //properties
            IfcProfileProperties pp = model.Instances.New<IfcProfileProperties>(properties =>
            {
                properties.Name = name;
                properties.Description = "Mechanical Properties of the Cross Section";
                //areaProperty
                IfcSIUnit areaUnit = model.Instances.FirstOrDefault<IfcSIUnit>(u => u.UnitType == IfcUnitEnum.AREAUNIT && u.Name == IfcSIUnitName.SQUARE_METRE);
                // Units are found with FirstOrDefault, so if the model has no square-metre area
                // unit the property's Unit is left null.
                properties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p => { p.Name = "CrossSectionArea"; p.NominalValue = new IfcAreaMeasure(MechProp[0]); p.Unit = areaUnit; }));
                //perimeter           
                IfcSIUnit lengthUnit = model.Instances.FirstOrDefault<IfcSIUnit>(u => u.UnitType == IfcUnitEnum.LENGTHUNIT && u.Name == IfcSIUnitName.METRE);
                // The perimeter uses a positive length measure, while the centroid values below
                // use a plain length measure.
                properties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p => { p.Name = "Perimeter"; p.NominalValue = new IfcPositiveLengthMeasure(MechProp[1]); p.Unit = lengthUnit; }));
                //centreOfGravityInX         
                properties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p => { p.Name = "CentreOfGravityInX"; p.NominalValue = new IfcLengthMeasure(MechProp[2]); p.Unit = lengthUnit; }));
                //centreOfGravityInY             
                properties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p => { p.Name = "CentreOfGravityInY"; p.NominalValue = new IfcLengthMeasure(MechProp[3]); p.Unit = lengthUnit; }));
                //shearAreaZ        
                properties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p => { p.Name = "ShearAreaZ"; p.NominalValue = new IfcAreaMeasure(MechProp[4]); p.Unit = areaUnit; }));
                //shearAreaY        
                properties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p => { p.Name = "ShearAreaY"; p.NominalValue = new IfcAreaMeasure(MechProp[5]); p.Unit = areaUnit; }));
                //momentOfInertiaY
                IfcDerivedUnit momentOfInertiaUnit = model.Instances.FirstOrDefault<IfcDerivedUnit>(u => u.UnitType == IfcDerivedUnitEnum.MOMENTOFINERTIAUNIT);
                // Moment of inertia unit is taken from the model's derived units. The torsional
                // constant below reuses both this unit and the moment of inertia measure type.
                properties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p => { p.Name = "MomentOfInertiaY"; p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[6]); p.Unit = momentOfInertiaUnit; }));
                //momentOfInertiaZ
                properties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p => { p.Name = "MomentOfInertiaZ"; p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[7]); p.Unit = momentOfInertiaUnit; }));
                //torsionalConstantX
                properties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p => { p.Name = "TorsionalConstantX"; p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[8]); p.Unit = momentOfInertiaUnit; }));
                //sectionModulus
                IfcDerivedUnit sectionModulusUnit = model.Instances.FirstOrDefault<IfcDerivedUnit>(u => u.UnitType == IfcDerivedUnitEnum.SECTIONMODULUSUNIT);
                //minimumSectionModulusY
                properties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p => { p.Name = "MinimumSectionModulusY"; p.NominalValue = new IfcSectionModulusMeasure(MechProp[9]); p.Unit = sectionModulusUnit; }));
                //minimumSectionModulusZ
                properties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p => { p.Name = "MinimumSectionModulusZ"; p.NominalValue = new IfcSectionModulusMeasure(MechProp[10]); p.Unit = sectionModulusUnit; }));
                //maximumSectionModulusY
                properties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p => { p.Name = "MaximumSectionModulusY"; p.NominalValue = new IfcSectionModulusMeasure(MechProp[11]); p.Unit = sectionModulusUnit; }));
                //maximumSectionModulusZ
                properties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p => { p.Name = "MaximumSectionModulusZ"; p.NominalValue = new IfcSectionModulusMeasure(MechProp[12]); p.Unit = sectionModulusUnit; }));
            }


            );
            //profile
            IfcRectangleProfileDef profile = model.Instances.New<IfcRectangleProfileDef>();
            // IFC centres a rectangle profile on its position, so a placement at (0,0) with X
            // direction (1,0) puts the section centroid at the profile origin.
            IfcAxis2Placement2D axis = model.Instances.New<IfcAxis2Placement2D>();
            IfcCartesianPoint origin = model.Instances.New<IfcCartesianPoint>();
            IfcDirection xDirection = model.Instances.New<IfcDirection>();

            origin.Coordinates.Add(0.0);
            origin.Coordinates.Add(0.0);

            xDirection.DirectionRatios.Add(1.0);
            xDirection.DirectionRatios.Add(0.0);

            axis.Location = origin;
            axis.RefDirection = xDirection;

            // AREA marks the profile as a closed filled area rather than a curve.
            profile.ProfileType = IfcProfileTypeEnum.AREA;
            profile.ProfileName = name; // Mandatory for types!!!
            // Width goes along the profile's local X and depth along Y, which matches IZ using
            // width cubed and IY using depth cubed.
            profile.XDim = width;
            profile.YDim = depth;
            profile.Position = axis;
            // Linking the profile here is what ties the named rectangle to its property set in the
            // file.
            pp.ProfileDefinition = profile;

            #endregion

            return pp;
        }


        /// <summary>
        /// Builds one branch per inner list, with path {i} for list i and values in list order. An
        /// empty outer list gives an empty tree.
        /// </summary>
        private static GH_Structure<GH_Number> ListOfListToTreeNumbers(List<List<double>> ListOfList)
        {
            GH_Structure<GH_Number> tree = new GH_Structure<GH_Number>();
            for (int i = 0; i < ListOfList.Count; i++)
            {
                List<double> inputList = ListOfList[i];
                GH_Path path = new GH_Path(i);

                List<GH_Number> ghList = new List<GH_Number>();
                foreach (double x in inputList)
                {
                    ghList.Add(new GH_Number(x));
                }

                tree.AppendRange(ghList, path);
            }
            return tree;
        }

        /// <summary>
        /// Icon shown on the Grasshopper canvas, loaded from the project's resources.
        /// </summary>
        protected override Bitmap Icon
        {
            get { return Properties.Resources.rectSection; }
        }

        /// <summary>
        /// Fixed identifier Grasshopper stores in saved definitions; changing it would stop
        /// existing documents from finding this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1C9F1DF1-DCDD-44E4-9F09-F31A27BD6A52"); }
        }
    }
}
