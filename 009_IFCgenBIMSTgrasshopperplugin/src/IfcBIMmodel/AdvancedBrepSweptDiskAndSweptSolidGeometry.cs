/*
 * Holds geometry data for two kinds of shapes and builds IFC extruded solids in an xbim model.
 * AdvancedBrep and SweptDisk derive from Geometries and only keep the values and lists handed to
 * their constructors. SweptSolidGeometry creates its entities in the given IfcStore during
 * construction. It turns a closed 2D outline, with optional closed holes, into the profile of an
 * IfcExtrudedAreaSolid. It places that solid at a centroid, orients it along a given direction and
 * leaves the finished solid in its body field.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.GeometricModelResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProfileResource;

namespace IfcBIMmodel
{
    //======================Classes===========================
    public class AdvancedBrep
        :Geometries
    {

        /// <summary>
        /// The empty lists set here are replaced by the constructor. Each field named with the
        /// Inner prefix nests one list level deeper than the field of the same name without it.
        /// </summary>
        public List<List<int>> degrees = new List<List<int>>();
        public Point3d centroid;
        public double volume;
        public List<List<Point3d>> BoundPoints = new List<List<Point3d>>();
        public List<List<List<Point3d>>> ControlPoints = new List<List<List<Point3d>>>();
        public List<List<List<int>>> kmultis = new List<List<List<int>>>();
        public List<List<List<double>>> knots = new List<List<List<double>>>();
        public List<List<List<double>>> weights = new List<List<List<double>>>();
        public List<List<List<int>>> InnerDegrees = new List<List<List<int>>>();
        public List<List<List<Point3d>>> InnerBoundPoints = new List<List<List<Point3d>>>();
        public List<List<List<List<Point3d>>>> InnerControlPoints = new List<List<List<List<Point3d>>>>();
        public List<List<List<List<int>>>> InnerKmultis = new List<List<List<List<int>>>>();
        public List<List<List<List<double>>>> InnerKnots = new List<List<List<List<double>>>>();
        public List<List<List<List<double>>>> InnerWeights = new List<List<List<List<double>>>>();
        /// <summary>
        /// Udegrees, Vdegrees, Ucount and Vcount hold one number per surface entry. The other
        /// surface fields below hold one list or grid per entry at the same position.
        /// </summary>
        public List<int> Udegrees = new List<int>();
        public List<int> Vdegrees = new List<int>();
        public List<int> Ucount = new List<int>();
        public List<int> Vcount = new List<int>();
        public List<List<List<Point3d>>> ControlPointsSurf = new List<List<List<Point3d>>>();
        public List<List<List<double>>> WeightsSurf = new List<List<List<double>>>();
        public List<List<int>> Umultis = new List<List<int>>();
        public List<List<int>> Vmultis = new List<List<int>>();
        public List<List<double>> Uknots = new List<List<double>>();
        public List<List<double>> Vknots = new List<List<double>>();

        /// <summary>
        /// Every argument is stored as given. The lists are shared with the caller rather than
        /// copied, so later edits by the caller show up in this object.
        /// </summary>
        public AdvancedBrep(

            List<List<int>> degrees,
            List<List<Point3d>> BoundPoints,
            List<List<List<Point3d>>> ControlPoints,
            List<List<List<int>>> kmultis,
            List<List<List<double>>> knots,
            List<List<List<double>>> weights,
            List<List<List<int>>> innerDegrees,
            List<List<List<Point3d>>> innerBoundPoints,
            List<List<List<List<Point3d>>>> innerControlPoints,
            List<List<List<List<int>>>> innerKmultis,
            List<List<List<List<double>>>> innerKnots,
            List<List<List<List<double>>>> innerWeights,
            List<int> Udegrees,
            List<int> Vdegrees,
            List<int> Ucount,
            List<int> Vcount,
            List<List<List<Point3d>>> ControlPointsSurf,
            List<List<List<double>>> WeightsSurf,
            List<List<int>> Umultis,
            List<List<int>> Vmultis,
            List<List<double>> Uknots,
            List<List<double>> Vknots,
             Point3d centroid,
             double volume
            )
        {
            this.degrees = degrees;
            this.BoundPoints = BoundPoints;
            this.ControlPoints = ControlPoints;

            this.kmultis = kmultis;
            this.knots = knots;
            this.weights = weights;

            this.InnerDegrees = innerDegrees;
            this.InnerBoundPoints = innerBoundPoints;
            this.InnerControlPoints = innerControlPoints;

            this.InnerKmultis = innerKmultis;
            this.InnerKnots = innerKnots;
            this.InnerWeights = innerWeights;

            this.Udegrees = Udegrees;
            this.Vdegrees = Vdegrees;
            this.Ucount = Ucount;
            this.Vcount = Vcount;
            this.ControlPointsSurf = ControlPointsSurf;
            this.WeightsSurf = WeightsSurf;

            this.Umultis = Umultis;
            this.Vmultis = Vmultis;
            this.Uknots = Uknots;
            this.Vknots = Vknots;

            this.centroid = centroid;
            this.volume = volume;
        }
    }

    /// <summary>
    /// Keeps a path as points plus lists of indices into cartPointsList, together with two radii
    /// and the given length and volume. Nothing is computed or checked here.
    /// </summary>
    public class SweptDisk : Geometries
    {
        public List<Point3d> cartPointsList;
        public List<List<int>> segIndexes;
        public double radius;
        public double innerRadius;
        public double length;
        public double volume;
        public SweptDisk(List<Point3d> cartPointsList, List<List<int>> segIndexes, double radius, double innerRadius, double length, double volume)
        {
            this.cartPointsList = cartPointsList;
            this.segIndexes = segIndexes;
            this.radius = radius;
            this.innerRadius = innerRadius;
            this.length = length;
            this.volume = volume;
        }
    }

    public class SweptSolidGeometry
    {
        /// <summary>
        /// The IfcExtrudedAreaSolid built by the constructor; callers read the result from this
        /// field.
        /// </summary>
        public IfcRepresentationItem body;

        /// <summary>
        /// Each entry of BPs and of each IPs[j] is read only at index 1 and 2, which give the
        /// profile's 2D coordinates; index 0 is never read. direction is divided by length, so it
        /// is expected to have magnitude length; a zero length gives non-finite values. IPs must
        /// hold at least one list with at least one point, because IPs[0][0] is always read.
        /// </summary>
        public SweptSolidGeometry(IfcStore model, string name, double length, List<double> centroid, List<double> direction, List<double> refX, List<List<double>> BPs, List<List<List<double>>> IPs)
        {
            // The vertical-axis test below compares these rounded values. A direction whose
            // horizontal parts round to 0 at five places therefore counts as vertical.
            double x = Math.Round(direction[0] / length, 5);
            double y = Math.Round(direction[1] / length, 5);
            double z = Math.Round(direction[2] / length, 5);

            Vector3d axis = new Vector3d(x, y, z);

            Vector3d newRefDirection;
            // For a vertical axis the cross product with Z would be zero, so the reference
            // direction is taken along X instead. Axis (0,0,1) gives (-1,0,0), and axis (0,0,-1)
            // gives (1,0,0).
            if (x == 0 && y == 0)
            {
                newRefDirection = new Vector3d();
                newRefDirection.X = -z;
                newRefDirection.Y = 0;
                newRefDirection.Z = 0;
            }
            else
            {
                // The cross product with Z lies in the horizontal plane, perpendicular to the
                // axis. For axis (1,0,0) it is (0,-1,0). It is not rescaled to unit length.
                newRefDirection = Vector3d.CrossProduct(axis, Vector3d.ZAxis);
            }

            // No Segments are set, so the indexed poly curve joins its points in order as a
            // polyline.
            var curve = model.Instances.New<IfcIndexedPolyCurve>(iBoundCurve => {
                iBoundCurve.Points = model.Instances.New<IfcCartesianPointList2D>(pl =>
                {
                    for (int i = 0; i < BPs.Count; i++)
                    {
                        pl.CoordList.GetAt(i).AddRange(new IfcLengthMeasure[] { Math.Round(BPs[i][1], 5), Math.Round(BPs[i][2], 5) });
                    }
                    // The first point is written again after the last to close the outline. A
                    // square given as 4 points is stored as 5 rows.
                    pl.CoordList.GetAt(BPs.Count).AddRange(new IfcLengthMeasure[] { Math.Round(BPs[0][1], 5), Math.Round(BPs[0][2], 5) });
                });
            });
            curve.SelfIntersect = false;


            var sweeptSolid = model.Instances.New<IfcExtrudedAreaSolid>();
            // An empty first point in the first void list means the profile has no holes, and a
            // plain closed profile is used.
            if (IPs[0][0].Count == 0) //not include voids
            {
                var profile = model.Instances.New<IfcArbitraryClosedProfileDef>();
                profile.ProfileType = IfcProfileTypeEnum.CURVE;
                profile.ProfileName = name;
                profile.OuterCurve = curve;

                sweeptSolid.Depth = length;
                sweeptSolid.SweptArea = profile;
                sweeptSolid.ExtrudedDirection = model.Instances.New<IfcDirection>();
                // The extrusion runs along the local Z of the solid's Position. The placement set
                // below aligns that local Z with direction.
                sweeptSolid.ExtrudedDirection.SetXYZ(0, 0, 1);

            }
            else
            {
                var profile = model.Instances.New<IfcArbitraryProfileDefWithVoids>();
                profile.ProfileType = IfcProfileTypeEnum.CURVE;
                profile.ProfileName = name;
                profile.OuterCurve = curve;
                // Each void becomes a separate closed curve built the same way as the outer one,
                // with its first point repeated at the end.
                for (int j = 0; j < IPs.Count; j++)
                {
                    var iCurve = model.Instances.New<IfcIndexedPolyCurve>(iInnerCurve => {
                        iInnerCurve.Points = model.Instances.New<IfcCartesianPointList2D>(pl =>
                        {
                            for (int i = 0; i < IPs[j].Count; i++)
                            {
                                pl.CoordList.GetAt(i).AddRange(new IfcLengthMeasure[] { Math.Round(IPs[j][i][1], 5), Math.Round(IPs[j][i][2], 5) });
                            }
                            pl.CoordList.GetAt(IPs[j].Count).AddRange(new IfcLengthMeasure[] { Math.Round(IPs[j][0][1], 5), Math.Round(IPs[j][0][2], 5) });

                        });
                    });
                    iCurve.SelfIntersect = true;

                    profile.InnerCurves.Add(iCurve);
                }

                sweeptSolid.Depth = length;
                sweeptSolid.SweptArea = profile;
                sweeptSolid.ExtrudedDirection = model.Instances.New<IfcDirection>();
                sweeptSolid.ExtrudedDirection.SetXYZ(0, 0, 1);
            }


            // The centroid becomes the solid's local origin. The profile coordinates therefore lie
            // in the plane through the centroid perpendicular to the axis, and the solid extends
            // length units from there along direction.
            var location = model.Instances.New<IfcCartesianPoint>();
            location.SetXYZ(Math.Round(centroid[0], 5), Math.Round(centroid[1], 5), Math.Round(centroid[2], 5));

            var placement = model.Instances.New<IfcAxis2Placement3D>();
            sweeptSolid.Position = placement;
            placement.Location = location;
            placement.Axis = model.Instances.New<IfcDirection>();
            placement.Axis.SetXYZ(x, y, z);
            // RefDirection sets the local X axis. This fixes how the profile's first coordinate is
            // turned about the extrusion axis.
            placement.RefDirection = model.Instances.New<IfcDirection>();
            placement.RefDirection.SetXYZ(Math.Round(newRefDirection.X, 5), Math.Round(newRefDirection.Y, 5), Math.Round(newRefDirection.Z, 5));

            body = sweeptSolid;

        }
    }
}
