using Rhino.Geometry;


namespace IfcBIMmodel
{
    //define abstract class Geometries for SweptSolid and FacetedBrep
    public abstract class Geometries
    {
        /// <summary>
        /// Holds no state; subclasses call it only to share this common base type.
        /// </summary>
        protected Geometries()
        {

        }
    }
}
