/*
 * Turns each geometry description into an IFC representation item added to the given IfcStore,
 * paired with the volume the input already carries. CreateBody picks the path by runtime type:
 * faceted and swept solids are handed to their geometry builders as flattened coordinate lists,
 * while advanced breps and swept disks are assembled here entity by entity. An advanced brep is
 * built face by face: each B-spline surface is bounded by edge loops from FaceBound, and the faces
 * are gathered into one closed shell. Every entity comes from model.Instances.New, and points are
 * created afresh for each use rather than shared.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4x3.GeometricModelResource;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.TopologyResource;

namespace IfcBIMmodel
{
    //Turns the geometrical representations of the Geometry components into IFC bodies (inside the caller's transaction)
    public static class CreateBodies
    {
        //FacetedBrep -> IfcFacetedBrep, SweptSolid -> IfcExtrudedAreaSolid, AdvancedBrep -> IfcAdvancedBrep, SweptDisk -> IfcSweptDiskSolid
        public static (IfcRepresentationItem body, double volume) CreateBody(IfcStore model, Geometries geometry, string name)
        {
            if (geometry is FacetedBrep fb)
            {
                return (new FacetedBrepGeometry(model, fb.BoundPoints, fb.InnerPoints).body, fb.volume);
            }
            if (geometry is SweptSolid ss)
            {
                // Each inner loop (void) becomes a list of [x, y, z] lists, matching the nesting
                // the swept-solid builder takes for boundary points.
                var IPs = ss.innerPoints.Select(loop => loop.Select(XYZ).ToList()).ToList();
                if (IPs.Count == 0) IPs.Add(new List<List<double>> { new List<double>() }); //SweptSolidGeometry reads no voids as IPs[0][0].Count == 0
                var swept = new SweptSolidGeometry(model, name, ss.length, XYZ(ss.centroid), XYZ(ss.direction), XYZ(ss.refX),
                    ss.boundPoints.Select(XYZ).ToList(), IPs);
                return (swept.body, ss.volume);
            }
            if (geometry is AdvancedBrep ab)
            {
                return (AdvancedBrepBody(model, ab), ab.volume);
            }
            // Anything that is not one of the three types above is cast to SweptDisk, so any other
            // Geometries subtype throws InvalidCastException here.
            var sd = (SweptDisk)geometry;
            return (SweptDiskBody(model, sd), sd.volume);
        }

        /// <summary>
        /// Both overloads flatten a point or vector into the [x, y, z] list form the swept-solid
        /// builder takes.
        /// </summary>
        private static List<double> XYZ(Point3d p) => new List<double> { p.X, p.Y, p.Z };
        private static List<double> XYZ(Vector3d v) => new List<double> { v.X, v.Y, v.Z };

        /// <summary>
        /// Creates a new IfcCartesianPoint on every call, so equal coordinates used twice give two
        /// separate entities.
        /// </summary>
        private static IfcCartesianPoint Point(IfcStore model, Point3d p)
        {
            var point = model.Instances.New<IfcCartesianPoint>();
            point.SetXYZ(p.X, p.Y, p.Z);
            return point;
        }

        //One advanced face per face: its B-spline surface, bounded by its outer loop and its inner loops of B-spline edges
        private static IfcAdvancedBrep AdvancedBrepBody(IfcStore model, AdvancedBrep ab)
        {
            var faces = new List<IfcFace>();
            // The face count comes from Udegrees; every other per-face list read with f must hold
            // at least that many entries.
            for (int f = 0; f < ab.Udegrees.Count; f++)
            {
                var cps = ab.ControlPointsSurf[f]; //[u][v]
                var surface = model.Instances.New<IfcBSplineSurfaceWithKnots>(s =>
                {
                    s.UDegree = ab.Udegrees[f];
                    s.VDegree = ab.Vdegrees[f];
                    // GetAt(u) reaches row u of the nested control-point list, so rows run along u
                    // and each row's points along v.
                    for (int u = 0; u < cps.Count; u++)
                        s.ControlPointsList.GetAt(u).AddRange(cps[u].Select(p => Point(model, p)));
                    s.SurfaceForm = IfcBSplineSurfaceForm.UNSPECIFIED;
                    // UClosed holds when the first and last rows match point for point; VClosed
                    // holds when every row starts and ends on the same point. Point3d.Equals
                    // compares coordinates exactly, with no tolerance.
                    s.UClosed = cps[0].SequenceEqual(cps[cps.Count - 1]);
                    s.VClosed = cps.All(row => row[0].Equals(row[row.Count - 1]));
                    s.SelfIntersect = false;
                    s.UMultiplicities.AddRange(ab.Umultis[f].Select(m => (IfcInteger)m));
                    s.VMultiplicities.AddRange(ab.Vmultis[f].Select(m => (IfcInteger)m));
                    s.UKnots.AddRange(ab.Uknots[f].Select(k => (IfcParameterValue)k));
                    s.VKnots.AddRange(ab.Vknots[f].Select(k => (IfcParameterValue)k));
                    s.KnotSpec = IfcKnotType.UNSPECIFIED;
                });
                var face = model.Instances.New<IfcAdvancedFace>(a =>
                {
                    a.FaceSurface = surface;
                    a.SameSense = true;
                });
                // The outer bound uses the face's per-face lists, while inner loops are indexed
                // [face][loop], one bound per loop.
                face.Bounds.Add(FaceBound<IfcFaceOuterBound>(model, ab.degrees[f], ab.BoundPoints[f], ab.ControlPoints[f], ab.kmultis[f], ab.knots[f]));
                for (int l = 0; l < ab.InnerDegrees[f].Count; l++)
                    face.Bounds.Add(FaceBound<IfcFaceBound>(model, ab.InnerDegrees[f][l], ab.InnerBoundPoints[f][l], ab.InnerControlPoints[f][l], ab.InnerKmultis[f][l], ab.InnerKnots[f][l]));
                faces.Add(face);
            }
            var closedShell = model.Instances.New<IfcClosedShell>();
            closedShell.CfsFaces.AddRange(faces);
            return model.Instances.New<IfcAdvancedBrep>(b => b.Outer = closedShell);
        }

        //A loop of B-spline edges, each from its start point to the start point of the next one
        private static T FaceBound<T>(IfcStore model, List<int> degrees, List<Point3d> startPoints, List<List<Point3d>> controlPoints,
            List<List<int>> kmultis, List<List<double>> knots) where T : IfcFaceBound, new()
        {
            // One vertex per start point, so neighbouring edges share a vertex entity and the loop
            // joins up.
            var vertices = startPoints.Select(p => model.Instances.New<IfcVertexPoint>(v => v.VertexGeometry = Point(model, p))).ToList();
            var edgeLoop = model.Instances.New<IfcEdgeLoop>();
            for (int e = 0; e < degrees.Count; e++)
            {
                var curve = model.Instances.New<IfcBSplineCurveWithKnots>(c =>
                {
                    c.Degree = degrees[e];
                    c.ControlPointsList.AddRange(controlPoints[e].Select(p => Point(model, p)));
                    c.CurveForm = IfcBSplineCurveForm.UNSPECIFIED;
                    // A curve counts as closed when its first and last control points coincide, as
                    // for a single edge forming a full circle.
                    c.ClosedCurve = controlPoints[e][0].Equals(controlPoints[e][controlPoints[e].Count - 1]);
                    c.SelfIntersect = false;
                    c.KnotMultiplicities.AddRange(kmultis[e].Select(m => (IfcInteger)m));
                    c.Knots.AddRange(knots[e].Select(k => (IfcParameterValue)k));
                    c.KnotSpec = IfcKnotType.UNSPECIFIED;
                });
                var edge = model.Instances.New<IfcEdgeCurve>(c =>
                {
                    c.EdgeStart = vertices[e];
                    // The modulo wraps the last edge back to vertex 0: with three edges the edges
                    // run 0→1, 1→2 and 2→0. A proper loop needs as many start points as degrees.
                    c.EdgeEnd = vertices[(e + 1) % vertices.Count];
                    c.EdgeGeometry = curve;
                    c.SameSense = true;
                });
                edgeLoop.EdgeList.Add(model.Instances.New<IfcOrientedEdge>(o =>
                {
                    o.EdgeElement = edge;
                    o.Orientation = true;
                }));
            }
            return model.Instances.New<T>(b =>
            {
                b.Bound = edgeLoop;
                b.Orientation = true;
            });
        }

        //The directrix runs through the points by the 1-based segment indices: two for a line, three (start, mid, end) for an arc
        private static IfcSweptDiskSolid SweptDiskBody(IfcStore model, SweptDisk sd)
        {
            var directrix = model.Instances.New<IfcIndexedPolyCurve>(c =>
            {
                c.Points = model.Instances.New<IfcCartesianPointList3D>(pl =>
                {
                    // Each point becomes one coordinate triple in order, and the 1-based segment
                    // indices refer to these positions: index 1 is the first triple.
                    for (int i = 0; i < sd.cartPointsList.Count; i++)
                        pl.CoordList.GetAt(i).AddRange(new IfcLengthMeasure[] { sd.cartPointsList[i].X, sd.cartPointsList[i].Y, sd.cartPointsList[i].Z });
                });
                foreach (var segment in sd.segIndexes)
                {
                    var indices = segment.Select(i => (IfcPositiveInteger)i).ToList();
                    // A segment of exactly two indices is a line; any other count becomes an arc
                    // index.
                    if (segment.Count == 2) c.Segments.Add(new IfcLineIndex(indices));
                    else c.Segments.Add(new IfcArcIndex(indices));
                }
                c.SelfIntersect = false;
            });
            return model.Instances.New<IfcSweptDiskSolid>(d =>
            {
                d.Directrix = directrix;
                d.Radius = sd.radius;
                // InnerRadius stays unset when innerRadius is zero or negative, so the result is a
                // full disk rather than a tube.
                if (sd.innerRadius > 0) d.InnerRadius = sd.innerRadius;
            });
        }
    }
}
