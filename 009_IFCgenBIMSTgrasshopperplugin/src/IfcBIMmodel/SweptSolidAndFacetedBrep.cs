using System.Collections.Generic;
using Rhino.Geometry;


namespace IfcBIMmodel
{
    //Class related to IfcShapeRepresentation

    //SweptSolid: total length of extrusion, direction of extrusion, local reference x-axis, centroid of swept area as Point3d, each point along boundary of area, boundaries of inner voids,
    // and total volume of solid.
    public class SweptSolid : Geometries
    {
        public double length;
        public Vector3d direction;
        public Vector3d refX;
        public Point3d centroid;
        public List<Point3d> boundPoints;
        /// <summary>
        /// One point list per inner void of the swept area.
        /// </summary>
        public List<List<Point3d>> innerPoints;
        public double volume;

        /// <summary>
        /// The lists are kept by reference, not copied, so later edits by the caller show here.
        /// Nothing is checked: null lists and any length or volume are accepted.
        /// </summary>
        public SweptSolid(double length, Vector3d direction, Vector3d refX, Point3d centroid,
            List<Point3d> boundPoints, List<List<Point3d>> innerPoints, double volume) : base()
        {
            this.length = length;
            this.direction = direction;
            this.refX = refX;
            this.centroid = centroid;
            this.boundPoints = boundPoints;
            this.innerPoints = innerPoints;
            this.volume = volume;
        }

    }

    //FacetedBrep: centroid of polyhedron, boundary of planes(faces) as lists of Point3d, inner voids of planes as lists of lists of Point3d, total volume.
    public class FacetedBrep : Geometries
    {
        public Point3d centroid;
        public List<List<Point3d>> BoundPoints;
        /// <summary>
        /// Indexed by face, then by void within that face, then by point.
        /// </summary>
        public List<List<List<Point3d>>> InnerPoints;
        public double volume;

        public FacetedBrep(Point3d centroid, List<List<Point3d>> BoundPoints, List<List<List<Point3d>>> InnerPoints, double volume) : base()
        {
            this.centroid = centroid;
            this.BoundPoints = BoundPoints;
            this.InnerPoints = InnerPoints;
            this.volume = volume;
        }

    }
}
