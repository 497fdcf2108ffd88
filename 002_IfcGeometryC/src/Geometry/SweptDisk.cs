/*
 * Grasshopper component that turns curves into IFC swept-disk records, one per input curve, each
 * with a radius and an optional wall thickness. Each curve is rebuilt as a polycurve of line and
 * arc segments. Its vertices go into one shared point list, with one 1-based index list per
 * segment, and consecutive segments share their junction index. A Rhino pipe brep, hollowed by a
 * boolean difference when there is a wall thickness, gives the volume and the preview geometry.
 * Any invalid input or failed geometry step adds an error and returns before any output is set, so
 * one bad curve empties every output.
 */
using Grasshopper.Kernel;
using IfcBIMmodel;
using MatchFEM.Licensing;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Geometry
{
    public class SweptDisk : MatchFEMBaseComponent
    {
        public SweptDisk() : base("SweptDisk", "SweptDisk", "Convert Grasshopper Polylines into IFC SweptDiskSolid geometrical representation", "MatchFEM", "02 MatchGeometry")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("PolyCurves", "P", "PolyCurves to convert into IFC SweptDiskSolid geometrical representation", GH_ParamAccess.list);
            pManager.AddNumberParameter("Radius", "R", "Radius of the disk in meters", GH_ParamAccess.list);
            pManager.AddNumberParameter("WallThickness", "WT", "Wall thickness for hollow disk in meters", GH_ParamAccess.list);
            // Index 2 is WallThickness; when it is unconnected, GetDataList returns false and the
            // thickness list becomes null, which selects solid disks.
            pManager[2].Optional = true;


        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSweptDiskSolid", "IfcSD", "IFC SweptDiskSolid geometrical representations for entities", GH_ParamAccess.list);
            pManager.AddNumberParameter("Length", "L", "Length of the SweptDisk in meters", GH_ParamAccess.list);
            pManager.AddNumberParameter("Volume", "V", "Volume of the SweptDisk in meters", GH_ParamAccess.list);
            pManager.AddBrepParameter("SweptDisk Display", "SDD", "Display of the SweptDisk", GH_ParamAccess.list);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            var PolyCurves = new List<Rhino.Geometry.Curve>();
            var Radiuses = new List<double>();
            var Thicknesses = new List<double>();

            if (!DA.GetDataList(0, PolyCurves)) return;
            if (!DA.GetDataList(1, Radiuses)) return;
            if(!DA.GetDataList(2,Thicknesses))
            {
                // Null, rather than an empty list, marks "no thickness given", so that the checks
                // below can tell it apart from a supplied list.
                Thicknesses = null;
            }
            // Inputs pair up by index, so each curve needs exactly one radius and, if thicknesses
            // are given, exactly one thickness.
            if(PolyCurves.Count != Radiuses.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All inputs values must have the same number of input items");
                return;
            }
            if(Thicknesses != null && Radiuses.Count != Thicknesses.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All inputs values must have the same number of input items");
                return;
            }

            //Calculation of Inner Radius
            List<double> innerRadiuses = new List<double>();
            if (Thicknesses != null)
            {
                for (int i = 0; i < Thicknesses.Count; i++)
                {
                    // A thickness equal to the radius would give an inner radius of zero, which
                    // the code reads as solid, so it is rejected along with larger values; for
                    // example, R = 0.05 and WT = 0.01 give an inner radius of 0.04.
                    if(Thicknesses[i] >= Radiuses[i])
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All wall thickness must be lower than the radius");
                        return;
                    }
                    innerRadiuses.Add(Radiuses[i] - Thicknesses[i]);
                }
            }

            if (Thicknesses == null)
            {
                // An inner radius of 0 makes the loop below take the solid-pipe branch for that
                // curve.
                foreach(var rad in Radiuses)
                {
                    innerRadiuses.Add(0);
                }
            }

            //All output
            List<IfcBIMmodel.SweptDisk> IfcSDs = new List<IfcBIMmodel.SweptDisk>();
            List<Rhino.Geometry.Brep> SDDisplays = new List<Brep>();
            List<double> Lengths= new List<double>();
            List<double> Volumes = new List<double>();

            for (int i = 0; i < PolyCurves.Count; i++)
            {
                // A curve that is not a polyline, an arc or a polycurve leaves this polycurve
                // empty.
                Rhino.Geometry.PolyCurve polyCurve = new PolyCurve();

                // Polyline segments are appended as LineCurve objects so that Explode below
                // returns types the segment loop recognises.
                if (PolyCurves[i].TryGetPolyline(out Rhino.Geometry.Polyline polyline))
                {
                    foreach (var line in polyline.GetSegments())
                    {
                        polyCurve.Append(new Rhino.Geometry.LineCurve(line));
                    }
                } else  if(PolyCurves[i] is ArcCurve arcCurve)
                {
                    polyCurve.Append(arcCurve);
                } else if (PolyCurves[i] is PolyCurve)
                {
                    // An existing polycurve is used as it is, so any of its segments that are not
                    // lines or arcs are rejected in the segment loop.
                    polyCurve = (PolyCurve)PolyCurves[i];
                }

                // The length is taken from the whole polycurve before it is split, in model units.
                double length = polyCurve.GetLength();
                Lengths.Add(length);

                // Explode the curve into segments
                Rhino.Geometry.Curve[] segments = polyCurve.Explode();
                if (segments == null || segments.Length == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Could not explode the curve into segments.");
                    return;
                }

                // Create separated coordinate points for each segment 
                var allSegments = new List<List<Rhino.Geometry.Point3d>>();
                // This holds every vertex of the whole curve, with each junction stored once:
                // every segment adds its start point (plus the midpoint for an arc), and only the
                // last segment adds its end point; for example, lines A-B and B-C give [A, B, C].
                var segmentPoints = new List<Rhino.Geometry.Point3d>();
                for (int j = 0; j < segments.Length; j++)
                {
                    var segmentList = new List<Rhino.Geometry.Point3d>();
                    // A line contributes two points and an arc three, which is the point count the
                    // index lists below rely on.
                    if (segments[j] is LineCurve lineSeg)
                    {
                        // two points only: start and end
                        segmentList.Add(lineSeg.PointAtStart);
                        segmentList.Add(lineSeg.PointAtEnd);
                        allSegments.Add(segmentList);

                        //Store the coordinate points for render whole polyCurve
                        segmentPoints.Add(lineSeg.PointAtStart);
                        if(j == segments.Length-1)
                        {
                            segmentPoints.Add(lineSeg.PointAtEnd);
                        }
                    }
                    else if (segments[j] is ArcCurve arcSeg)
                    {
                        // three points: start, middle and end of the arc
                        if (arcSeg.TryGetArc(out Rhino.Geometry.Arc arc)){  // Get the underlying arc               
                            segmentList.Add(arc.StartPoint);
                            segmentList.Add(arc.MidPoint);
                            segmentList.Add(arc.EndPoint);
                            allSegments.Add(segmentList);

                            //Store the coordinate points for render whole polyCurve
                            segmentPoints.Add(arc.StartPoint);
                            segmentPoints.Add(arc.MidPoint);
                            if (j == segments.Length - 1)
                            {
                                segmentPoints.Add(arc.EndPoint);
                            }                           
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Arc segment could not be interpreted as an Arc.");
                            return;
                        }
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The polycurve contains segments that are not lines or arcs.");
                        return;
                    }
                }

                //Get the indices for start BoundedCurve assuming that the first point is 1
                List<List<int>> segmentIndices = new List<List<int>>();
                // Each index is a 1-based position in segmentPoints, and every segment after the
                // first starts at the previous segment's last index; for example, a line, then an
                // arc, then a line gives [1,2], [2,3,4], [4,5] over five points. This only matches
                // real geometry when each segment starts where the previous one ends.
                for (int j = 0;j<allSegments.Count;j++)
                {
                    segmentIndices.Add(new List<int>());
                    for (int k = 0; k < allSegments[j].Count; k++)
                    {
                        if (j == 0)
                        {
                            segmentIndices[j].Add(k + 1);
                        }
                        else
                        {
                            if (k == 0)
                            {
                                segmentIndices[j].Add(segmentIndices[j - 1].Last());
                            }
                            else
                            {
                                segmentIndices[j].Add(segmentIndices[j][k - 1] + 1);
                            }
                        }
                        
                    }
                }

                double volume;

                //if is a hollow swept, create 3d and boolean difference
                if (innerRadiuses[i] > 0)
                {
                    // Both pipe rails are the same polycurve object. The pipes have flat caps, an
                    // absolute tolerance of 0.001 and an angle tolerance of 0.001 radians.
                    Rhino.Geometry.PolyCurve curveToPipe = polyCurve;
                    Brep[] brepOut = Brep.CreatePipe(curveToPipe, Radiuses[i], false, PipeCapMode.Flat, false, 0.001, 0.001);

                    Rhino.Geometry.PolyCurve curveToRemove = polyCurve;
                    Brep[] brepRemove = Brep.CreatePipe(curveToRemove, innerRadiuses[i], false, PipeCapMode.Flat, false, 0.001, 0.001);
                    // Subtracting the inner pipe from the outer pipe leaves the tube wall.
                    var brepHollowResult = Brep.CreateBooleanDifference(brepOut, brepRemove, 0.001);

                    if (brepHollowResult == null || brepHollowResult.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid hollow swept try less complex geometry.");
                        return;
                    }

                    // Compute the mass properties of the hollow swept
                    var massProperties = Rhino.Geometry.VolumeMassProperties.Compute(brepHollowResult);
                    volume = massProperties.Volume;
                    Volumes.Add(volume);

                    SDDisplays.Add(brepHollowResult[0]);
                    
                } else
                //if is a solid swept, just intruce a bredp
                {
                    // A solid disk is a single pipe at the outer radius, built with the same cap
                    // and tolerance settings as the hollow case.
                    var breps = Brep.CreatePipe(polyCurve, Radiuses[i], false, PipeCapMode.Flat, false, 0.001, 0.001);

                    if (breps == null || breps.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid solid swept try less complex geometry.");
                        return;
                    }
                    
                    // Compute the mass properties of the solid swept
                    var massProperties = Rhino.Geometry.VolumeMassProperties.Compute(breps);
                    volume = massProperties.Volume;
                    Volumes.Add(volume);

                    SDDisplays.Add(breps[0]);
                }

                // The IFC record receives the shared point list, the segment index lists, both
                // radii (an inner radius of 0 means solid), and the length and volume computed
                // above.
                IfcBIMmodel.SweptDisk ifcSd = new IfcBIMmodel.SweptDisk(segmentPoints, segmentIndices, Radiuses[i], innerRadiuses[i], length, volume);
                IfcSDs.Add(ifcSd);
            }

            //Set the output params
            DA.SetDataList(0, IfcSDs);
            DA.SetDataList(1, Lengths);
            DA.SetDataList(2, Volumes);
            DA.SetDataList(3, SDDisplays);
        }

        protected override System.Drawing.Bitmap Icon => Geometry.Properties.Resources.sweptDisk;

        /// <summary>
        /// This GUID identifies the component in saved definitions, so changing it breaks existing
        /// files that use it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("F2D74B5B-3FB3-4178-913F-8E4414F0D4D8");
    }
}
