/*
 * Builds an IFC faceted B-rep from polygon point lists, where BPs[i] is the outer boundary of face
 * i and IPs[i] holds its holes. Each face becomes an IfcFace with one outer bound and one bound
 * per hole. All faces go into a single IfcClosedShell, and the resulting IfcFacetedBrep is exposed
 * through body.
 */
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Brep = Rhino.Geometry.Brep;

using Xbim.Ifc;
using Xbim.IO;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.TopologyResource;
using Xbim.Ifc4x3.SharedBldgElements;
using Xbim.Ifc4x3.SharedBldgServiceElements;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.GeometricModelResource;
using Xbim.Common.Step21;
using Xbim.Ifc4x3.ActorResource;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc4x3.PropertyResource;
using Xbim.Common.Geometry;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.QuantityResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4x3.DateTimeResource;
using Xbim.Ifc4x3.ExternalReferenceResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProfileResource;
using Xbim.Ifc4x3.SharedFacilitiesElements;
using Xbim.IO.Xml.BsConf;
using Xbim.Common;




namespace IfcBIMmodel
{
    public class FacetedBrepGeometry
    {
        public IfcRepresentationItem body;
        /// <summary>
        /// Every entity is created with model.Instances.New, which in xBIM needs a transaction open
        /// on model. Points are not shared: each corner becomes a new IfcCartesianPoint per face,
        /// so a vertex used by three faces is written three times.
        /// </summary>
        public FacetedBrepGeometry(
            IfcStore model,
            List<List<Rhino.Geometry.Point3d>> BPs,
            List<List<List<Rhino.Geometry.Point3d>>> IPs
        )
        {
            // Brep → IfcFacetedBrep:
            var ifcFaces = new List<IfcFace>();
            for (int i = 0; i < BPs.Count; i++)
            {
                // An IfcPolyLoop closes implicitly from its last point back to its first, so the
                // points are used as given.
                var polyLoop = model.Instances.New<IfcPolyLoop>();
                foreach (var pt in BPs[i])
                {
                    var p = model.Instances.New<IfcCartesianPoint>();
                    p.SetXYZ(pt.X, pt.Y, pt.Z);
                    polyLoop.Polygon.Add(p);
                }
                var outer = model.Instances.New<IfcFaceOuterBound>();
                outer.Bound = polyLoop;
                outer.Orientation = true;
                var ifcFace = model.Instances.New<IfcFace>();
                ifcFace.Bounds.Add(outer);

                // ——— create the inner loops' IfcPolyLoop list ———
                var innerPolyLoops = new List<IfcPolyLoop>();
                // An empty IPs means no face gets holes. Otherwise IPs is indexed by the same i as
                // BPs, so it needs an entry for every face.
                if (IPs.Count > 0 && IPs[i].Count > 0)
                {
                    // Note that (I, BP, and Pt) refer to Inner loops, Brep, and Point, respectively
                    for (int I = 0; I < IPs[i].Count; I++)
                    {
                        var IpolyLoop = model.Instances.New<IfcPolyLoop>();
                        foreach (var Pt in IPs[i][I])
                        {
                            var p = model.Instances.New<IfcCartesianPoint>();
                            p.SetXYZ(Pt.X, Pt.Y, Pt.Z);
                            IpolyLoop.Polygon.Add(p);
                        }

                        innerPolyLoops.Add(IpolyLoop);
                    }
                }
                // ——— Turn each IfcPolyLoop into an IfcFaceBound & attach ———
                foreach (var pl in innerPolyLoops)
                {
                    var infb = model.Instances.New<IfcFaceBound>();
                    infb.Bound = pl;
                    // Every bound, outer and inner, is marked with Orientation true, so the
                    // supplied point order alone decides each loop's direction.
                    infb.Orientation = true;
                    ifcFace.Bounds.Add(infb);
                }

                    ifcFaces.Add(ifcFace);
            }
            var closedShell = model.Instances.New<IfcClosedShell>();
            closedShell.CfsFaces.AddRange(ifcFaces);
            var brep = model.Instances.New<IfcFacetedBrep>();
            brep.Outer = closedShell;

            this.body = brep;
        }
    }
}
