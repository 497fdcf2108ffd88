/*
 * Turns lists of names, outer widths, depths and wall thicknesses into rectangular hollow cross
 * sections and writes them into the IFC structural model that the incoming IfcSA points to.
 * SolveMatchFEMInstance checks the inputs, then opens the model file and, inside one transaction,
 * computes 14 section properties per section with RectangleHollowMechProp. It passes those values
 * to CreateRectangleHollowSection, which adds an IfcProfileProperties set linked to an
 * IfcRectangleHollowProfileDef. The model is saved back to the same path, a new IfcSA for that
 * path is output, and the property values go out as a tree with one branch per section.
 */
using MatchFEM.Licensing;
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
    
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;
using Xbim.IO;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProfileResource;

using IfcBIMmodel;
using Grasshopper.Kernel.Data;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.ExternalReferenceResource;

namespace Structure
{
    /// <summary>
    /// Grasshopper component with no state of its own; each solve reads the model file from disk,
    /// edits it and overwrites it in place.
    /// </summary>
    public class RectHollowSection : MatchFEMBaseComponent
    {

        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public RectHollowSection()
          : base("Rectangular Hollow Section", "IfcRectangleHollowProfileDef", "Create a rectangular hollow cross section for an IFC structural model",
                "MatchFEM", "07 MatchStructure")
        {
        }

        /// <summary>
        /// The four list inputs after IfcSA are matched by index, so item i of each list describes
        /// the same section.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name of the cross section", GH_ParamAccess.list);
            pManager.AddNumberParameter("Widths", "W", "Outer width (XDim) of the rectangular hollow cross section in meters", GH_ParamAccess.list);
            pManager.AddNumberParameter("Depths", "D", "Outer depth (YDim) of the rectangular hollow cross section in meters", GH_ParamAccess.list);
            pManager.AddNumberParameter("Wall Thicknesses", "T", "Wall thickness of the rectangular hollow cross section in meters", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Outputs a fresh IfcSA for the same path and credentials after the file has been
            // rewritten.
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            
            // Cross sections
            pManager.AddTextParameter("Cross Sections", "CS", "Cross Sections names", GH_ParamAccess.list);
            // Fixed list of 14 names whose order matches each branch of the MPV tree.
            pManager.AddTextParameter("Mechanical Properties Names", "MPN", "Mechanical properties names of the cross sections", GH_ParamAccess.list);
            pManager.AddNumberParameter("Mechanical Properties Values", "MPV", "Mechanical properties values of the cross sections", GH_ParamAccess.tree);
        }
        
        /// <summary>
        /// Flow is read inputs, validate, compute and write sections in one transaction, save, then
        /// set outputs; any failed check returns early and leaves the IFC file untouched.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcSA"))
                return;

            IfcSA ifcSA = null;
            var csName = new List<string>();
            var csWidth = new List<double>();
            var csDepth = new List<double>();
            var csThickness = new List<double>();
            
            // If any input cannot be read, the solve ends here without setting outputs.
            if (!DA.GetData(0, ref ifcSA)) return;
            if (!DA.GetDataList(1, csName)) return;
            if (!DA.GetDataList(2, csWidth)) return;
            if (!DA.GetDataList(3, csDepth)) return;
            if (!DA.GetDataList(4, csThickness)) return;

            // Check that all input lists have the same number of items
            if (csName.Count != csWidth.Count || csName.Count != csDepth.Count || csName.Count != csThickness.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Names, widths, depths and wall thicknesses must have the same number of items");
                return;
            }

            /////// CHECK WALL THICKNESS ///////
            for (int i = 0; i < csName.Count; i++)
            {
                // Rejecting 2t >= min(width, depth) keeps both inner dimensions above zero. For
                // example, width 0.2, depth 0.1 and t 0.05 give 2t = 0.1 >= 0.1, so that section
                // is refused. Because every width and depth must then exceed 2t > 0, the divisions
                // by width + depth and by width/2 or depth/2 further on cannot hit zero.
                if (csThickness[i] <= 0 || 2 * csThickness[i] >= Math.Min(csWidth[i], csDepth[i]))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Wall thickness of '" + csName[i] + "' must be greater than 0 and less than half of the smallest outer dimension");
                    // One bad section stops the whole batch, so no partial set of sections is ever
                    // written.
                    return;
                }
            }

            /////// LOAD IFC FILE ///////
            var inPath = ifcSA.Path;
            var inCreds = ifcSA.Credentials;

            /////// CREATE CROSS SECTIONS ///////
            var mechProps = new List<List<double>>();
            
            // The model is opened from the path and credentials carried by the incoming IfcSA and
            // disposed at the end of this block.
            using (var model = IfcStore.Open(inPath, inCreds))
            {
                IfcOwnershipUtils.ReuseExistingOwnerHistoryStructural(model);

                // All new entities must be created inside this transaction; committing it before
                // SaveAs is what makes them part of the saved file.
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    // Create rectangular hollow section
                    for (int i = 0; i < csName.Count; i++)
                    {
                        // Prop is kept both for the MPV output and for writing into the IFC
                        // property set, so both carry identical values in identical order.
                        var Prop = RectangleHollowMechProp(csWidth[i], csDepth[i], csThickness[i]);
                        mechProps.Add(Prop);
                        // The returned IfcProfileProperties is not used here, because creating it
                        // through model.Instances already adds it to the model.
                        CreateRectangleHollowSection(model, csName[i], csWidth[i], csDepth[i], csThickness[i], Prop);
                    }

                    txn.Commit();
                }

                // Save the final structural model with all created cross sections as an IFC and create the IfcSA
                model.SaveAs(inPath, StorageType.Ifc);
                // A new IfcSA is built for the same path because the file on disk now contains the
                // added sections.
                var ifcModel = new IfcSA(inPath, inCreds);
                DA.SetData(0, ifcModel);
            }

            /////// OUTPUTS ///////
            var MechPropNames = new List<string> { "CrossSectionArea", "OuterPerimeter", "InnerPerimeter", "CentreOfGravityInX", "CentreOfGravityInY", "ShearAreaZ", "ShearAreaY",
                "MomentOfInertiaY", "MomentOfInertiaZ", "TorsionalConstantX", "MinimumSectionModulusY", "MinimumSectionModulusZ", "MaximumSectionModulusY", "MaximumSectionModulusZ" };
            // Branch {i} of the tree holds the 14 values of section i, aligned with MechPropNames.
            var MechPropVals = ListOfListToTreeNumbers(mechProps);

            // Output
            DA.SetDataList(1, csName);
            DA.SetDataList(2, MechPropNames);
            DA.SetDataTree(3, MechPropVals);
        }

        /////// CUSTOM FUNCTIONS ///////
        private static List<double> RectangleHollowMechProp(double width, double depth, double thickness)
        {
            // inWidth and inDepth are the clear inner dimensions. For width 0.2, depth 0.1 and t
            // 0.01 they are 0.18 and 0.08, which gives an area of 0.02 - 0.0144 = 0.0056, an outer
            // perimeter of 0.6 and an inner perimeter of 0.52.
            var inWidth = width - 2 * thickness;
            var inDepth = depth - 2 * thickness;

            var crossSectionArea = width * depth - inWidth * inDepth;
            var outerPerimeter = 2 * width + 2 * depth;
            var innerPerimeter = 2 * inWidth + 2 * inDepth;
            var CentreOfGravityInX = width / 2;
            var CentreOfGravityInY = depth / 2;
            // Splits the area between the two directions in proportion to depth and width. In the
            // example, 0.0056·0.1/0.3 ≈ 0.001867 for Z and 0.0056·0.2/0.3 ≈ 0.003733 for Y.
            var shearAreaZ = crossSectionArea * depth / (width + depth);
            var shearAreaY = crossSectionArea * width / (width + depth);
            // The inertias are the outer rectangle minus the inner one, using b·h³/12. In the
            // example, Iy = (0.2·0.001 - 0.18·0.000512)/12 ≈ 8.99e-6 and Iz ≈ 2.78e-5.
            var momentOfInertiaY = (width * Math.Pow(depth, 3) - inWidth * Math.Pow(inDepth, 3)) / 12;
            var momentOfInertiaZ = (depth * Math.Pow(width, 3) - inDepth * Math.Pow(inWidth, 3)) / 12;
            // These are midline dimensions, which differ from inWidth and inDepth. The torsion
            // formula 2t·b²·d²/(b+d) uses them, so 0.19 and 0.09 in the example give about
            // 2.09e-5.
            var innerWidth = width - thickness;
            var innerDepth = depth - thickness;
            var torsionalConstantX = 2 * thickness * innerWidth * innerWidth * innerDepth * innerDepth / (innerWidth + innerDepth);
            var minimumSectionModulusY = momentOfInertiaY / (depth / 2);
            var minimumSectionModulusZ = momentOfInertiaZ / (width / 2);
            // Computed as (b·d² - bi·di²)/4. The example gives (0.002 - 0.001152)/4 = 0.000212.
            var maximumSectionModulusY = (width*depth*depth - inWidth*inDepth*inDepth) / 4;
            var maximumSectionModulusZ = (depth*width*width - inDepth*inWidth*inWidth) / 4;

            // The order of this list is a contract: indices 0 to 13 are read by position in
            // CreateRectangleHollowSection and paired with MechPropNames, so reordering it here
            // means changing both.
            return new List<double>{crossSectionArea, outerPerimeter, innerPerimeter, CentreOfGravityInX, CentreOfGravityInY,
                shearAreaZ, shearAreaY, momentOfInertiaY, momentOfInertiaZ, torsionalConstantX, minimumSectionModulusY, minimumSectionModulusZ, maximumSectionModulusY, maximumSectionModulusZ};
        }

        private static IfcProfileProperties CreateRectangleHollowSection(IfcStore model, string name, double width, double depth, double thickness, List<double> MechProp)
        {
            // Each unit lookup yields null if the model has no matching unit, and the property is
            // then written with a null Unit.
            var areaUnit = model.Instances.FirstOrDefault<IfcSIUnit>(u => u.UnitType == IfcUnitEnum.AREAUNIT && u.Name == IfcSIUnitName.SQUARE_METRE);
            var lengthUnit = model.Instances.FirstOrDefault<IfcSIUnit>(u => u.UnitType == IfcUnitEnum.LENGTHUNIT && u.Name == IfcSIUnitName.METRE);
            var momentOfInertiaUnit = model.Instances.OfType<IfcDerivedUnit>().FirstOrDefault(u => u.UnitType == IfcDerivedUnitEnum.MOMENTOFINERTIAUNIT);
            var sectionModulusUnit = model.Instances.OfType<IfcDerivedUnit>().FirstOrDefault(u => u.UnitType == IfcDerivedUnitEnum.SECTIONMODULUSUNIT);

            // The property set's Name is the section name, and it holds one IfcPropertySingleValue
            // per value of MechProp, in the same order.
            var profileProperties = model.Instances.New<IfcProfileProperties>(pp =>
            {
                pp.Name = name;
                pp.Description = "Mechanical Properties of the Cross Section";


                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "CrossSectionArea";
                    p.NominalValue = new IfcAreaMeasure(MechProp[0]);
                    p.Unit = areaUnit;
                }));

                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "OuterPerimeter";
                    // The perimeters use a positive length measure, and the thickness check
                    // guarantees the inner perimeter is above zero.
                    p.NominalValue = new IfcPositiveLengthMeasure(MechProp[1]);
                    p.Unit = lengthUnit;
                }));

                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "InnerPerimeter";
                    p.NominalValue = new IfcPositiveLengthMeasure(MechProp[2]);
                    p.Unit = lengthUnit;
                }));

                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "CentreOfGravityInX";
                    p.NominalValue = new IfcLengthMeasure(MechProp[3]);
                    p.Unit = lengthUnit;
                }));

                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "CentreOfGravityInY";
                    p.NominalValue = new IfcLengthMeasure(MechProp[4]);
                    p.Unit = lengthUnit;
                }));

                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "ShearAreaZ";
                    p.NominalValue = new IfcAreaMeasure(MechProp[5]);
                    p.Unit = areaUnit;
                }));

                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "ShearAreaY";
                    p.NominalValue = new IfcAreaMeasure(MechProp[6]);
                    p.Unit = areaUnit;
                }));

                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "MomentOfInertiaY";
                    p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[7]);
                    p.Unit = momentOfInertiaUnit;
                }));

                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "MomentOfInertiaZ";
                    p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[8]);
                    p.Unit = momentOfInertiaUnit;
                }));

                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "TorsionalConstantX";
                    // The torsional constant has the same length⁴ dimension as an inertia, so it
                    // reuses the inertia measure and unit.
                    p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[9]);
                    p.Unit = momentOfInertiaUnit;
                }));

                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "MinimumSectionModulusY";
                    p.NominalValue = new IfcSectionModulusMeasure(MechProp[10]);
                    p.Unit = sectionModulusUnit;
                }));

                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "MinimumSectionModulusZ";
                    p.NominalValue = new IfcSectionModulusMeasure(MechProp[11]);
                    p.Unit = sectionModulusUnit;
                }));

                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "MaximumSectionModulusY";
                    p.NominalValue = new IfcSectionModulusMeasure(MechProp[12]);
                    p.Unit = sectionModulusUnit;
                }));

                pp.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "MaximumSectionModulusZ";
                    p.NominalValue = new IfcSectionModulusMeasure(MechProp[13]);
                    p.Unit = sectionModulusUnit;
                }));
            });

            // The profile is placed at the 2D origin with its reference direction along (1, 0), so
            // XDim (width) lies along the local x axis and YDim (depth) along y.
            var rectangleHollowSection = model.Instances.New<IfcRectangleHollowProfileDef>();
            var placement = model.Instances.New<IfcAxis2Placement2D>();
            var originPoint = model.Instances.New<IfcCartesianPoint>();
            originPoint.Coordinates.Add(0.0);
            originPoint.Coordinates.Add(0.0);
            var directionVector = model.Instances.New<IfcDirection>();
            directionVector.DirectionRatios.Add(1.0);
            directionVector.DirectionRatios.Add(0.0);

            placement.Location = originPoint;
            placement.RefDirection = directionVector;
            rectangleHollowSection.ProfileType = IfcProfileTypeEnum.AREA;
            rectangleHollowSection.ProfileName = name;
            rectangleHollowSection.XDim = width;
            rectangleHollowSection.YDim = depth;
            rectangleHollowSection.WallThickness = thickness;                        
            rectangleHollowSection.Position = placement;
            // Linking the profile definition is what ties the property set to this particular
            // hollow profile in the model.
            profileProperties.ProfileDefinition = rectangleHollowSection;

            return profileProperties;
        }

        /// <summary>
        /// Converts each inner list into branch {i} of a Grasshopper number tree; an empty outer
        /// list yields an empty tree.
        /// </summary>
        private static GH_Structure<GH_Number> ListOfListToTreeNumbers(List<List<double>> ListOfList)
        {
            var ghTree = new GH_Structure<GH_Number>();
            for (int i = 0; i < ListOfList.Count; i++)
            {
                List<double> branchList = ListOfList[i];
                var path = new GH_Path(i);
                var ghList = new List<GH_Number>();
                foreach (var value in branchList)
                {
                    ghList.Add(new GH_Number(value));
                }

                // AppendRange adds every value of the list under the path at once, keeping the
                // values in their list order.
                ghTree.AppendRange(ghList, path);
            }
            return ghTree;
        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Structure.Properties.Resources.rectHollowSection;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("F9432D29-7CB6-46DD-96B7-403E87FB0E3E");
    }
}
