/*
 * Converts a list of closed Rhino Breps that contain curved faces into AdvancedBrep objects for an
 * IFC advanced B-rep representation. SolveMatchFEMInstance first validates the whole input,
 * checking each face for planarity against the active document's absolute tolerance and checking
 * each Brep for closure. It then builds one AdvancedBrep per Brep from the edge-curve data of
 * AdvancedBrepEdges.brepEdges, the surface data of AdvancedBrepFaces.brepFaces, and the Brep's
 * centroid and volume. Any failed check adds a warning and returns before the output is set, so
 * the component outputs either the full list or nothing.
 */
using Grasshopper.Kernel;
using IfcBIMmodel;
using MatchFEM.Licensing;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Geometry
{
    public class AdvancedBreps : MatchFEMBaseComponent
    {
        /// <summary>
        /// Initializes a new instance of the AdvancedBreps class.
        /// </summary>
        public AdvancedBreps() : base("AdvancedBreps", "AdvancedBreps", "Convert Grasshopper Non-planar Breps into IfcAdvancedBreps geometrical representation", "MatchFEM", "02 MatchGeometry")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // List access means the whole set of Breps arrives in one call, so the validation
            // below sees every Brep before any is converted.
            pManager.AddBrepParameter("NonPlanarBreps", "NPB", "NonPlanarBreps to convert into IFC Breps geometrical representation", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcAdvancedBrep", "IfcFB", "IFC FacetedBreps geometrical representations for entities", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // Start inputs
            List<Brep> breps = new List<Brep>();
            // If no data can be collected, the solve stops here and the output stays empty without
            // a message.
            if (!DA.GetDataList(0, breps)) { return; }

            // Holds one flag per face across all Breps, true for a non-planar face; it only feeds
            // the all-planar check below, so which Brep a face came from is not kept.
            List<bool> nonPlanarFaces = new List<bool>();
            // Planarity is judged against the active Rhino document's absolute tolerance, so the
            // same Brep can pass or fail depending on that document's settings.
            var tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

            for (int i = 0; i < breps.Count; i++)
            {
                foreach (var face in breps[i].Faces)
                {
                    if (!face.IsPlanar(tol))
                    {
                        nonPlanarFaces.Add(true);
                    }
                    else
                    {
                        nonPlanarFaces.Add(false);
                    }
                }
                
                // The closure check runs after a Brep's faces are flagged, and the first open Brep
                // stops the whole solve, so one bad item blocks output for all of them.
                if (!breps[i].IsSolid)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "One or several Breps are not Closed Breps");
                    return;
                }
            }

            // Requires at least one non-planar face in the entire input, not per Brep, so a box
            // passed together with a cylinder is accepted. All returns true on an empty sequence,
            // so input with no faces also hits this warning.
            if (nonPlanarFaces.All(f => !f)) 
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "All the faces of your brep are planar, please use Faceted Brep instead to simplify your model");
                return;
            }

            List<AdvancedBrep> advancedBreps = new List<AdvancedBrep>();

            List<List<List<int>>> Degrees = new List<List<List<int>>>();
            List<List<List<Point3d>>> BoundPoints = new List<List<List<Point3d>>>();
            List<List<List<List<Point3d>>>> ControlPoints = new List<List<List<List<Point3d>>>>();
            List<List<List<List<int>>>> Kmultis = new List<List<List<List<int>>>>();
            List<List<List<List<double>>>> Weights = new List<List<List<List<double>>>>();

            List<List<List<List<double>>>> Knots = new List<List<List<List<double>>>>();

            List<List<List<List<int>>>> InnerDegrees = new List<List<List<List<int>>>>();
            List<List<List<List<Point3d>>>> InnerBoundPoints = new List<List<List<List<Point3d>>>>();
            List<List<List<List<List<Point3d>>>>> InnerControlPoints = new List<List<List<List<List<Point3d>>>>>();
            List<List<List<List<List<int>>>>> InnerKmultis = new List<List<List<List<List<int>>>>>();
            List<List<List<List<List<double>>>>> InnerKnots = new List<List<List<List<List<double>>>>>();
            List<List<List<List<List<double>>>>> InnerWeights = new List<List<List<List<List<double>>>>>();

            List<List<int>> Udegrees = new List<List<int>>();
            List<List<int>> Vdegrees = new List<List<int>>();
            List<List<int>> Ucount = new List<List<int>>();
            List<List<int>> Vcount = new List<List<int>>();

            List<List<List<List<Point3d>>>> ControlPointsSurf = new List<List<List<List<Point3d>>>>();
            List<List<List<List<double>>>> WeightsSurf = new List<List<List<List<double>>>>();
            List<List<List<int>>> Umultis = new List<List<List<int>>>();

            List<List<List<int>>> Vmultis = new List<List<List<int>>>();
            List<List<List<double>>> Uknots = new List<List<List<double>>>();
            List<List<List<double>>> Vknots = new List<List<List<double>>>();


            // This second pass is reached only after every Brep is closed and at least one face
            // somewhere is curved.
            for (int i = 0; i < breps.Count; i++) 
            {
                // Both helpers return large tuples, and values after the seventh sit in Rest, so
                // Rest.Item1 is the eighth value.
                var brepEdges = AdvancedBrepEdges.brepEdges(breps[i]);
                var brepFaces = AdvancedBrepFaces.brepFaces(breps[i]);

                // Volume properties are computed twice, once for the centroid and once for the
                // volume; both depend on the Brep being closed, which the first pass ensured.
                Point3d Centroid = VolumeMassProperties.Compute(breps[i]).Centroid;
                double Volume = VolumeMassProperties.Compute(breps[i]).Volume;
                Degrees.Add(brepEdges.Item1);
                BoundPoints.Add(brepEdges.Item2);
                ControlPoints.Add(brepEdges.Item3);
                Kmultis.Add(brepEdges.Item4);
                Knots.Add(brepEdges.Item5);
                Weights.Add(brepEdges.Item6);
                InnerDegrees.Add(brepEdges.Item7);
                InnerBoundPoints.Add(brepEdges.Rest.Item1);
                InnerControlPoints.Add(brepEdges.Rest.Item2);
                InnerKmultis.Add(brepEdges.Rest.Item3);
                InnerKnots.Add(brepEdges.Rest.Item4);
                InnerWeights.Add(brepEdges.Rest.Item5);

                Udegrees.Add(brepFaces.Item1);
                Vdegrees.Add(brepFaces.Item2);
                Ucount.Add(brepFaces.Item3);
                Vcount.Add(brepFaces.Item4);
                ControlPointsSurf.Add(brepFaces.Item5);
                WeightsSurf.Add(brepFaces.Item6);
                Umultis.Add(brepFaces.Item7);
                Vmultis.Add(brepFaces.Rest.Item1);
                Uknots.Add(brepFaces.Rest.Item2);
                Vknots.Add(brepFaces.Rest.Item3);
                

                // Rejects rational edge curves: every outer-edge weight (three nesting levels) and
                // inner-loop weight (four levels) is rounded to two decimals and must equal 1. For
                // example, 0.996 rounds to 1.00 and passes, while 0.7 stays 0.7 and fails.
                if (brepEdges.Item6.Any(f1 => f1.Any(f2 => f2.Any(f3 => Math.Round(f3, 2) != 1)))
                    || (brepEdges.Rest.Item5.Any(f1 => f1.Any(f2 => f2.Any(f3 => f3.Any(f4 => Math.Round(f4, 2) != 1))))))
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "One or more Breps use BSpline curves (Inner or Outer) with weights other than 1. Please avoid using circular shapes.");
                    // Returning here discards the AdvancedBreps already built for earlier Breps,
                    // because SetDataList is never reached.
                    return;
                }

                // Applies the same two-decimal rounding rule to the surface control-point weights.
                if (brepFaces.Item6.Any(f1 => f1.Any(f2 => f2.Any(f3 => Math.Round(f3, 2) != 1))))
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "One or more Breps use BSpline surfaces with weights other than 1. Please avoid using circular shapes.");
                    return;
                }

                // The arguments are positional: the edge tuple values in order, then the face
                // tuple values, then centroid and volume. A change to either helper's tuple layout
                // must be mirrored here and in the AdvancedBrep constructor.
                AdvancedBrep tempBrep = new AdvancedBrep(
                    brepEdges.Item1,
                    brepEdges.Item2,
                    brepEdges.Item3,
                    brepEdges.Item4,
                    brepEdges.Item5,
                    brepEdges.Item6,
                    brepEdges.Item7,
                    brepEdges.Rest.Item1,
                    brepEdges.Rest.Item2,
                    brepEdges.Rest.Item3,
                    brepEdges.Rest.Item4,
                    brepEdges.Rest.Item5,
                    brepFaces.Item1,
                    brepFaces.Item2,
                    brepFaces.Item3,
                    brepFaces.Item4,
                    brepFaces.Item5,
                    brepFaces.Item6,
                    brepFaces.Item7,
                    brepFaces.Rest.Item1,
                    brepFaces.Rest.Item2,
                    brepFaces.Rest.Item3,
                    Centroid,
                    Volume
                );

                advancedBreps.Add(tempBrep);
            }

            // Only reached when every Brep passes, giving one AdvancedBrep per input Brep in input
            // order.
            DA.SetDataList(0, advancedBreps);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.advBreps;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // A fixed GUID lets saved Grasshopper definitions find this component again, and
            // changing it breaks those links.
            get { return new Guid("57B63EB0-C4BE-429F-BAE2-191C6ECED7A3"); }
        }
    }
}
