/*
 * Grasshopper component that adds I-shaped cross sections to an IFC structural analysis model
 * stored on disk. For each index it takes one name and four dimensions from parallel lists and
 * computes thirteen section values with IShapeMechProp. It then writes an IfcIShapeProfileDef
 * wrapped in an IfcProfileProperties that carries those values as named single-value properties.
 * All entities from one run are created in a single transaction on the model opened from the IfcSA
 * path, and the model is saved back over the same file. The same values are also output as a tree
 * with one branch per section, alongside their property names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using IfcBIMmodel;
using Xbim.Ifc;
using Xbim.Common;
using Xbim.IO;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.PresentationResource;
using MatchFEM.Licensing;
using Xbim.Ifc4.PropertyResource;

namespace Structure
{
    public class ISection : MatchFEMBaseComponent
    {
        public ISection()
          : base("I Section", "IfcIShapeProfileDef", "Create an I cross section for an IFC structural model", "MatchFEM", "07 MatchStructure")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            // Input 0 is a single model, while inputs 1 to 5 are lists paired by index, so item i
            // of each list describes section i.
            pManager.AddTextParameter("Name", "N", "Name of the cross section", GH_ParamAccess.list);
            pManager.AddNumberParameter("OverallWidth", "OW", "Total extent of the width in meters", GH_ParamAccess.list);
            pManager.AddNumberParameter("OverallDepth", "OD", "Total extent of the depth in meters", GH_ParamAccess.list);
            pManager.AddNumberParameter("WebThickness", "WT", "Thickness of the web in meters", GH_ParamAccess.list);
            pManager.AddNumberParameter("FlangeThickness", "FT", "Flanges thickness in meters", GH_ParamAccess.list);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddTextParameter("Cross Sections", "CS", "Cross Sections names", GH_ParamAccess.list);
            pManager.AddTextParameter("Mechanical Properties Names", "MPN", "Mechanical properties names of the cross sections", GH_ParamAccess.list);
            pManager.AddNumberParameter("Mechanical Properties Values", "MPV", "Mechanical properties values of the cross sections", GH_ParamAccess.tree);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcSA"))
            {
                return;
            }

            // Declare the input variables.
            IfcSA IfcSA = null;
            List<string> names = new List<string>();
            List<double> OWidth = new List<double>();
            List<double> ODepth = new List<double>();
            List<double> WebThk = new List<double>();
            List<double> FlgThk = new List<double>();

            //Get parameters from input.
            if (!DA.GetData(0, ref IfcSA)) { return; };
            if (!DA.GetDataList(1, names)) { return; };
            if (!DA.GetDataList(2, OWidth)) { return; };
            if (!DA.GetDataList(3, ODepth)) { return; };
            if (!DA.GetDataList(4, WebThk)) { return; };
            if (!DA.GetDataList(5, FlgThk)) { return; };
            //Check input
            if (names.Count != OWidth.Count || names.Count != ODepth.Count || names.Count != WebThk.Count || names.Count != FlgThk.Count)
            {
                // Mismatched counts would make the loop below index past the end of a shorter
                // list, so the run stops here, before the file is opened.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Names and dimensions must have the same number of items");
                return;
            }
            //Get model
            string filePath = IfcSA.Path;
            XbimEditorCredentials cred = IfcSA.Credentials;


            //Create elements
            List<List<double>> IShapeSecMechPropTot = new List<List<double>>();

            // The model is opened from the path carried by the input IfcSA using its credentials,
            // and every edit below happens inside one transaction on it.
            using (var model = IfcStore.Open(filePath, cred))
            {
                // This is called before the transaction begins, so it runs ahead of any entity
                // created in the loop.
                IfcOwnershipUtils.ReuseExistingOwnerHistoryStructural(model);
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        // The values are computed once and used twice: they are stored for the
                        // output tree and passed in to be written as IFC properties.
                        List<double> MechProp = IShapeMechProp(OWidth[i], ODepth[i], WebThk[i], FlgThk[i]);
                        IShapeSecMechPropTot.Add(MechProp);
                        CreateIShapeSection(model, names[i], OWidth[i], ODepth[i], WebThk[i], FlgThk[i], MechProp);
                    }
                    // The commit comes before SaveAs so that the saved file holds the new
                    // sections.
                    txn.Commit();
                }
                // This overwrites the input file in place, and a new IfcSA with the same path and
                // credentials is passed downstream.
                model.SaveAs(filePath, StorageType.Ifc);
                var OutIfc = new IfcSA(filePath, cred);
                DA.SetData(0, OutIfc);
            }

            //Mechanical Properties
            List<string> MechPropNames = new List<string>
            {
                "CrossSectionArea", "Perimeter", "CentreOfGravityInX", "CentreOfGravityInY",
                "ShearAreaZ", "ShearAreaY", "MomentOfInertiaY", "MomentOfInertiaZ", "TorsionalConstantX",
                "MinimumSectionModulusY", "MinimumSectionModulusZ",
                "MaximumSectionModulusY", "MaximumSectionModulusZ"
            };
            // Each section becomes branch {i}, in the same order as the names output.
            var MechProp_Tree = ListOfListToTreeNumbers(IShapeSecMechPropTot);

            //Set Output
            DA.SetDataList(1, names);
            // These thirteen names line up by position with the thirteen values in each branch.
            DA.SetDataList(2, MechPropNames);
            DA.SetDataTree(3, MechProp_Tree);

        }
        /// <summary>
        /// Treats the section as two equal flanges of width b and thickness tf joined by a web of
        /// thickness tw, with heights y measured up from the bottom face. It returns thirteen
        /// values whose positions are read by index in CreateIShapeSection.
        /// </summary>
        private static List<double> IShapeMechProp(double b, double h, double tw, double tf)
        {
            double bf_bot = b;
            double bf_top = b;
            double tf_top = tf;
            double tf_bot = tf;
            // Both centroid coordinates are half the overall extents, measured from the
            // bottom-left corner.
            double cg_x = b / 2;
            double cg_y = h / 2;
            double hw = h - tf_top - tf_bot;
            // Example with b=0.2, h=0.4, tw=0.01, tf=0.02: hw=0.36, so
            // A=0.004+0.004+0.0036=0.0116.
            double A = bf_bot * tf_bot + bf_top * tf_top + (h - tf_top - tf_bot) * tw;
            // Outer flange faces give 2b, flange edges 4tf, inner flange faces 2(b−tw) and web
            // faces 2hw; the example gives 0.4+0.08+0.38+0.72=1.58.
            double Perimeter = 2 * b + 4 * tf + 2 * (b - tw) + hw * 2;

            // y_Af is the height of the horizontal line that splits the area into two equal
            // halves.
            double y_Af;

            // The branch depends on where that line falls. Because both flanges are equal, the
            // second test repeats the first, so whenever the first fails the else branch is taken.
            if (A / 2 < bf_bot * tf_bot)
            {
                y_Af = A / (2 * bf_bot);
            }
            else if (A / 2 < bf_top * tf_top)
            {
                y_Af = h - A / (2 * bf_top);
            }
            else
            {
                // The line lies in the web. Example: (0.0058−0.004)/0.01+0.02=0.2, which is h/2.
                y_Af = ((A / 2 - bf_bot * tf_bot) / tw) + tf_bot;
            }

            // Sum of each part's area times its centroid height, divided by A; the example gives
            // 0.00232/0.0116=0.2.
            double y_cg = (bf_bot * tf_bot * tf_bot / 2 + (h - tf_bot - tf_top) * tw * (h - hw - tf_top + hw / 2) + bf_top * tf_top * (h - tf_top / 2)) / A;
            double y_be = b / 2;
            // Moment of inertia about the horizontal axis through y_cg, made of each part's own
            // term plus the parallel-axis term. Example: the web gives 3.888e-5 with zero offset,
            // and each flange gives 1.33e-7+0.004·0.19²; the total is about 3.28e-4.
            double I_Z =
                0.08333333333333333 * tw * Math.Pow(hw, 3) + tw * hw * Math.Pow(hw / 2 + tf_bot - y_cg, 2) +
                0.08333333333333333 * bf_top * Math.Pow(tf_top, 3) + bf_top * tf_top * Math.Pow(h - y_cg - tf_top / 2, 2) +
                0.08333333333333333 * bf_bot * Math.Pow(tf_bot, 3) + bf_bot * tf_bot * Math.Pow(y_cg - tf_bot / 2, 2);
            // All three parts are centred on the vertical axis, so only their own terms appear;
            // the example gives about 2.67e-5.
            double I_Y = 0.08333333333333333 * (hw * Math.Pow(tw, 3) + tf_top * Math.Pow(bf_top, 3) + tf_bot * Math.Pow(bf_bot, 3));

            // shear_Az is five sixths of the total flange area (0.00667 in the example), and
            // shear_Ay is the full depth times the web thickness (0.004).
            double shear_Az = 0.8333333333333334 * (bf_bot * tf_bot + bf_top * tf_top);
            double shear_Ay = h * tw;

            double W_ymin;
            // I_Z is divided by the larger distance from y_cg to an outer face. Here y_cg equals
            // h/2, so the else branch gives 3.28e-4/0.2≈1.64e-3.
            if (y_cg > h / 2)
            {
                W_ymin = I_Z / y_cg;
            }
            else
            {
                W_ymin = I_Z / (h - y_cg);
            }

            // y_be is half the width, so the example gives 2.67e-5/0.1=2.67e-4.
            double W_zmin = I_Y / y_be;

            double y_zeroShear;
            // Sums area times distance from the y_Af line for the parts above and below it, split
            // by whether y_Af falls in the bottom flange, the top flange or the web. The example
            // takes the web branch: 0.00076+0.000162+0.000162+0.00076=0.001844.
            if (y_Af < tf_bot) { y_zeroShear = Math.Pow(y_Af, 2) / 2 * bf_bot + Math.Pow(tf_bot - y_Af, 2) / 2 * bf_bot + hw * tw * (hw / 2 + tf_bot - y_Af) + tf_top * bf_top * (tf_top / 2 + hw + tf_bot - y_Af); }
            else if (y_Af > hw + tf_bot) { y_zeroShear = bf_bot * tf_bot * (y_Af - tf_bot / 2) + hw * tw * (hw / 2 + y_Af - hw - tf_bot) + Math.Pow(y_Af - (hw + tf_bot), 2) / 2 * bf_top + Math.Pow(h - y_Af, 2) / 2 * bf_top; }
            else { y_zeroShear = bf_top * tf_top * (h - y_Af - tf_top / 2) + tw * (hw + tf_bot - y_Af) * (hw + tf_bot - y_Af) / 2 + tw * (y_Af - tf_bot) * (y_Af - tf_bot) / 2 + bf_bot * tf_bot * (y_Af - tf_bot / 2); }

            // Example: 0.25·(0.0008+0.000036+0.0008)=0.000409. The I_w line below gives
            // (3.2e-6+3.8e-7)/3≈1.19e-6.
            double J = 0.25 * (bf_top * bf_top * tf_top + hw * tw * tw + bf_bot * bf_bot * tf_bot);
            double I_w = (bf_bot * Math.Pow(tf_bot, 3) + bf_top * Math.Pow(tf_top, 3) + (hw + (tf_bot + tf_top) / 2) * Math.Pow(tw, 3)) / 3;

            // CreateIShapeSection reads these by index 0 to 12 and stores each under the name at
            // the same position in MechPropNames, so reordering this list changes which name each
            // value is saved under.
            return new List<double> { (A), (Perimeter), (cg_x), (cg_y), (shear_Ay), (shear_Az), (I_Z), (I_Y), (I_w), (W_ymin), (W_zmin), (y_zeroShear), (J) };

        }
        /// <summary>
        /// Creates the profile geometry and a property set of the given values inside the caller's
        /// open transaction, and links them through ProfileDefinition.
        /// </summary>
        private static IfcProfileProperties CreateIShapeSection(IfcStore model, string name, double b, double h, double tw, double tf, List<double> MechProp)
        {
            // FirstOrDefault yields null when the model has no matching unit, and that null is
            // what gets assigned to the Unit of the properties that use it.
            var areaUnit = model.Instances.FirstOrDefault<IfcSIUnit>(u => u.UnitType == Xbim.Ifc4.Interfaces.IfcUnitEnum.AREAUNIT && u.Name == Xbim.Ifc4.Interfaces.IfcSIUnitName.SQUARE_METRE);
            var lengthUnit = model.Instances.FirstOrDefault<IfcSIUnit>(u => u.UnitType == Xbim.Ifc4.Interfaces.IfcUnitEnum.LENGTHUNIT && u.Name == Xbim.Ifc4.Interfaces.IfcSIUnitName.METRE);
            var momentOfInertiaUnit = model.Instances.FirstOrDefault<IfcDerivedUnit>(u => u.UnitType == Xbim.Ifc4.Interfaces.IfcDerivedUnitEnum.MOMENTOFINERTIAUNIT);
            var sectionModulusUnit = model.Instances.FirstOrDefault<IfcDerivedUnit>(u => u.UnitType == Xbim.Ifc4.Interfaces.IfcDerivedUnitEnum.SECTIONMODULUSUNIT);

            // The property set and the profile share the section name.
            var profileProperties = model.Instances.New<IfcProfileProperties>(pp =>
            {
                pp.Name = name;
                pp.Description = "Mechanical Properties of the Cross Section";
            });

            profileProperties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
            {
                p.Name = "CrossSectionArea"; p.NominalValue = new IfcAreaMeasure(MechProp[0]); p.Unit = areaUnit;
            }));
            profileProperties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
            {
                p.Name = "Perimeter"; p.NominalValue = new IfcPositiveLengthMeasure(MechProp[1]); p.Unit = lengthUnit;
            }));
            profileProperties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
            {
                p.Name = "CentreOfGravityInX"; p.NominalValue = new IfcLengthMeasure(MechProp[2]); p.Unit = lengthUnit;
            }));
            profileProperties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
            {
                p.Name = "CentreOfGravityInY"; p.NominalValue = new IfcLengthMeasure(MechProp[3]); p.Unit = lengthUnit;
            }));
            profileProperties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
            {
                p.Name = "ShearAreaZ"; p.NominalValue = new IfcAreaMeasure(MechProp[4]); p.Unit = areaUnit;
            }));
            profileProperties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
            {
                p.Name = "ShearAreaY"; p.NominalValue = new IfcAreaMeasure(MechProp[5]); p.Unit = areaUnit;
            }));
            profileProperties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
            {
                p.Name = "MomentOfInertiaY"; p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[6]); p.Unit = momentOfInertiaUnit;
            }));
            profileProperties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
            {
                p.Name = "MomentOfInertiaZ"; p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[7]); p.Unit = momentOfInertiaUnit;
            }));
            profileProperties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
            {
                p.Name = "TorsionalConstantX"; p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[8]); p.Unit = momentOfInertiaUnit;
            }));
            profileProperties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
            {
                p.Name = "MinimumSectionModulusY"; p.NominalValue = new IfcSectionModulusMeasure(MechProp[9]); p.Unit = sectionModulusUnit;
            }));
            profileProperties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
            {
                p.Name = "MinimumSectionModulusZ"; p.NominalValue = new IfcSectionModulusMeasure(MechProp[10]); p.Unit = sectionModulusUnit;
            }));
            profileProperties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
            {
                p.Name = "MaximumSectionModulusY"; p.NominalValue = new IfcSectionModulusMeasure(MechProp[11]); p.Unit = sectionModulusUnit;
            }));
            profileProperties.Properties.Add(model.Instances.New<IfcPropertySingleValue>(p =>
            {
                p.Name = "MaximumSectionModulusZ"; p.NominalValue = new IfcSectionModulusMeasure(MechProp[12]); p.Unit = sectionModulusUnit;
            }));

            // The profile is placed at the 2D origin, with its x axis along (1,0).
            var iShapeProfile = model.Instances.New<IfcIShapeProfileDef>();
            var ifAX2 = model.Instances.New<IfcAxis2Placement2D>();
            var ifCP = model.Instances.New<IfcCartesianPoint>();
            var ifDir = model.Instances.New<IfcDirection>();
            ifCP.Coordinates.Add(0);
            ifCP.Coordinates.Add(0);
            ifDir.DirectionRatios.Add(1);
            ifDir.DirectionRatios.Add(0);

            ifAX2.Location = ifCP;

            ifAX2.RefDirection = ifDir;
            // AREA marks the profile as a filled area rather than an outline curve.
            iShapeProfile.ProfileType = Xbim.Ifc4.Interfaces.IfcProfileTypeEnum.AREA;

            iShapeProfile.ProfileName = name;
            iShapeProfile.OverallWidth = b;
            iShapeProfile.OverallDepth = h;
            iShapeProfile.WebThickness = tw;
            iShapeProfile.FlangeThickness = tf;
            iShapeProfile.Position = ifAX2;

            profileProperties.ProfileDefinition = iShapeProfile;
            return profileProperties;
        }
        /// <summary>
        /// Turns each inner list into branch {i} of GH_Number values, keeping the outer list order.
        /// </summary>
        static Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_Number> ListOfListToTreeNumbers(List<List<double>> ListOfList)
        {
            Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_Number> tree = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_Number>();
            for (int i = 0; i < ListOfList.Count; i++)
            {
                List<double> SubList = ListOfList[i];
                Grasshopper.Kernel.Data.GH_Path P = new Grasshopper.Kernel.Data.GH_Path(i);
                List<Grasshopper.Kernel.Types.GH_Number> list = new List<Grasshopper.Kernel.Types.GH_Number>();
                foreach (var item in SubList)
                {
                    list.Add(new Grasshopper.Kernel.Types.GH_Number(item));
                }

                tree.AppendRange(list, P);
            }
            return tree;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Isection;
            }
        }

        public override Guid ComponentGuid
        {
            // The fixed GUID identifies this component in saved Grasshopper definitions, so
            // changing it stops existing files from finding it.
            get { return new Guid("8EFF53D5-DB7B-487D-BE7A-240DFA369117"); }
        }
    }
}
