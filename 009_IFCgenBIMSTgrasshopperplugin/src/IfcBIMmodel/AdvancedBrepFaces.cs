/*
 * Converts each face of a Rhino Brep into the arrays that an IFC B-spline surface with knots
 * needs: U and V degrees, control point counts, a grid of control point locations and weights, and
 * per-direction knot multiplicities and distinct knot values. brepFaces reads each face as a NURBS
 * surface and calls ExtractKnotData once per direction. ExtractKnotData compacts Rhino's knot list
 * the same way the edge code does for curves. All ten returned lists are indexed by face in
 * brep.Faces order.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

namespace IfcBIMmodel
{
    public class AdvancedBrepFaces
    {
        /// <summary>
        /// Multiplicities and Values pair up in order, one entry per distinct knot.
        /// </summary>
        private struct KnotData
        {
            public List<int> Multiplicities;
            public List<double> Values;
        }
        public static (
            List<int>, // SrfUDegree
            List<int>, // SrfVDegree
            List<int>, // SrfPCount_u
            List<int>, // SrfPCount_v
            List<List<List<Point3d>>>, // SrfCP_Locations
            List<List<List<double>>>, // SrfCP_Weigths
            List<List<int>>, // SrfKNotsMultiplicities_u
                List<List<int>>, //SrfKNotsMultiplicities_v
                List<List<double>>, //SrfKNots_u
                List<List<double>> //SrfKNots_v
        ) brepFaces(Brep brep)
        {
            List<int> SrfUDegree = new List<int>();
            List<int> SrfVDegree = new List<int>();
            List<int> SrfPCount_u = new List<int>();
            List<int> SrfPCount_v = new List<int>();

            List<List<List<Point3d>>> SrfCP_Locations = new List<List<List<Point3d>>>();
            List<List<List<double>>> SrfCP_Weigths = new List<List<List<double>>>();

            List<List<int>> SrfKNotsMultiplicities_u = new List<List<int>>();
            List<List<int>> SrfKNotsMultiplicities_v = new List<List<int>>();
            List<List<double>> SrfKNots_u = new List<List<double>>();
            List<List<double>> SrfKNots_v = new List<List<double>>();

            for (int i = 0; i < brep.Faces.Count; i++)
            {
                var surface = brep.Faces[i].ToNurbsSurface();

                // Degree is order minus one; for example, a cubic direction has order 4 and degree
                // 3.
                SrfUDegree.Add(surface.OrderU - 1);
                SrfVDegree.Add(surface.OrderV - 1);

                int pCountU = surface.Points.CountU;
                int pCountV = surface.Points.CountV;

                SrfPCount_u.Add(pCountU);
                SrfPCount_v.Add(pCountV);

                // The grid is stored as one row per U index, each row holding the CountV points
                // along V, giving SrfCP_Locations[face][u][v]. Weights use the same indexing.
                List<List<Point3d>> SrfCP_Locations_srf = new List<List<Point3d>>();
                List<List<double>> SrfCP_Weigths_srf = new List<List<double>>();

                for (int j = 0; j < pCountU; j++)
                {
                    List<Point3d> ctrlPtsV = new List<Point3d>();
                    List<double> weightsV = new List<double>();

                    for (int k = 0; k < pCountV; k++)
                    {
                        var cp = surface.Points.GetControlPoint(j, k);
                        ctrlPtsV.Add(cp.Location);
                        weightsV.Add(cp.Weight);
                    }

                    SrfCP_Locations_srf.Add(ctrlPtsV);
                    SrfCP_Weigths_srf.Add(weightsV);
                }

                SrfCP_Locations.Add(SrfCP_Locations_srf);
                SrfCP_Weigths.Add(SrfCP_Weigths_srf);

                // U and V are compacted independently, so the two directions may have different
                // knot counts.
                var KnotDataU = ExtractKnotData(surface.KnotsU);
                var KnotDataV = ExtractKnotData(surface.KnotsV);

                SrfKNotsMultiplicities_u.Add(KnotDataU.Multiplicities);
                SrfKNots_u.Add(KnotDataU.Values);

                SrfKNotsMultiplicities_v.Add(KnotDataV.Multiplicities);
                SrfKNots_v.Add(KnotDataV.Values);
            }

            return (
                SrfUDegree, // Surface Spline's Degree
                SrfVDegree, // Surface Spline's Degree
                SrfPCount_u,
                SrfPCount_v,
                SrfCP_Locations, // IfcControlPointListArray
                SrfCP_Weigths, // IfcControlPointListArray
                SrfKNotsMultiplicities_u, //Surface Spline's Knots
                    SrfKNotsMultiplicities_v, //Surface Spline's Knots
                    SrfKNots_u, //Surface Spline's Knots
                    SrfKNots_v //Surface Spline's Knots
            );
        }

        /// <summary>
        /// Rhino knot lists have control points + degree − 1 entries. Runs of equal values collapse
        /// to one multiplicity by skipping ahead by the run length, and the two end multiplicities
        /// are raised by one. For example, cubic knots [0,0,0,1,1,1] give [3,3,3,3,3,3], which
        /// collapses to [3,3] and ends as [4,4], with values [0,1].
        /// </summary>
        private static KnotData ExtractKnotData(NurbsSurfaceKnotList knots)
        {
            KnotData result = new KnotData();
            List<double> knotList = new List<double>();
            List<int> KMulti = new List<int>();

            for (int j = 0; j < knots.Count; j++)
            {
                knotList.Add(knots[j]);
                KMulti.Add(knots.KnotMultiplicity(j));
            }

            List<int> filteredKMulti = new List<int>();

            for (int j = 0; j < KMulti.Count; j += KMulti[j] - 1, j++)
            {
                filteredKMulti.Add(KMulti[j]);
            }

            if (filteredKMulti.Count > 0)
            {
                filteredKMulti[0] += 1;
                filteredKMulti[filteredKMulti.Count - 1] += 1;
            }

            result.Values = knotList.Distinct().ToList();
            result.Multiplicities = filteredKMulti;

            return result;
        }
    }
}
