/*
 * Converts each input Brep, with a chosen start face and end face, into an IfcBIMmodel.SweptSolid.
 * Each solid gets the extrusion length and direction, the start centroid, sampled outer and inner
 * profile points, and the Brep volume. SolveMatchFEMInstance first checks the three parallel input
 * lists and then measures each face pair. It copies the start face, centres it on the origin and
 * turns it so the extrusion direction lies along world X. It then reduces the face's loops to
 * lines and arcs and samples them into point lists. Every per-Brep list is indexed in input order,
 * so index i means the same element at every stage.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;
using MatchFEM.Licensing;

// IFC
using IfcBIMmodel;

namespace Geometry
{
    /// <summary>
    /// The work is done in the SolveMatchFEMInstance override, which MatchFEMBaseComponent calls;
    /// the base class decides when it runs.
    /// </summary>
    public class SweptSolid : MatchFEMBaseComponent
    {
        public SweptSolid()
          : base("SweptSolid", "SweptSolid",
              "Convert Grasshopper Breps into IFC SweptSolids geometrical representation",
              "MatchFEM", "02 MatchGeometry")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The three lists are parallel: Brep i uses start face SF[i] and end face EF[i], so
            // all three must have the same length.
            pManager.AddBrepParameter("Breps", "B", "Breps to convert into IFC SweptSolids geometrical representation", GH_ParamAccess.list);
            pManager.AddIntegerParameter("StartFaces", "SF", "Start face index for the extrusion into an IFC SweptSolids geometrical representation", GH_ParamAccess.list);
            pManager.AddIntegerParameter("EndFaces", "EF", "End face index for the extrusion into an IFC SweptSolids geometrical representation", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSweptSolids", "IfcSS", "IFC SweptSolids geometrical representations for entities", GH_ParamAccess.list);
            pManager.AddPointParameter("Centroids", "C", "Centroids of the faces to extrude", GH_ParamAccess.list);
            pManager.AddLineParameter("Axes", "A", "Axes of the extrusions", GH_ParamAccess.list);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            List<Brep> Breps = new List<Brep>();
            List<int> sFaces = new List<int>();
            List<int> eFaces = new List<int>();

            // If any input has no data, the component returns without setting outputs or raising a
            // message.
            if (!DA.GetDataList(0, Breps)) { return; }
            if (!DA.GetDataList(1, sFaces)) { return; }
            if (!DA.GetDataList(2, eFaces)) { return; }

            if (sFaces.Count != eFaces.Count || sFaces.Count != Breps.Count)
            { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All inputs values must have the same number of input items"); return; }

            for (int i = 0; i < Breps.Count; i++)
            {
                // Each face index must lie in [0, Faces.Count). The first Brep that fails stops
                // the whole solve, so no solid is produced for any item.
                if (Breps[i].Faces.Count <= sFaces[i] || Breps[i].Faces.Count <= eFaces[i] || sFaces[i] < 0 || eFaces[i] < 0)
                { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Brep number " + i + " have indices of faces greater than the total number of faces"); return; }
            }

            for (int i = 0; i < sFaces.Count; i++)
            {
                // A start and end face with the same index would give a zero-length axis, so they
                // are rejected.
                if (sFaces[i] == eFaces[i])
                { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Brep number " + i + " have the same face index for start and end of the extrusion"); return; }
            }

            List<double> Bvolumes = new List<double>();

            foreach (Brep item in Breps)
            {
                // If Compute returns null, the volume is passed on as 0 rather than skipping the
                // item, which keeps the lists aligned.
                VolumeMassProperties massProperties = VolumeMassProperties.Compute(item);
                if (massProperties != null) { Bvolumes.Add(massProperties.Volume); } else { Bvolumes.Add(0); }
            }

            // The faces are copied into plain lists so the start and end faces can be picked by
            // integer index below.
            List<List<BrepFace>> brepFaces = new List<List<BrepFace>>();

            for (int i = 0; i < Breps.Count; i++)
            {
                brepFaces.Add(new List<BrepFace>());

                foreach (var face in Breps[i].Faces)
                {
                    brepFaces[i].Add(face);
                }
            }

            List<BrepFace> sFace = new List<BrepFace>();
            List<BrepFace> eFace = new List<BrepFace>();

            for (int i = 0; i < brepFaces.Count; i++)
            {
                sFace.Add(brepFaces[i][sFaces[i]]);
                eFace.Add(brepFaces[i][eFaces[i]]);
            }

            List<double> areas = new List<double>();

            for (int i = 0; i < sFace.Count; i++)
            {
                // Areas are rounded to two decimals before the 0.03 check. For example, 12.344
                // becomes 12.34 and 12.366 becomes 12.37, and their difference of 0.03 is an error
                // because the test uses >=.
                double startArea = Math.Round(AreaMassProperties.Compute(sFace[i]).Area, 2);
                double endArea = Math.Round(AreaMassProperties.Compute(eFace[i]).Area, 2);

                areas.Add(startArea);
                areas.Add(endArea);

                double tolerance = 0.03;

                if (Math.Abs(startArea - endArea) >= tolerance)
                { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Brep number " + i + " does not have start and end faces with equal areas, SweptSolid only suports elements with a constant cross section"); return; }
            }

            List<Vector3d> refXAxes = new List<Vector3d>();

            for (int i = 0; i < sFace.Count; i++)
            {
                // Every solid gets world X as its reference axis, whatever its orientation.
                refXAxes.Add(new Vector3d(1, 0, 0));
            }

            List<Point3d> sCenters = new List<Point3d>();
            List<Point3d> eCenters = new List<Point3d>();

            for (int i = 0; i < sFace.Count; i++)
            {
                // The face centroids are the extrusion end points; the start centroid becomes the
                // solid's placement origin and the "Centroids" output.
                sCenters.Add(AreaMassProperties.Compute(sFace[i]).Centroid);
                eCenters.Add(AreaMassProperties.Compute(eFace[i]).Centroid);
            }

            List<double> dists = new List<double>();

            for (int i = 0; i < sFace.Count; i++)
            {
                // The centroid distance is the extrusion depth handed to the IFC solid.
                dists.Add(sCenters[i].DistanceTo(eCenters[i]));
            }

            List<Vector3d> vectors = new List<Vector3d>();
            List<Vector3d> dirVectors = new List<Vector3d>();

            for (int i = 0; i < sFace.Count; i++)
            {
                // The vector is kept unnormalised and is the direction passed to the solid. The
                // unit version divides by the distance: (0,0,3) with distance 3 gives (0,0,1).
                Vector3d vector = eCenters[i] - sCenters[i];

                Vector3d dirVector = new Vector3d((vector[0] / dists[i]), (vector[1] / dists[i]), (vector[2] / dists[i]));
                dirVectors.Add(dirVector);

                vectors.Add(vector);
            }


            List<Line> axis = new List<Line>();

            for (int i = 0; i < sFace.Count; i++)
            {
                axis.Add(new Line(sCenters[i], eCenters[i]));
            }


            List<BrepFace> closedFaces = new List<BrepFace>();

            for (int i = 0; i < sFace.Count; i++)
            {
                Plane wordPlane = Plane.WorldYZ;

                // Translating by the negated centroid puts the start face's centroid at the
                // origin: a centroid at (2,5,1) gives the translation (-2,-5,-1).
                Transform centre = Rhino.Geometry.Transform.Translation(new Vector3d(sCenters[i].X * -1, sCenters[i].Y * -1, sCenters[i].Z * -1));

                // The work is done on a duplicate, so the input Brep is not changed. Planar holes
                // are kept so the inner loops survive as voids.
                Brep addFace = sFace[i].DuplicateFace(dupPlanarHoles: true);
                addFace.Transform(centre);
                // The outline is captured after centring but before rotation, so it keeps
                // world-aligned coordinates for the axis test below.
                Curve outerCent = addFace.Faces[0].OuterLoop.To3dCurve();

                // Plane(a,b,c,0) is the plane through the origin whose normal is the extrusion
                // vector. Mapping it onto WorldYZ sends that normal to world X, so the profile
                // ends up in the YZ plane.
                Transform move = Rhino.Geometry.Transform.PlaneToPlane(new Plane(vectors[i][0], vectors[i][1], vectors[i][2], 0), wordPlane);
                addFace.Transform(move);

                // create test vectors

                List<string> testVectors = new List<string>();
                List<string> realTestVectors = new List<string>();

                Curve outerSol = addFace.Faces[0].OuterLoop.To3dCurve();

                List<Point3d> discretedRefCurve = new List<Point3d>();
                List<Point3d> discretedStartCurve = new List<Point3d>();

                // DivideByCount(50, true) returns 51 parameters including both ends. Starting at 1
                // keeps 50 points per outline, so the two point lists line up one-to-one.
                double[] refDivisions = outerCent.DivideByCount(50, true);
                for (int y = 1; y < refDivisions.Length; y++)
                {
                    discretedRefCurve.Add(outerCent.PointAt(refDivisions[y]));
                }

                double[] midDivisions = outerSol.DivideByCount(50, true);
                for (int y = 1; y < midDivisions.Length; y++)
                {
                    discretedStartCurve.Add(outerSol.PointAt(midDivisions[y]));
                }


                // For each sampled point, the rotated Y (then Z) is divided by the unrotated X, Y
                // and Z. The ratio closest to magnitude 1 names the axis it matches. For example,
                // Y=4 against X=4, Y=1, Z=0 gives da=0, db=3 and dc=infinity, so "X" is chosen.
                // Ties and NaN results from 0/0 fall through to "Z". The loop starts at 1, so 49
                // points are compared.
                for (int e = 1; e < discretedRefCurve.Count(); e++)
                {
                    double da = Math.Abs(1 - Math.Abs(discretedStartCurve[e].Y / discretedRefCurve[e].X));
                    double db = Math.Abs(1 - Math.Abs(discretedStartCurve[e].Y / discretedRefCurve[e].Y));
                    double dc = Math.Abs(1 - Math.Abs(discretedStartCurve[e].Y / discretedRefCurve[e].Z));

                    // second round

                    double df = Math.Abs(1 - Math.Abs(discretedStartCurve[e].Z / discretedRefCurve[e].X));
                    double dd = Math.Abs(1 - Math.Abs(discretedStartCurve[e].Z / discretedRefCurve[e].Y));
                    double de = Math.Abs(1 - Math.Abs(discretedStartCurve[e].Z / discretedRefCurve[e].Z));

                    if (da < db && da < dc)
                    {
                        testVectors.Add("X");
                    }
                    else if (db < da && db < dc)
                    {
                        testVectors.Add("Y");
                    }
                    else
                    {
                        testVectors.Add("Z");
                    }

                    // second round

                    if (df < dd && df < de)
                    {
                        realTestVectors.Add("X");
                    }
                    else if (dd < df && dd < de)
                    {
                        realTestVectors.Add("Y");
                    }
                    else
                    {
                        realTestVectors.Add("Z");
                    }

                }

                // Each list is reduced to its most frequent label. OrderByDescending is stable, so
                // on a tie the label that appeared first wins.
                string realTestVectorP = realTestVectors.GroupBy(v => v).OrderByDescending(g => g.Count()).Select(g => g.Key).FirstOrDefault();
                string testVectorP = testVectors.GroupBy(v => v).OrderByDescending(g => g.Count()).Select(g => g.Key).FirstOrDefault();

                // && binds tighter than ||, so exactly three label pairs trigger the swap. The
                // matrix exchanges the Y and Z coordinates, reflecting the profile across the
                // plane Y=Z.
                if (testVectorP == "Z" && realTestVectorP == "Y" || testVectorP == "Z" && realTestVectorP == "X" || testVectorP == "Y" && realTestVectorP == "X")
                {
                    Transform mirror = Transform.Identity;
                    mirror[1, 1] = 0;
                    mirror[2, 2] = 0;
                    mirror[1, 2] = 1;
                    mirror[2, 1] = 1;

                    addFace.Transform(mirror);
                }

                // Together with the next transform this maps (x,y,z) to (x,-y,-z). That is a half
                // turn about X, which flips the profile without mirroring it. Each matrix sets one
                // diagonal entry to the value it already has.
                Transform invertYAxis = Transform.Identity;
                invertYAxis[1, 1] = -1;
                invertYAxis[2, 2] = 1;
                addFace.Transform(invertYAxis);


                Transform invertZAxis = Transform.Identity;
                invertZAxis[1, 1] = 1;
                invertZAxis[2, 2] = -1;
                addFace.Transform(invertZAxis);

                // The stored face belongs to the transformed duplicate, so its loops are in
                // profile coordinates.
                closedFaces.Add(addFace.Faces[0]);
            }

            List<List<Curve>> curves = new List<List<Curve>>();

            for (int i = 0; i < closedFaces.Count; i++)
            {
                curves.Add(new List<Curve>());

                // All loops are collected, including the outer one; the outer loop is removed
                // next.
                foreach (var item in closedFaces[i].Loops)
                {
                    curves[i].Add(item.To3dCurve());
                }
            }

            List<List<double>> lenghts = new List<List<double>>();

            for (int i = 0; i < curves.Count; i++)
            {
                lenghts.Add(new List<double>());

                for (int e = 0; e < curves[i].Count; e++)
                {
                    lenghts[i].Add(Math.Round(curves[i][e].GetLength(), 3));
                }

            }

            List<int> positions = new List<int>();

            for (int i = 0; i < curves.Count; i++)
            {
                // The loop with the longest length, rounded to three decimals, is treated as the
                // outer boundary. On equal lengths IndexOf picks the first, and the rest are kept
                // as voids.
                positions.Add(lenghts[i].IndexOf(lenghts[i].Max()));
            }

            for (int i = 0; i < curves.Count; i++)
            {
                curves[i].RemoveAt(positions[i]);
            }

            List<Curve> outerCurves = new List<Curve>();

            for (int i = 0; i < closedFaces.Count; i++)
            {
                outerCurves.Add(closedFaces[i].OuterLoop.To3dCurve());
            }

            List<List<Curve>> facesCurvesLines = new List<List<Curve>>(); ;
            List<List<Point3d>> facesPointsLines = new List<List<Point3d>>(); ;

            for (int i = 0; i < outerCurves.Count; i++)
            {
                facesCurvesLines.Add(new List<Curve>());
                facesPointsLines.Add(new List<Point3d>());

                // For a polyline, each segment adds only its end point. Because the loop is
                // closed, every vertex appears once: a square gives 4 points.
                if (outerCurves[i].TryGetPolyline(out Polyline line1))
                {
                    foreach (var s in line1.GetSegments())
                    {
                        facesCurvesLines[i].Add(s.ToNurbsCurve());
                        facesPointsLines[i].Add(s.ToNurbsCurve().PointAtEnd);
                    }
                }
                else
                {
                    // The loop is approximated by lines and arcs with a 0.001 tolerance and a
                    // 0.001 angle tolerance. A null result aborts the whole solve.
                    PolyCurve lines = outerCurves[i].ToArcsAndLines(0.001, 0.001, 0, 10000000);

                    if (lines != null)
                    {
                        foreach (var item in lines.DuplicateSegments())
                        {
                            facesCurvesLines[i].Add(item);

                            if (item.IsLinear())
                            {
                                facesPointsLines[i].Add(item.PointAtEnd);
                            }
                            else
                            {
                                Vector3d sdTan = item.TangentAtStart;
                                Vector3d edTan = item.TangentAtEnd;
                                // Arcs are sampled at 30 points per full turn, using the arc's
                                // sweep, or the angle between the end tangents when no arc fits. A
                                // 90° arc gives ceil(90/360*30) = ceil(7.5) = 8 divisions.
                                int points = (int)Math.Ceiling(((item.TryGetArc(out Arc arc) ? arc.Angle : Vector3d.VectorAngle(sdTan, edTan)) * 180 / Math.PI) / 360 * 30);

                                var polySeg = item.DivideByCount(points, true);

                                // Skipping the first division point avoids repeating the previous
                                // segment's end point.
                                for (int u = 1; u < polySeg.Length; u++)
                                {
                                    facesPointsLines[i].Add(item.PointAt(polySeg[u]));
                                }
                            }
                        }
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Outter perimeter is too complex for discretization");

                        return;
                    }
                }
            }

            // inner

            List<List<List<Curve>>> innerfacesCurvesLines = new List<List<List<Curve>>>(); ;
            // Voids are handled the same way as the outer loop, with one point list per void per
            // Brep.
            List<List<List<Point3d>>> innerfacesPointsLines = new List<List<List<Point3d>>>(); ;

            for (int i = 0; i < curves.Count; i++)
            {
                innerfacesCurvesLines.Add(new List<List<Curve>>());
                innerfacesPointsLines.Add(new List<List<Point3d>>());

                for (int u = 0; u < curves[i].Count; u++)
                {
                    innerfacesCurvesLines[i].Add(new List<Curve>());
                    innerfacesPointsLines[i].Add(new List<Point3d>());

                    if (curves[i][u].TryGetPolyline(out Polyline line1))
                    {
                        foreach (var s in line1.GetSegments())
                        {
                            innerfacesCurvesLines[i][u].Add(s.ToNurbsCurve());
                            innerfacesPointsLines[i][u].Add(s.ToNurbsCurve().PointAtEnd);
                        }
                    }
                    else
                    {

                        // A void that cannot be reduced to lines and arcs stops the solve, and no
                        // outputs are set.
                        PolyCurve lines = curves[i][u].ToArcsAndLines(0.001, 0.001, 0, 10000000);

                        if (lines != null)
                        {
                            foreach (var item in lines.DuplicateSegments())
                            {
                                innerfacesCurvesLines[i][u].Add(item);

                                if (item.IsLinear())
                                {
                                    innerfacesPointsLines[i][u].Add(item.PointAtEnd);
                                }
                                else
                                {
                                    Vector3d sdTan = item.TangentAtStart;
                                    Vector3d edTan = item.TangentAtEnd;
                                    int points = (int)Math.Ceiling(((item.TryGetArc(out Arc arc) ? arc.Angle : Vector3d.VectorAngle(sdTan, edTan)) * 180 / Math.PI) / 360 * 30);


                                    var polySeg = item.DivideByCount(points, true);

                                    for (int z = 1; z < polySeg.Length; z++)
                                    {
                                        innerfacesPointsLines[i][u].Add(item.PointAt(polySeg[z]));
                                    }
                                }
                            }
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Inner voids too complex for discretization");

                            return;
                        }

                    }

                }
            } 
            
            
            List<IfcBIMmodel.SweptSolid> ifcSolids = new List<IfcBIMmodel.SweptSolid>();

            for (int i = 0; i < dists.Count; i++)
            {
                // The profile points are in the local YZ frame, while the placement centroid and
                // direction vector stay in world coordinates.
                IfcBIMmodel.SweptSolid solid = new IfcBIMmodel.SweptSolid(dists[i], vectors[i], refXAxes[i], sCenters[i], facesPointsLines[i], innerfacesPointsLines[i], Bvolumes[i]);
                ifcSolids.Add(solid);
            }

            // All three outputs are indexed to match the input Breps.
            DA.SetDataList(0, ifcSolids);
            DA.SetDataList(1, sCenters);
            DA.SetDataList(2, axis);
        }


        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.sweptSolid;
            }
        }

        /// <summary>
        /// Grasshopper uses this fixed Guid to find the component in saved definitions, so changing
        /// it breaks existing files.
        /// </summary>
        public override Guid ComponentGuid
        { get { return new Guid("AC8DEC7E-1466-46F4-BF1E-59166C60B0A8"); } }
    }
}
