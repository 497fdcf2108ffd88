/*
 * Turns the boundary edges of each face of a Rhino Brep into the separate NURBS fields that an IFC
 * B-spline curve with knots needs: degree, start point, control points, knot multiplicities,
 * distinct knots and weights. brepEdges walks faces, then loops, then trims. It turns each trim's
 * edge into a NURBS curve running in the trim's direction and hands it to ExtractNurbsData, whose
 * result is split over six parallel lists. Outer-loop curves are collected flat per face, while
 * each inner loop keeps its own list, so the trim outputs carry one more level of nesting than the
 * surface outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.Geometry;

namespace IfcBIMmodel
{
    public class AdvancedBrepEdges
    {
        /// <summary>
        /// Holds one edge curve's data. ControlPoints and Weights pair up per control point, and
        /// KMulti and Knots pair up in order, so the nth multiplicity belongs to the nth distinct
        /// knot value.
        /// </summary>
        private struct EdgeData
        {
            public int Degree;
            public Point3d StartPoint;
            public List<Point3d> ControlPoints;
            public List<int> KMulti;
            public List<double> Knots;
            public List<double> Weights;
        }
        /// <summary>
        /// All twelve lists are indexed first by face, in brep.Faces order. The Srf lists are
        /// [face][edge] for the outer loop, and the Trm lists are [face][inner loop][edge]. For
        /// example, a face with a four-edge outer boundary and one triangular hole gives four
        /// curves in SrfCPsPerEdge[i], and TrmCPsPerEdge[i] holds one list of three curves.
        /// </summary>
        public static (
            List<List<int>>, // SrfDegreePerEdge      : IfcBSplineCurveWithKnots.Degree
            List<List<Point3d>>, // SrfStartPtPerEdge     : IfcBSplineCurveWithKnots.StartNodePoint
            List<List<List<Point3d>>>, // SrfCPsPerEdge         : IfcBSplineCurveWithKnots.CntrlPoints
            List<List<List<int>>>, // SrfKMultiPerEdge      : IfcBSplineCurveWithKnots.KnotMultiplicities
            List<List<List<double>>>, // SrfKnotsPerEdge       : IfcBSplineCurveWithKnots.Knots
            List<List<List<double>>>, // SrfWeightsPerEdge     : IfcBSplineCurveWithKnots.Weights
            List<List<List<int>>>, // TrmDegreePerEdge      : inner loop curve degrees
                List<List<List<Point3d>>>, // TrmStartPtPerEdge     : inner loop curve StartNodePoints
                List<List<List<List<Point3d>>>>, // TrmCPsPerEdge         : inner loop curve CPs
                List<List<List<List<int>>>>, // TrmKMultiPerEdge      : inner loop curve KMultis
                List<List<List<List<double>>>>, // TrmKnotsPerEdge       : inner loop curve Knots
                List<List<List<List<double>>>> // TrmWeightsPerEdge     : inner loop curve Weights
        ) brepEdges(Brep brep)
        {
            List<List<int>> SrfDegreePerEdge = new List<List<int>>();
            List<List<Point3d>> SrfStartPtPerEdge = new List<List<Point3d>>();
            List<List<List<Point3d>>> SrfCPsPerEdge = new List<List<List<Point3d>>>();
            List<List<List<int>>> SrfKMultiPerEdge = new List<List<List<int>>>();
            List<List<List<double>>> SrfKnotsPerEdge = new List<List<List<double>>>();
            List<List<List<double>>> SrfWeightsPerEdge = new List<List<List<double>>>();
            List<List<List<int>>> TrmDegreePerEdge = new List<List<List<int>>>();

            List<List<List<Point3d>>> TrmStartPtPerEdge = new List<List<List<Point3d>>>();
            List<List<List<List<Point3d>>>> TrmCPsPerEdge = new List<List<List<List<Point3d>>>>();
            List<List<List<List<int>>>> TrmKMultiPerEdge = new List<List<List<List<int>>>>();
            List<List<List<List<double>>>> TrmKnotsPerEdge = new List<List<List<List<double>>>>();
            List<List<List<List<double>>>> TrmWeightsPerEdge = new List<List<List<List<double>>>>();

            // Each face adds exactly one entry to every output list, even an empty one, so the
            // twelve lists stay aligned with brep.Faces.
            for (int i = 0; i < brep.Faces.Count; i++)
            {
                var face = brep.Faces[i];

                // Surface‐loop lists:
                List<int> surfaceDegrees = new List<int>();
                List<Point3d> surfaceStarts = new List<Point3d>();
                List<List<Point3d>> surfacePlList = new List<List<Point3d>>();
                List<List<int>> KmultiPerLoop = new List<List<int>>();
                List<List<double>> KnotsPerLoop = new List<List<double>>();
                List<List<double>> WeightsPerLoop = new List<List<double>>();

                // Trim‐loop lists:
                List<List<int>> trimDegreesPerLoop = new List<List<int>>();
                List<List<Point3d>> trimStartPts = new List<List<Point3d>>();
                List<List<List<Point3d>>> trimPlList = new List<List<List<Point3d>>>();
                List<List<List<int>>> trimKMultiPerLoop = new List<List<List<int>>>();
                List<List<List<double>>> trimKnotsPerLoop = new List<List<List<double>>>();
                List<List<List<double>>> trimWeightsPerLoop = new List<List<List<double>>>();

                foreach (var loop in face.Loops)
                {
                    List<int> degreesThisLoop = new List<int>();
                    List<Point3d> startPtsThisLoop = new List<Point3d>();
                    List<List<Point3d>> plThisLoop = new List<List<Point3d>>();
                    List<List<int>> kmultiThisLoop = new List<List<int>>();
                    List<List<double>> knotsThisLoop = new List<List<double>>();
                    List<List<double>> weightsThisLoop = new List<List<double>>();

                    foreach (var trim in loop.Trims)
                    {
                        // Only trims that have an edge are counted, so indices in the per-loop
                        // lists need not match positions in loop.Trims.
                        if (trim.Edge == null) continue;

                        // An edge has its own direction. Reversing it when the trim runs against
                        // it makes the curve follow the loop, and the start point read later is
                        // then the start along the loop.
                        NurbsCurve edge = trim.Edge.ToNurbsCurve();
                        if (trim.IsReversed())
                        {
                            edge.Reverse();
                        }
                        EdgeData edgeData = ExtractNurbsData(edge);

                        degreesThisLoop.Add(edgeData.Degree);
                        startPtsThisLoop.Add(edgeData.StartPoint);
                        plThisLoop.Add(edgeData.ControlPoints);
                        kmultiThisLoop.Add(edgeData.KMulti);
                        knotsThisLoop.Add(edgeData.Knots);
                        weightsThisLoop.Add(edgeData.Weights);
                    }

                    // The loop's curves are extracted first and only then routed by loop type, so
                    // the same extraction serves outer and inner loops. Loops of any other type
                    // are dropped.
                    if (loop.LoopType == BrepLoopType.Outer)
                    {
                        // Exactly one true outer loop per face
                        surfaceDegrees.AddRange(degreesThisLoop);
                        surfaceStarts.AddRange(startPtsThisLoop);
                        surfacePlList.AddRange(plThisLoop);

                        KmultiPerLoop.AddRange(kmultiThisLoop);
                        KnotsPerLoop.AddRange(knotsThisLoop);
                        WeightsPerLoop.AddRange(weightsThisLoop);
                    }
                    else if (loop.LoopType == BrepLoopType.Inner)
                    {
                        // Inner loops (holes) are kept one list per loop
                        trimDegreesPerLoop.Add(degreesThisLoop);
                        trimStartPts.Add(startPtsThisLoop);
                        trimPlList.Add(plThisLoop);
                        trimKMultiPerLoop.Add(kmultiThisLoop);
                        trimKnotsPerLoop.Add(knotsThisLoop);
                        trimWeightsPerLoop.Add(weightsThisLoop);
                    }
                }

                // At this point:
                //  • surfacePlList contains all control‐point lists for the single outer loop
                //  • trimPlList   contains control‐points of the inner loops, one list per loop

                SrfDegreePerEdge.Add(surfaceDegrees);
                SrfStartPtPerEdge.Add(surfaceStarts);
                SrfCPsPerEdge.Add(surfacePlList);

                // The outer loop curves are flattened into a single group of knot data.
                SrfKMultiPerEdge.Add(KmultiPerLoop);
                SrfKnotsPerEdge.Add(KnotsPerLoop);
                SrfWeightsPerEdge.Add(WeightsPerLoop);

                // Unlike the Srf lists, these hold one list per inner loop, so a face without
                // holes adds an empty list here.
                TrmDegreePerEdge.Add(trimDegreesPerLoop);
                TrmStartPtPerEdge.Add(trimStartPts);
                TrmCPsPerEdge.Add(trimPlList);
                TrmKMultiPerEdge.Add(trimKMultiPerLoop);
                TrmKnotsPerEdge.Add(trimKnotsPerLoop);
                TrmWeightsPerEdge.Add(trimWeightsPerLoop);
            }

            return (
                SrfDegreePerEdge,
                SrfStartPtPerEdge,
                SrfCPsPerEdge,
                SrfKMultiPerEdge,
                SrfKnotsPerEdge,
                SrfWeightsPerEdge,
                TrmDegreePerEdge,
                    TrmStartPtPerEdge,
                    TrmCPsPerEdge,
                    TrmKMultiPerEdge,
                    TrmKnotsPerEdge,
                    TrmWeightsPerEdge
            );
        }

        /// <summary>
        /// Copies a NURBS curve into the IFC layout. Rhino's knot vector has control points +
        /// degree − 1 entries, two fewer than the usual form. Because of this, multiplicities are
        /// collapsed to one per distinct knot, and the first and last are each raised by one to
        /// restore the end knots.
        /// </summary>
        private static EdgeData ExtractNurbsData(NurbsCurve edge)
        {
            EdgeData polyEdgeData = new EdgeData();

            polyEdgeData.Degree = edge.Degree;
            polyEdgeData.StartPoint = edge.PointAtStart;
            polyEdgeData.ControlPoints = new List<Point3d>();
            polyEdgeData.Weights = new List<double>();

            var controlPoints = edge.Points;
            // Weights are read by index with GetWeight, so Weights stays parallel to
            // ControlPoints.
            for (int j = 0; j < controlPoints.Count; j++)
            {
                var cp = controlPoints[j];
                polyEdgeData.ControlPoints.Add(new Point3d(cp.X, cp.Y, cp.Z));
                polyEdgeData.Weights.Add(controlPoints.GetWeight(j));
            }

            List<int> KnotMultiplicitiesAll = new List<int>();
            var Knots = edge.Knots;
            for (int j = 0; j < Knots.Count; j++)
            {
                // KnotMultiplicity(j) gives the multiplicity of the value at index j, so a value
                // repeated three times adds three equal entries here.
                KnotMultiplicitiesAll.Add(Knots.KnotMultiplicity(j));
            }

            List<int> filteredKMulti = new List<int>();

            // The step skips the rest of the current run: j += m − 1, then j++. With degree-2
            // knots [0,0,0.5,1,1] the list is [2,2,1,2,2]; j visits 0, 2 and 3, giving [2,1,2]. A
            // multiplicity is at least 1, so j always advances.
            for (int j = 0; j < KnotMultiplicitiesAll.Count; j += KnotMultiplicitiesAll[j] - 1, j++)
            {
                filteredKMulti.Add(KnotMultiplicitiesAll[j]);
            }

            // The end increments turn [2,1,2] into [3,1,3]. Its sum, 7, equals control points (4)
            // plus degree (2) plus 1. A single distinct knot would receive both increments.
            if (filteredKMulti.Count > 0)
            {
                filteredKMulti[0] += 1;
                filteredKMulti[filteredKMulti.Count - 1] += 1;
            }

            polyEdgeData.KMulti = filteredKMulti;

            List<double> knotList = new List<double>();

            foreach (var k in Knots)
            {
                knotList.Add(k);
            }

            // Distinct keeps first-occurrence order, so [0,0,0.5,1,1] becomes [0,0.5,1], lining up
            // with the filtered multiplicities.
            polyEdgeData.Knots = knotList.Distinct().ToList();

            return polyEdgeData;
        }
    }
}
