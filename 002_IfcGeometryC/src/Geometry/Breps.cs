using Grasshopper.Kernel;
using IfcBIMmodel;
using MatchFEM.Licensing;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Geometry
{
    /// <summary>
    /// Grasshopper component that turns closed breps with only planar faces into FacetedBrep
    /// objects.
    /// </summary>
    public class Breps : MatchFEMBaseComponent
    {
        /// <summary>
        /// Initializes a new instance of the Breps class.
        /// </summary>
        public Breps() : base("Breps", "Breps", "Convert Grasshopper Breps into IFC Breps geometrical representation", "MatchFEM", "02 MatchGeometry")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Breps", "B", "Breps to convert into IFC Breps geometrical representation", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcFacetedBrep", "IfcFB", "IFC FacetedBreps geometrical representations for entities", GH_ParamAccess.list);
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
            if (!DA.GetDataList(0, breps)) { return; }

            var tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

            // Every brep is validated before any conversion starts, so a failure never yields
            // partial output. The warning names the first offending brep and face index.
            for (int i = 0; i < breps.Count; i++) 
            {
                var faces = breps[i].Faces;
                for (int j = 0; j < faces.Count; j++) 
                {
                    // Planarity uses the document's absolute tolerance, so the result depends on
                    // the model's unit and tolerance settings.
                    if (!faces[j].IsPlanar(tol))
                    {
                        string Warning = $"Brep at index {i} has a non-planar face at index {j}. FacetedBrep only allows planar faces.";
                        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, Warning);
                        return;
                    }
                }

                if (!breps[i].IsSolid)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Brep at index {i} is not a closed Brep.");
                    return;
                }

            }

            List<FacetedBrep> facetedBreps = new List<FacetedBrep>();

            for (int i = 0; i < breps.Count; i++) 
            {
                // The two vertex values are passed to FacetedBrep by position. Their order must
                // match its constructor.
                var vertices = BrepVertices.brepVertices(breps[i]);

                Point3d Centroid = VolumeMassProperties.Compute(breps[i]).Centroid;
                double Volume = VolumeMassProperties.Compute(breps[i]).Volume;
                
                FacetedBrep tempBrep = new FacetedBrep(
                    Centroid, vertices.Item1, vertices.Item2, Volume
                );

                facetedBreps.Add(tempBrep); 
            }

            DA.SetDataList(0, facetedBreps);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.breps;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("DAF5E10E-BFFA-46C6-A934-E714652A4692"); }
        }
    }
}
