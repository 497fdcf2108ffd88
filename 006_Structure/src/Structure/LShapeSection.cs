/*
 * Builds L-shaped (angle) cross sections in an IFC structural model file from lists of names,
 * depths, widths and thicknesses, and computes thirteen section properties for each one. The solve
 * method checks the four parallel lists and then opens the model file named by the incoming IfcSA
 * wrapper. Inside one transaction it computes each section's properties with LShapeMechProp and
 * writes a profile plus its property set with CreateLShapeSection. The file is saved back to the
 * same path and a new wrapper is output. The plastic moduli come from a bisection on polygon area,
 * built on the clipping, area and centroid helpers lower in the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PropertyResource;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Xbim.IO;
using IfcBIMmodel;
using TaldeLor.Licensing;

namespace Structure
{
    /// <summary>
    /// Grasshopper component that adds angle profiles to an existing IFC file on disk. Each solve
    /// creates new entities without looking for existing names, so running it again with the same
    /// inputs adds another set of profiles.
    /// </summary>
    public class LShapeSection : TaldeLorBaseComponent
    {
        public LShapeSection()
          : base("L-Shape Section", "IfcLShapeProfileDef",
              "Create an L-shape (angle) cross section for an IFC structural model",
              "TaldeLor", "07 MatchStructure")
        {
        }

        /// <summary>
        /// Inputs 1 to 4 are lists matched by index, so item ii of each list describes one section;
        /// lengths are taken as metres, matching the METRE unit looked up when writing.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name of the cross section", GH_ParamAccess.list);
            pManager.AddNumberParameter("Depths", "D", "Depth (vertical leg length) of the L-shape cross section in meters", GH_ParamAccess.list);
            pManager.AddNumberParameter("Widths", "W", "Width (horizontal leg length) of the L-shape cross section in meters", GH_ParamAccess.list);
            pManager.AddNumberParameter("Thicknesses", "T", "Constant leg thickness of the L-shape cross section in meters", GH_ParamAccess.list);
        }

        /// <summary>
        /// Output 3 holds one branch {ii} per section, with its values in the order named by output
        /// 2.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddTextParameter("Cross Sections", "CS", "Cross Sections names", GH_ParamAccess.list);
            pManager.AddTextParameter("Mechanical Properties Names", "MPN", "Mechanical properties names of the cross sections", GH_ParamAccess.list);
            pManager.AddNumberParameter("Mechanical Properties Values", "MPV", "Mechanical properties values of the cross sections", GH_ParamAccess.tree);
        }

        protected override void SolveTaldeLorInstance(IGH_DataAccess DA)
        {
            // The model input must be a single item; this check runs before any data is read, and
            // the solve stops if it fails.
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcSA"))
                return;

            IfcSA ifcSA = null;
            List<string> names = new List<string>();
            List<double> depths = new List<double>();
            List<double> widths = new List<double>();
            List<double> thicknesses = new List<double>();

            if (!DA.GetData(0, ref ifcSA)) return;
            if (!DA.GetDataList(1, names)) return;
            if (!DA.GetDataList(2, depths)) return;
            if (!DA.GetDataList(3, widths)) return;
            if (!DA.GetDataList(4, thicknesses)) return;

            // The lists are paired by position, so a length mismatch stops the solve before the
            // model is opened and nothing is written.
            if (names.Count != depths.Count || names.Count != widths.Count || names.Count != thicknesses.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Names, depths, widths and thicknesses must have the same number of items");
                return;
            }

            for (int ii = 0; ii < names.Count; ii++)
            {
                // Every item is checked before the file is opened, so one bad thickness rejects
                // the whole batch; t must stay below both legs so the strip widths hh - t and hv -
                // t used in LShapeMechProp stay positive.
                if (thicknesses[ii] <= 0.0 || thicknesses[ii] >= depths[ii] || thicknesses[ii] >= widths[ii])
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Thickness of '" + names[ii] + "' must be greater than 0 and less than both the depth and the width");
                    return;
                }
            }

            // The model is reopened from its path rather than passed as a live object, and the
            // same path is both read here and overwritten below.
            string ifcSA_path = ifcSA.Path;
            Xbim.Ifc.XbimEditorCredentials ifcSA_credentials = ifcSA.Credentials;

            List<List<double>> mech_props_list = new List<List<double>>();

            using (var model = IfcStore.Open(ifcSA_path, ifcSA_credentials))
            {
                // Runs on the opened store before the transaction begins, so it is done ahead of
                // any entity creation.
                IfcOwnershipUtils.ReuseExistingOwnerHistoryStructural(model);

                // All sections share one transaction; if any creation throws, Commit and the save
                // below are not reached.
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    for (int ii = 0; ii < names.Count; ii++)
                    {
                        // The same list goes to the IFC property set and to the output tree, which
                        // keeps both outputs in step.
                        var mech_prop = LShapeMechProp(depths[ii], widths[ii], thicknesses[ii]);
                        mech_props_list.Add(mech_prop);
                        CreateLShapeSection(model, names[ii], depths[ii], widths[ii], thicknesses[ii], mech_prop);
                    }
                    txn.Commit();
                }

                // Overwrites the input file in IFC format, after the transaction has been
                // committed and disposed.
                model.SaveAs(ifcSA_path, StorageType.Ifc);

                // Output 0 is a new wrapper built from the same path and credentials, not the
                // incoming object.
                IfcSA outputIfcSA = new IfcSA(ifcSA_path, ifcSA_credentials);
                DA.SetData(0, outputIfcSA);
            }

            // These labels match, one for one, the order returned by LShapeMechProp and the
            // MechProp indices read in CreateLShapeSection; changing one order means changing all
            // three.
            List<string> mech_prop_names = new List<string>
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

            // Each section's thirteen values become branch {ii}, so branch index equals the
            // position in the names output.
            GH_Structure<GH_Number> mech_props_tree = ListOfListToTreeNumbers(mech_props_list);

            DA.SetDataList(1, names.ToList());
            DA.SetDataList(2, mech_prop_names);
            DA.SetDataTree(3, mech_props_tree);
        }

        /// <summary>
        /// Models the angle with its outer corner at the origin, the vertical leg along +y of
        /// length depth and the horizontal leg along +x of length width, both of thickness t. For
        /// depth = width = 0.1 and t = 0.01: A = 0.01 × 0.19 = 0.0019 m² and P = 0.4 m.
        /// </summary>
        private static List<double> LShapeMechProp(double depth, double width, double thickness)
        {
            double hv = depth;   // vertical leg length y
            double hh = width;   // horizontal leg length x
            double t = thickness;

            // Area
            double A = t * (hh + hv - t);

            // Total perimeter
            double P = 2.0 * (hh + hv);

            // Centroid of L-shape
            double cx = (hh * hh + hv * t - t * t) / (2.0 * (hh + hv - t));
            // Each coordinate is the first moment of the vertical leg t×hv plus the strip
            // (hh−t)×t, divided by the area; for the 0.1/0.1/0.01 example both equal 0.0109 / 0.38
            // ≈ 0.0287 m from the outer corner.
            double cy = (hv * hv + hh * t - t * t) / (2.0 * (hh + hv - t));

            // Shear areas
            double Avz = t * hv;
            // Each shear area is a full leg's area, so the t×t corner square is counted in both;
            // in the example Avz = Avy = 0.001 m².
            double Avy = t * hh;

            // Region 1 (vertical leg): b = t, h = hv
            double A1 = t * hv;
            // Region 2 (horizontal leg, right of intersection): b = hh - t, h = t
            double A2 = (hh - t) * t;

            // Offsets from each rectangle's own centroid to the section centroid, used in the
            // parallel-axis terms below. The vertical leg takes the full height and the strip lies
            // to its right, so the two rectangles do not overlap.
            double d1x = t / 2.0 - cx;
            double d1y = hv / 2.0 - cy;
            double d2x = (hh + t) / 2.0 - cx;
            double d2y = t / 2.0 - cy;

            // Second moments of area about centroidal axes
            double Ixx = t * Math.Pow(hv, 3) / 12.0 + A1 * d1y * d1y
                       + ((hh - t) * Math.Pow(t, 3) / 12.0 + A2 * d2y * d2y);
            double Iyy = hv * Math.Pow(t, 3) / 12.0 + A1 * d1x * d1x
                       + (t * Math.Pow(hh - t, 3) / 12.0 + A2 * d2x * d2x);

            // Product of inertia
            double Ixy = A1 * d1x * d1y + A2 * d2x * d2y;

            // Principal moments and axis angle
            double I_avg = (Ixx + Iyy) / 2.0;
            // R is the radius of Mohr's circle, so I_max and I_min are the principal moments and
            // I_max ≥ I_min.
            double R = Math.Sqrt(Math.Pow((Ixx - Iyy) / 2.0, 2) + Ixy * Ixy);
            double I_max = I_avg + R;
            double I_min = I_avg - R;
            // theta is the rotation that makes the product of inertia vanish in the xr, yr
            // coordinates used below; with this sign the rotated x axis carries I_max. In the
            // equal-leg example Ixx = Iyy and Ixy < 0, so atan2 gives −π/2 and theta = 45°.
            double theta = -0.5 * Math.Atan2(2.0 * Ixy, Ixx - Iyy);
            // Thin-walled open-section value: t³/3 times the leg length with the corner counted
            // once (hh + hv − t), which equals A·t²/3; in the example about 6.33e-8 m⁴.
            double IT = Math.Pow(t, 3) * (hh + hv - t) / 3.0;

            // Section moduli
            double[][] verts = {
                new[] {0.0 - cx, 0.0 - cy},
                new[] {hh - cx,  0.0 - cy},
                new[] {hh - cx,  t - cy},
                new[] {t - cx,   t - cy},
                new[] {t - cx,   hv - cy},
                new[] {0.0 - cx, hv - cy}
            };

            // verts is the outline, listed counterclockwise from the outer corner and shifted so
            // the centroid is the origin. Rotating by theta gives principal coordinates. The
            // largest |yr| is the extreme fibre distance for bending about the I_max axis, and the
            // largest |xr| is the distance for the I_min axis. Vertices suffice because a
            // polygon's farthest point is always a vertex.
            double cm = Math.Cos(theta), sm = Math.Sin(theta);
            var parallel = new List<double[]>();
            var perpendicular = new List<double[]>();
            // Starting at zero works because only absolute distances are compared.
            double maxPara = 0, maxPerp = 0;
            foreach (var v in verts)
            {
                double xr = v[0] * cm + v[1] * sm;
                double yr = -v[0] * sm + v[1] * cm;
                maxPara = Math.Max(maxPara, Math.Abs(yr));
                maxPerp = Math.Max(maxPerp, Math.Abs(xr));
                parallel.Add(new[] { xr, yr });
                // Swapping coordinates lets PlasticModulus, which always splits along the second
                // coordinate, cut the section parallel to the other principal axis. The swap
                // reverses vertex order, which the absolute area and the signed centroid divisor
                // both absorb.
                perpendicular.Add(new[] { yr, xr });
            }

            // Elastic moduli: principal moment over extreme distance. They are returned in the
            // MinimumSectionModulus slots, and the plastic values in the Maximum slots.
            double SmaxY = I_max / maxPara;
            double SminY = I_min / maxPerp;

            double pyMod = PlasticModulus(parallel, A);
            double pzMod = PlasticModulus(perpendicular, A);

            return new List<double>
            {
                A,        // CrossSectionArea
                P,        // Perimeter
                cx,       // CentreOfGravityInX
                cy,       // CentreOfGravityInY
                Avz,      // ShearAreaZ
                Avy,      // ShearAreaY
                I_max,    // MomentOfInertiaY
                I_min,    // MomentOfInertiaZ
                IT,       // TorsionalConstantX
                SmaxY,    // MinimumSectionModulusY
                SminY,    // MinimumSectionModulusZ
                pyMod,    // MaximumSectionModulusY
                pzMod     // MaximumSectionModulusZ
            };
        }

        /// <summary>
        /// Finds the line y = mid that splits the polygon into two equal areas, then returns half
        /// the area times the distance between the two halves' centroids. totalArea must equal the
        /// polygon's area, or the target is not half of it. For a b×h rectangle the halves'
        /// centroids are h/2 apart, giving b·h²/4.
        /// </summary>
        private static double PlasticModulus(List<double[]> verts, double totalArea)
        {
            double minY = double.MaxValue, maxY = double.MinValue;
            foreach (var v in verts)
            {
                minY = Math.Min(minY, v[1]);
                maxY = Math.Max(maxY, v[1]);
            }

            double targetArea = totalArea / 2.0;
            double lo = minY, hi = maxY;
            double mid = (lo + hi) / 2.0;
            // Area above falls as the line rises, so too much area above moves lo up. Sixty
            // halvings shrink the starting bracket by 2^-60.
            for (int i = 0; i < 60; i++)
            {
                mid = (lo + hi) / 2.0;
                double areaAbove = Math.Abs(PolygonSignedArea(ClipToHalfPlane(verts, mid, true)));
                if (areaAbove > targetArea) lo = mid;
                else hi = mid;
            }

            // mid is the last midpoint tested, so both halves are clipped at the same line used in
            // the final area test.
            var above = ClipToHalfPlane(verts, mid, true);
            var below = ClipToHalfPlane(verts, mid, false);
            var cTop = PolygonCentroid(above);
            var cBot = PolygonCentroid(below);
            return (totalArea / 2.0) * Math.Abs(cTop[1] - cBot[1]);
        }

        /// <summary>
        /// Shoelace formula: positive for counterclockwise order, negative for clockwise. Fewer
        /// than three points, such as an empty clip, give 0. A counterclockwise unit square gives
        /// 1.
        /// </summary>
        private static double PolygonSignedArea(List<double[]> v)
        {
            if (v.Count < 3) return 0;
            double s = 0;
            for (int i = 0; i < v.Count; i++)
            {
                var p0 = v[i];
                var p1 = v[(i + 1) % v.Count];
                s += p0[0] * p1[1] - p1[0] * p0[1];
            }
            return s / 2.0;
        }

        /// <summary>
        /// Dividing the sums by six times the signed area makes the result independent of vertex
        /// order. Near-zero area returns the origin instead of dividing by almost zero.
        /// </summary>
        private static double[] PolygonCentroid(List<double[]> v)
        {
            double A2 = PolygonSignedArea(v);
            if (Math.Abs(A2) < 1e-15) return new double[] { 0, 0 };
            double cx = 0, cy = 0;
            for (int i = 0; i < v.Count; i++)
            {
                var p0 = v[i];
                var p1 = v[(i + 1) % v.Count];
                double cross = p0[0] * p1[1] - p1[0] * p0[1];
                cx += (p0[0] + p1[0]) * cross;
                cy += (p0[1] + p1[1]) * cross;
            }
            return new double[] { cx / (6.0 * A2), cy / (6.0 * A2) };
        }

        /// <summary>
        /// Walks each edge, keeping its start vertex when inside and adding the crossing point when
        /// the edge changes side. Points exactly on c count as inside for both sides. For the
        /// non-convex L the result can contain edges lying along the line; these enclose no area,
        /// so area and centroid are unaffected.
        /// </summary>
        private static List<double[]> ClipToHalfPlane(List<double[]> v, double c, bool keepAbove)
        {
            var pts = new List<double[]>();
            for (int i = 0; i < v.Count; i++)
            {
                var p0 = v[i];
                var p1 = v[(i + 1) % v.Count];
                bool in0 = keepAbove ? p0[1] >= c : p0[1] <= c;
                bool in1 = keepAbove ? p1[1] >= c : p1[1] <= c;
                if (in0) pts.Add(p0);
                if (in0 != in1)
                {
                    // in0 != in1 puts the endpoints on opposite sides of c, so p1[1] − p0[1] is
                    // nonzero and t lies in [0, 1] along the edge.
                    double t = (c - p0[1]) / (p1[1] - p0[1]);
                    pts.Add(new[] { p0[0] + t * (p1[0] - p0[0]), c });
                }
            }
            return pts;
        }


        /// <summary>
        /// Creates a new <see cref="IfcLShapeProfileDef"/>, <see cref="IfcCartesianPoint"/>,
        /// <see cref="IfcDirection"/>, and <see cref="IfcAxis2Placement2D"/>
        /// in a given <see cref="IfcStore"/>.
        /// A new <see cref="IfcProfileProperties"/> is also created that defines
        /// the cross section mechanical properties
        /// </summary>
        /// <param name="model">Ifc model where the cross section will be saved</param>
        /// <param name="name">Name of the cross section</param>
        /// <param name="depth">Depth of the cross section</param>
        /// <param name="width">Width of the cross section</param>
        /// <param name="thickness">Thickness of the cross section</param>
        /// <param name="MechProp">Mechanical properties of the cross section</param>
        /// <returns>The profile properties linked to the new profile definition</returns>

        private static IfcProfileProperties CreateLShapeSection(IfcStore model, string name, double depth, double width, double thickness, List<double> MechProp)
        {
            /*
             MechProp 
                0 CrossSectionArea
                1 Perimeter
                2 CentreOfGravityInX
                3 CentreOfGravityInY
                4 ShearAreaZ
                5 ShearAreaY
                6 MomentOfInertiaY
                7 MomentOfInertiaZ
                8 TorsionalConstantX
                9 MinimumSectionModulusY
               10 MinimumSectionModulusZ
               11 MaximumSectionModulusY
               12 MaximumSectionModulusZ
            */
            var instances = model.Instances;

            // Units are looked up in the model, not created. When no match exists, FirstOrDefault
            // yields null and the property is written without a unit. The derived units match by
            // type only, so the first such instance found is used.
            var areaUnit = instances.FirstOrDefault<IfcSIUnit>(u =>
               u.UnitType == IfcUnitEnum.AREAUNIT && u.Name == IfcSIUnitName.SQUARE_METRE);

            var lengthUnit = instances.FirstOrDefault<IfcSIUnit>(u =>
                    u.UnitType == IfcUnitEnum.LENGTHUNIT && u.Name == IfcSIUnitName.METRE);

            var momentOfInertiaUnit = instances.FirstOrDefault<IfcDerivedUnit>(u =>
                    u.UnitType == IfcDerivedUnitEnum.MOMENTOFINERTIAUNIT);

            var sectionModulusUnit = instances.FirstOrDefault<IfcDerivedUnit>(u =>
                    u.UnitType == IfcDerivedUnitEnum.SECTIONMODULUSUNIT);


            // The thirteen single values are created inside this initializer and added to
            // Properties in MechProp order, each as its own entity in the store.
            var profileProperties = instances.New<IfcProfileProperties>(pp =>
            {
                pp.Name = name;
                pp.Description = "Mechanical Properties of the Cross Section";

                var cross_sec_area = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "CrossSectionArea";
                    p.NominalValue = new IfcAreaMeasure(MechProp[0]);
                    p.Unit = areaUnit;
                });

                var perimeter = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "Perimeter";
                    p.NominalValue = new IfcPositiveLengthMeasure(MechProp[1]);
                    p.Unit = lengthUnit;
                });

                var CoGX = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "CentreOfGravityInX";
                    p.NominalValue = new IfcLengthMeasure(MechProp[2]);
                    p.Unit = lengthUnit;
                });

                var CoGY = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "CentreOfGravityInY";
                    p.NominalValue = new IfcLengthMeasure(MechProp[3]);
                    p.Unit = lengthUnit;
                });

                var shearAreaZ = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "ShearAreaZ";
                    p.NominalValue = new IfcAreaMeasure(MechProp[4]);
                    p.Unit = areaUnit;
                });

                var shearAreaY = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "ShearAreaY";
                    p.NominalValue = new IfcAreaMeasure(MechProp[5]);
                    p.Unit = areaUnit;
                });

                var momentOfInertiaY = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "MomentOfInertiaY";
                    p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[6]);
                    p.Unit = momentOfInertiaUnit;
                });

                var momentOfInertiaZ = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "MomentOfInertiaZ";
                    p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[7]);
                    p.Unit = momentOfInertiaUnit;
                });

                var torsionalConstantX = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "TorsionalConstantX";
                    // The torsional constant is written as a moment-of-inertia measure, sharing
                    // that unit, since both are length to the fourth power.
                    p.NominalValue = new IfcMomentOfInertiaMeasure(MechProp[8]);
                    p.Unit = momentOfInertiaUnit;
                });

                var minimumSectionModulusY = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "MinimumSectionModulusY";
                    p.NominalValue = new IfcSectionModulusMeasure(MechProp[9]);
                    p.Unit = sectionModulusUnit;
                });

                var minimumSectionModulusZ = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "MinimumSectionModulusZ";
                    p.NominalValue = new IfcSectionModulusMeasure(MechProp[10]);
                    p.Unit = sectionModulusUnit;
                });

                var maximumSectionModulusY = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "MaximumSectionModulusY";
                    p.NominalValue = new IfcSectionModulusMeasure(MechProp[11]);
                    p.Unit = sectionModulusUnit;
                });

                var maximumSectionModulusZ = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = "MaximumSectionModulusZ";
                    p.NominalValue = new IfcSectionModulusMeasure(MechProp[12]);
                    p.Unit = sectionModulusUnit;
                });


                pp.Properties.Add(cross_sec_area);
                pp.Properties.Add(perimeter);
                pp.Properties.Add(CoGX);
                pp.Properties.Add(CoGY);
                pp.Properties.Add(shearAreaZ);
                pp.Properties.Add(shearAreaY);
                pp.Properties.Add(momentOfInertiaY);
                pp.Properties.Add(momentOfInertiaZ);
                pp.Properties.Add(torsionalConstantX);
                pp.Properties.Add(minimumSectionModulusY);
                pp.Properties.Add(minimumSectionModulusZ);
                pp.Properties.Add(maximumSectionModulusY);
                pp.Properties.Add(maximumSectionModulusZ);
            });

            // The profile is placed at the origin with x direction (1, 0), and Depth, Width and
            // Thickness are copied unchanged from the inputs.
            var section = model.Instances.New<IfcLShapeProfileDef>();
            var placement = model.Instances.New<IfcAxis2Placement2D>();
            var location = model.Instances.New<IfcCartesianPoint>();
            var xDirection = model.Instances.New<IfcDirection>();
            location.Coordinates.Add(0.0);
            location.Coordinates.Add(0.0);
            xDirection.DirectionRatios.Add(1.0);
            xDirection.DirectionRatios.Add(0.0);
            placement.Location = location;
            placement.RefDirection = xDirection;
            section.ProfileType = IfcProfileTypeEnum.AREA;
            section.ProfileName = name;
            section.Depth = depth;
            section.Width = width;
            section.Thickness = thickness;
            section.Position = placement;

            // This assignment is the only link between the property set and the profile, so
            // dropping it leaves the properties unattached.
            profileProperties.ProfileDefinition = section;

            return profileProperties;
        }

        #region Utils

        /// <summary>
        /// Each inner list becomes branch {ii}, so branch numbers follow the outer list's order.
        /// </summary>
        private static GH_Structure<GH_Number> ListOfListToTreeNumbers(List<List<double>> ListOfList)
        {
            GH_Structure<GH_Number> tree = new GH_Structure<GH_Number>();
            for (int ii = 0; ii < ListOfList.Count; ii++)
            {
                var subList = ListOfList[ii];
                GH_Path path = new GH_Path(ii);
                List<GH_Number> ghList = new List<GH_Number>();
                foreach (var item in subList)
                {
                    ghList.Add(new GH_Number(item));
                }
                tree.AppendRange(ghList, path);
            }
            return tree;
        }

        #endregion

        /// <summary>
        /// Icon drawn from the project resources under this component's name.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Structure.Properties.Resources.LShapeSection;
        /// <summary>
        /// Grasshopper uses this GUID to identify the component in saved definitions, so it must
        /// stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C4E1A8F2-6B3D-4E9A-A07C-2D5F1B8E6A34");
    }
}
