/*
 * Helpers for building IFC models: small holders that pair a save path with xbim editor
 * credentials, static routines that adjust an IfcStore's owner history, application record and
 * file header, a Grasshopper input check, and two routines that turn Rhino faces into point lists.
 * The owner-history and application routines edit entities already in the model, and
 * StampAsMatchFem creates at most one organization per call. The header routines write the view
 * definition and the file name that are saved with the store. The geometry routines read each
 * face's loops, treat the longest loop as the outer boundary, and reduce straight segments to
 * their end points and curved segments to points spaced by sweep angle. They return those points
 * together with a status string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Grasshopper;
using Rhino;
using System.IO;




namespace IfcBIMmodel
{
    /// <summary>
    /// Pairs an IFC file path with xbim editor credentials; the constructor stores both as given
    /// without checks, so null is accepted.
    /// </summary>
    public class IfcBIM
    {

        public string Path;
        public XbimEditorCredentials credentials;
        public IfcBIM(string ifcPath, XbimEditorCredentials credentials)
        {
            this.Path = ifcPath;
            this.credentials = credentials;

        }
    }

    /// <summary>
    /// Same pairing of path and credentials as IfcBIM, kept as a separate type; the constructor
    /// stores both unchanged.
    /// </summary>
    public class IfcSA
    {

        public string Path;
        public XbimEditorCredentials Credentials;
        public IfcSA(string path, XbimEditorCredentials credentials)
        {
            Path = path;
            Credentials = credentials;
        }
    }

    public static class IfcOwnershipUtils
    {
        /// <summary>
        /// Ensures the model has an OwnerHistory by reusing an existing one if present.
        /// If none exists, it leaves OwnerHistory uninitialized.
        /// </summary>
        public static void ReuseExistingOwnerHistory(Xbim.Ifc.IfcStore model)
        {
            // Try to find an existing owner history
            Xbim.Ifc4x3.UtilityResource.IfcOwnerHistory existing = model.Instances
                .OfType<Xbim.Ifc4x3.UtilityResource.IfcOwnerHistory>()
                .OrderBy(oh => oh.EntityLabel)
                .FirstOrDefault();

            // The query above takes the owner history with the lowest EntityLabel, so repeated
            // calls pick the same record; with none found the store's own owner-history handling
            // is left untouched.
            if (existing == null)
            {
                // No existing owner history, leave uninitialized
                return;
            }

            // Set the store's owner history backing fields via reflection
            // so the existing owner history is reused.

            var type = typeof(Xbim.Ifc.IfcStore);

            // The field names are looked up by string among IfcStore's non-public members; if a
            // name is absent GetField returns null and the ?. calls below skip that assignment
            // silently.
            var fieldAdd = type.GetField("_ownerHistoryAddObject",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var fieldMod = type.GetField("_ownerHistoryModifyObject",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            // Both the add and modify slots get the same record, so the store holds one existing
            // owner history for added and for modified entities alike.
            fieldAdd?.SetValue(model, existing);
            fieldMod?.SetValue(model, existing);
        }

        /// <summary>
        /// Try to reuse an existing IfcOwnerHistory (IFC4 Interfaces type).
        /// </summary>
        public static void ReuseExistingOwnerHistoryStructural(Xbim.Ifc.IfcStore model)
        {
            // Same as ReuseExistingOwnerHistory but matches on the IIfcOwnerHistory interface
            // rather than the IFC4x3 class, so any entity implementing that interface qualifies.
            Xbim.Ifc4.Interfaces.IIfcOwnerHistory existing = model.Instances
                .OfType<Xbim.Ifc4.Interfaces.IIfcOwnerHistory>()
                .OrderBy(oh => oh.EntityLabel)
                .FirstOrDefault();

            if (existing == null)
                return;

            var type = typeof(Xbim.Ifc.IfcStore);
            var fieldAdd = type.GetField("_ownerHistoryAddObject",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var fieldMod = type.GetField("_ownerHistoryModifyObject",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            // The interface-typed record is written into the fields as is; FieldInfo.SetValue
            // throws if a field's declared type can't hold it.
            fieldAdd?.SetValue(model, existing);
            fieldMod?.SetValue(model, existing);
        }

        /// <summary>
        /// Read-back path: stamps the first existing IfcApplication row
        /// with JalreLin / 1.0.3.
        /// </summary>
        public static void ApplyMatchFemApplication(Xbim.Ifc.IfcStore model)
        {
            // Takes the first IfcApplication whatever its identifier; with none in the model app
            // is null and StampAsMatchFem returns without changes.
            var app = model.Instances.FirstOrDefault<Xbim.Ifc4x3.UtilityResource.IfcApplication>();
            StampAsMatchFem(model, app);
        }

        /// <summary>
        /// Find the IfcApplication record identified as MatchFEM or IfcToFEM
        /// and stamp it as JalreLin / 1.0.3.
        /// </summary>
        public static void EnsureMatchFemApplication(Xbim.Ifc.IfcStore model)
        {
            // Only an application whose identifier equals one of the two literal strings is
            // picked, compared through IfcIdentifier equality; no match leaves app null so nothing
            // is stamped.
            var app = model.Instances.OfType<Xbim.Ifc4x3.UtilityResource.IfcApplication>()
                .FirstOrDefault(a => a.ApplicationIdentifier == (Xbim.Ifc4x3.MeasureResource.IfcIdentifier)"MatchFEM"
                                  || a.ApplicationIdentifier == (Xbim.Ifc4x3.MeasureResource.IfcIdentifier)"IfcToFEM");
            StampAsMatchFem(model, app);
        }

        /// <summary>
        /// Overwrites the application's identifier, full name and version, and its developer
        /// organization's name, with fixed strings; creating the organization and setting
        /// properties needs a transaction the caller has opened on the model.
        /// </summary>
        public static void StampAsMatchFem(
            Xbim.Ifc.IfcStore model,
            Xbim.Ifc4x3.UtilityResource.IfcApplication app)
        {
            if (app == null) return;

      
            // Organization of the first IfcPersonAndOrganization, or null if there is none; it
            // serves only for the identity check below.
            var donorOrg = model.Instances.OfType<Xbim.Ifc4x3.ActorResource.IfcPersonAndOrganization>()
                .Select(po => po.TheOrganization).FirstOrDefault();

            var org = app.ApplicationDeveloper;
            // A missing developer, or one that is the same object as that person's organization,
            // is replaced by a new organization, so the renaming below never changes the
            // organization the person record points to.
            if (org == null || org == donorOrg)
            {
                org = model.Instances.New<Xbim.Ifc4x3.ActorResource.IfcOrganization>();
                app.ApplicationDeveloper = org;
            }

            // A developer that is a different existing organization keeps its identity and only
            // gets renamed here.
            org.Name = "JalreLin";
            app.Version = "1.0.3";
            app.ApplicationFullName = "MatchFEM";
            app.ApplicationIdentifier = "MatchFEM";
        }

        /// <summary>
        /// The path ending in ".ifc", added when missing.
        /// </summary>
        public static string WithIfcExtension(string path)
        {
            // Case-insensitive check: "bridge.IFC" is returned unchanged, "bridge" becomes
            // "bridge.ifc", and "bridge.ifc.bak" becomes "bridge.ifc.bak.ifc"; a null path throws.
            return path.EndsWith(".ifc", StringComparison.OrdinalIgnoreCase) ? path : path + ".ifc";
        }

        public static void ApplyHeader(Xbim.Ifc.IfcStore model, string savePath)
        {
            // Header description is set to the BIM view ("ReferenceView")
            model.Header.FileDescription.Description.Clear();
            // Clearing first means repeated calls leave exactly one view-definition entry instead
            // of accumulating them.
            model.Header.FileDescription.Description.Add("ViewDefinition [ReferenceView]");

            // Only the last part of savePath goes into the header; a save path ending in model
            // gives model.ifc and the directory is not recorded.
            string fileName = WithIfcExtension(System.IO.Path.GetFileName(savePath));
            model.Header.FileName.Name = fileName;
        }

        /// <summary>
        /// Same as ApplyHeader but declares the structural analysis view; the two differ only in
        /// the description string.
        /// </summary>
        public static void ApplyHeaderStructural(Xbim.Ifc.IfcStore model, string savePath)
        {
            model.Header.FileDescription.Description.Clear();
            model.Header.FileDescription.Description.Add("ViewDefinition [StructuralAnalysisView]");

            string fileName = WithIfcExtension(System.IO.Path.GetFileName(savePath));
            model.Header.FileName.Name = fileName;
        }
    }

public static class GHInputUtils
{
    // returns false and shows a message if more than one item is provided
    public static bool CheckSingleItemInput(IGH_Component component, int index, string inputName)
    {
        IGH_Param param = component.Params.Input[index];
        // AllData(true) skips null items, so nulls don't count toward the limit; zero items
        // passes, and the count covers every branch of the data tree.
        if (param.VolatileData.AllData(true).Count() > 1)
        {
            // The error is attached to the input parameter rather than the component, and the
            // caller has to act on the false return itself.
            param.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                inputName + " must be a single item, check your inputs.");
            return false;
        }
        return true;
    }
}

    public class CrossSectionLocalCoordinates
    {
        /// <summary>
        /// Returns outer-boundary points, one point list per hole, a status string, and the values
        /// area, outer loop length, centroid Y and centroid Z, in that order.
        /// </summary>
        public static Tuple<List<Point3d>, List<List<Point3d>>, string, List<double>> crossSectionLocalCoordinates(BrepFace crossSection)
        {
            List<Point3d> boundPoints = new List<Point3d>();
            List<List<Point3d>> innerPoints = new List<List<Point3d>>();
            string caseMessage = null;
            List<double> areaLengthCentroidDims = new List<double>();

            //computing section dimensions
            AreaMassProperties crossSectionAreaMassProperties = AreaMassProperties.Compute(crossSection);
            Point3d crossSectionCentroid = crossSectionAreaMassProperties.Centroid;
            double crossSectionArea = crossSectionAreaMassProperties.Area;
            // Length of the outer loop before translation; moving the face doesn't change it.
            double crossSectionLength = crossSection.OuterLoop.To3dCurve().GetLength();
            double crossSectionCentroidCoordY = crossSectionCentroid.Y;
            double crossSectionCentroidCoordZ = crossSectionCentroid.Z;

            // Fixed order: index 0 area, 1 outer perimeter length, 2 centroid Y, 3 centroid Z, all
            // measured on the face before it is moved.
            areaLengthCentroidDims.Add(crossSectionArea);
            areaLengthCentroidDims.Add(crossSectionLength);
            areaLengthCentroidDims.Add(crossSectionCentroidCoordY);
            areaLengthCentroidDims.Add(crossSectionCentroidCoordZ);

            //Moving cross sections around to make centroid (0,0,0)
            Brep translatedBrep = crossSection.DuplicateFace(true);
            // Only Y and Z are shifted, so afterwards the centroid has Y = Z = 0 while its X is
            // unchanged.
            Transform translationTransform = Transform.Translation(new Vector3d(0, -crossSectionCentroid.Y, -crossSectionCentroid.Z));
            translatedBrep.Transform(translationTransform);
            // DuplicateFace returns a one-face Brep, so Faces[0] is the moved copy; the input face
            // itself stays where it was.
            BrepFace translatedBrepFace = translatedBrep.Faces[0];

            //list of all curves of the face(loops)
            List<Curve> loopCurves = new List<Curve>();

            //adding all loops to the list
            foreach (BrepLoop loop in translatedBrepFace.Loops)
            {
                // Loops come from the moved copy, so every returned point is relative to the
                // centroid in Y and Z.
                loopCurves.Add(loop.To3dCurve());
            }

            //removing outerloop
            List<double> lengthOfLoops = new List<double>();
            for (int loopIndex = 0; loopIndex < loopCurves.Count; loopIndex++)
            {
                // Rounding to 3 decimals makes near-equal lengths tie; IndexOf then picks the
                // first loop of a tied maximum.
                lengthOfLoops.Add(Math.Round(loopCurves[loopIndex].GetLength(), 3));
            }
            int indexOfMaxLoop = lengthOfLoops.IndexOf(lengthOfLoops.Max());
            // Whichever loop is longest is dropped as the outer boundary, leaving only holes; with
            // a single loop the list becomes empty and no holes are processed.
            loopCurves.RemoveAt(indexOfMaxLoop);


            //outerloop points discretization
            //adding points at the start of segments
            Curve analysisOuterCurve = translatedBrepFace.OuterLoop.To3dCurve();
            List<Curve> analysisOuterSegments = new List<Curve>();
            Polyline crossSectionOuterCurvePolyline;

            // A polyline outer loop contributes each segment's end point; since the loop is
            // closed, the last end point is the first vertex, so each vertex appears once with the
            // first vertex placed last.
            if (analysisOuterCurve.TryGetPolyline(out crossSectionOuterCurvePolyline))
            {
                foreach (Line segment in crossSectionOuterCurvePolyline.GetSegments())
                {
                    analysisOuterSegments.Add(segment.ToNurbsCurve());
                    boundPoints.Add(segment.ToNurbsCurve().PointAtEnd);
                }
            }
            else
            {
                // Otherwise the curve is approximated by arcs and lines within 0.001 tolerance and
                // 0.001 radian angle tolerance; a null result ends the method with the failure
                // tuple.
                PolyCurve outerPolyCurve = analysisOuterCurve.ToArcsAndLines(0.001, 0.001, 0, 10000000);
                if (outerPolyCurve != null)
                {
                    foreach (Curve segment in outerPolyCurve.DuplicateSegments())
                    {
                        analysisOuterSegments.Add(segment);
                        // Lines add only their end point, as polyline segments do.
                        if (segment.IsLinear())
                        {
                            boundPoints.Add(segment.PointAtEnd);
                        }
                        else
                        {
                            Vector3d tangentAtStart = segment.TangentAtStart;
                            Vector3d tangentAtEnd = segment.TangentAtEnd;
                            // Points per curved segment are its sweep as a fraction of 360 degrees
                            // times 30, rounded up: a 90 degree arc gives 90/360*30 = 7.5, so 8
                            // divisions. Curves that aren't arcs use the angle between start and
                            // end tangents instead.
                            int numberOfPoints = (int)Math.Ceiling(((segment.TryGetArc(out Arc arc) ? arc.Angle : Vector3d.VectorAngle(tangentAtStart, tangentAtEnd)) * 180 / Math.PI) / 360 * 30);
                            // With true, DivideByCount includes both ends, returning
                            // numberOfPoints + 1 parameters, 9 for the 90 degree example.
                            double[] pointsParameters = segment.DivideByCount(numberOfPoints, true);

                            // Starting at 1 skips the start point, which equals the previous
                            // segment's end already in the list; 8 divisions add 8 points.
                            for (int i = 1; i < pointsParameters.Length; i++)
                            {
                                boundPoints.Add(segment.PointAt(pointsParameters[i]));
                            }
                        }
                    }
                }
                else
                {
                    caseMessage = "Outer perimeter is too complex for discretization";
                    // On failure both point lists and the dimensions are null and only the message
                    // is set, so only Item3 is usable.
                    return new Tuple<List<Point3d>, List<List<Point3d>>, string, List<double>>(null, null, caseMessage, null);
                }
            }

            //inner perimeter(holes) points discretization
            //adding points at the start of segments
            List<List<Curve>> innerLoopsSegments = new List<List<Curve>>();

            // Each hole gets its own list at the same index in innerPoints and is reduced the same
            // way as the outer loop; a failing hole returns the failure tuple and discards the
            // holes already done.
            for (int holeIndex = 0; holeIndex < loopCurves.Count; holeIndex++)
            {
                innerLoopsSegments.Add(new List<Curve>());
                innerPoints.Add(new List<Point3d>());
                Polyline analysisInnerCurvePolyline;
                if (loopCurves[holeIndex].TryGetPolyline(out analysisInnerCurvePolyline))
                {
                    foreach (Line segment in analysisInnerCurvePolyline.GetSegments())
                    {
                        innerLoopsSegments[holeIndex].Add(segment.ToNurbsCurve());
                        innerPoints[holeIndex].Add(segment.ToNurbsCurve().PointAtEnd);
                    }
                }
                else
                {
                    PolyCurve innerPolyCurve = loopCurves[holeIndex].ToArcsAndLines(0.001, 0.001, 0, 10000000);
                    if (innerPolyCurve != null)
                    {
                        foreach (Curve segment in innerPolyCurve.DuplicateSegments())
                        {
                            innerLoopsSegments[holeIndex].Add(segment);
                            if (segment.IsLinear())
                            {
                                innerPoints[holeIndex].Add(segment.PointAtEnd);
                            }
                            else
                            {
                                Vector3d tangentAtStart = segment.TangentAtStart;
                                Vector3d tangentAtEnd = segment.TangentAtEnd;
                                int numberOfPoints = (int)Math.Ceiling(((segment.TryGetArc(out Arc arc) ? arc.Angle : Vector3d.VectorAngle(tangentAtStart, tangentAtEnd)) * 180 / Math.PI) / 360 * 30);
                                double[] pointsParameters = segment.DivideByCount(numberOfPoints, true);

                                for (int i = 1; i < pointsParameters.Length; i++)
                                {
                                    innerPoints[holeIndex].Add(segment.PointAt(pointsParameters[i]));
                                }
                            }
                        }
                    }
                    else
                    {
                        caseMessage = "Inner voids perimeters too complex for discretization";
                        return new Tuple<List<Point3d>, List<List<Point3d>>, string, List<double>>(null, null, caseMessage, null);
                    }
                }
            }
            // Only this path sets "success"; each failure path returns its own message.
            caseMessage = "success";
            return new Tuple<List<Point3d>, List<List<Point3d>>, string, List<double>>(boundPoints, innerPoints, caseMessage, areaLengthCentroidDims);
        }
    }







    public class BrepVertices
    {
        /// <summary>
        /// Per-face version of the same reduction for a whole Brep, without translation, so points
        /// stay in model coordinates; a failing face gets null entries and the loop goes on with
        /// the next face instead of stopping.
        /// </summary>
        public static Tuple<List<List<Point3d>>, List<List<List<Point3d>>>, string> brepVertices(Brep brep)
        {
            List<List<Point3d>> allBoundPoints = new List<List<Point3d>>();
            List<List<List<Point3d>>> allInnerPoints = new List<List<List<Point3d>>>();
            // Stays null when every face succeeds; after failures it holds the message of the last
            // failing face.
            string caseMessage = null;

            //iterate through brep faces, farbricate list of all perimeters points
            //For each brepFace create a list with a list with [boundaryPlanePoints] and innerPlanesPoints
            BrepFaceList allFaces = brep.Faces;

            for (int faceNum = 0; faceNum < allFaces.Count; faceNum++)
            {
                List<Point3d> faceBoundPoints = new List<Point3d>();
                List<List<Point3d>> faceInnerPoints = new List<List<Point3d>>();


                // Added before the holes are processed so allInnerPoints stays index-aligned with
                // faces; the slot is overwritten below when faceInnerPoints is replaced by null.
                allInnerPoints.Add(faceInnerPoints);

                //list of all curves of the face(loops)
                List<Curve> loopCurves = new List<Curve>();

                //adding all loops to the list
                foreach (BrepLoop loop in allFaces[faceNum].Loops)
                {
                    loopCurves.Add(loop.To3dCurve());
                }

                //removing outerloop
                List<double> lengthOfLoops = new List<double>();
                for (int loopIndex = 0; loopIndex < loopCurves.Count; loopIndex++)
                {
                    lengthOfLoops.Add(Math.Round(loopCurves[loopIndex].GetLength(), 3));

                }
                // Same longest-loop rule as in crossSectionLocalCoordinates: lengths are rounded
                // and the first of any tie is dropped as the outer boundary.
                int indexOfMaxLoop = lengthOfLoops.IndexOf(lengthOfLoops.Max());
                loopCurves.RemoveAt(indexOfMaxLoop);


                //outerloop points discretization
                //adding points at the start of segments
                Curve analysisOuterCurve = allFaces[faceNum].OuterLoop.To3dCurve();
                List<Curve> analysisOuterSegments = new List<Curve>();
                Polyline analysisOuterCurvePolyline;

                if (analysisOuterCurve.TryGetPolyline(out analysisOuterCurvePolyline))
                {
                    foreach (Line segment in analysisOuterCurvePolyline.GetSegments())
                    {
                        analysisOuterSegments.Add(segment.ToNurbsCurve());
                        faceBoundPoints.Add(segment.ToNurbsCurve().PointAtEnd);
                    }
                }
                else
                {

                    PolyCurve outerPolyCurve = analysisOuterCurve.ToArcsAndLines(0.001, 0.001, 0, 10000000);
                    if (outerPolyCurve != null)
                    {
                        foreach (Curve segment in outerPolyCurve.DuplicateSegments())
                        {
                            analysisOuterSegments.Add(segment);
                            if (segment.IsLinear())
                            {
                                faceBoundPoints.Add(segment.PointAtEnd);
                            }
                            else
                            {
                                Vector3d tangentAtStart = segment.TangentAtStart;
                                Vector3d tangentAtEnd = segment.TangentAtEnd;
                                // Same sampling as the cross-section routine, about 30 points per
                                // full turn: a 180 degree arc gives 15 divisions and adds 15
                                // points after skipping its start.
                                int numberOfPoints = (int)Math.Ceiling(((segment.TryGetArc(out Arc arc) ? arc.Angle : Vector3d.VectorAngle(tangentAtStart, tangentAtEnd)) * 180 / Math.PI) / 360 * 30);
                                double[] pointsParameters = segment.DivideByCount(numberOfPoints, true);

                                for (int i = 1; i < pointsParameters.Length; i++)
                                {
                                    faceBoundPoints.Add(segment.PointAt(pointsParameters[i]));
                                }
                            }
                        }

                    }
                    else
                    {
                        // Only the local variables become null here, so allInnerPoints keeps the
                        // empty list added earlier, and the hole loop below is skipped because
                        // faceInnerPoints is null.
                        caseMessage = "Outter perimeter is too complex for discretization";
                        faceBoundPoints = null;
                        faceInnerPoints = null;
                    }
                }


                //inner perimeter(holes) points discretization
                //adding points at the start of segments
                List<List<Curve>> innerLoopsSegments = new List<List<Curve>>();

                // The null check ends the loop as soon as a hole fails, so later holes of that
                // face are not processed.
                for (int holeIndex = 0; faceInnerPoints != null && holeIndex < loopCurves.Count; holeIndex++)
                {
                    innerLoopsSegments.Add(new List<Curve>());
                    faceInnerPoints.Add(new List<Point3d>());
                    Polyline analysisInnerCurvePolyline;
                    if (loopCurves[holeIndex].TryGetPolyline(out analysisInnerCurvePolyline))
                    {
                        foreach (Line segment in analysisInnerCurvePolyline.GetSegments())
                        {
                            innerLoopsSegments[holeIndex].Add(segment.ToNurbsCurve());
                            faceInnerPoints[holeIndex].Add(segment.ToNurbsCurve().PointAtEnd);

                        }

                    }
                    else
                    {
                        PolyCurve innerPolyCurve = loopCurves[holeIndex].ToArcsAndLines(0.001, 0.001, 0, 10000000);

                        if (innerPolyCurve != null)
                        {
                            foreach (Curve segment in innerPolyCurve.DuplicateSegments())
                            {
                                innerLoopsSegments[holeIndex].Add(segment);
                                if (segment.IsLinear())
                                {
                                    faceInnerPoints[holeIndex].Add(segment.PointAtEnd);
                                }
                                else
                                {
                                    Vector3d tangentAtStart = segment.TangentAtStart;
                                    Vector3d tangentAtEnd = segment.TangentAtEnd;
                                    int numberOfPoints = (int)Math.Ceiling(((segment.TryGetArc(out Arc arc) ? arc.Angle : Vector3d.VectorAngle(tangentAtStart, tangentAtEnd)) * 180 / Math.PI) / 360 * 30);
                                    double[] pointsParameters = segment.DivideByCount(numberOfPoints, true);

                                    for (int i = 1; i < pointsParameters.Length; i++)
                                    {
                                        faceInnerPoints[holeIndex].Add(segment.PointAt(pointsParameters[i]));
                                    }
                                }
                            }
                        }
                        else
                        {
                            caseMessage = "Inner voids perimeters too complex for discretization";
                            faceBoundPoints = null;
                            faceInnerPoints = null;
                        }
                    }
                    // Writing back after each hole puts null into the face's slot when that hole
                    // failed; on success it stores the same list reference again.
                    allInnerPoints[faceNum] = faceInnerPoints;
                }
                // Added once per face, null when the outer or a hole reduction failed, so
                // allBoundPoints also has one entry per face.
                allBoundPoints.Add(faceBoundPoints);
            }
            // Returns per-face bound points, per-face hole point lists, and the last failure
            // message or null.
            return new Tuple<List<List<Point3d>>, List<List<List<Point3d>>>, string>(allBoundPoints, allInnerPoints, caseMessage);
        }
    }



}
