/*
 * Grasshopper component that adds a georeferenced IfcSite to the IFC file held by an incoming
 * IfcBIM. The solve reads seven inputs and parses the latitude and longitude strings into the
 * four-part compound angle lists IFC uses. It range-checks the degrees and the elevation, then
 * opens the file with the stored credentials. Inside one transaction, CreateSite builds the site
 * and its placement, hangs it from the project and moves the first bridge, road or building under
 * it. The file is overwritten in place, and a new IfcBIM for the same path is output along with
 * the site name and location.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Xbim.IO;
using Rhino;
using Rhino.Geometry;
using Xbim.Ifc;
using System.Linq;
using Grasshopper.Kernel;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProductExtension;
using MatchFEM.Licensing;
using IfcBIMmodel;

namespace Models
{

    public class Site : MatchFEM.Licensing.MatchFEMBaseComponent
    {
        public Site()
            : base("Site", "IfcSite", "Create an IfcSite for an IFC model for georeferencing the project", "MatchFEM", "01 MatchModels")
        {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name of the site", GH_ParamAccess.item);
            pManager.AddTextParameter("Description", "D", "Description of the site", GH_ParamAccess.item);
            // The point becomes the site's IfcCartesianPoint, written with its X, Y and Z
            // unchanged.
            pManager.AddPointParameter("LocalCoordinates", "LC", "Geometrical local placement relative to the project coordinates", GH_ParamAccess.item);
            pManager.AddTextParameter("Latitude", "LT", "Latitude in WGS84 format: DD.MM.SS.SS (41.53.30.00)", GH_ParamAccess.item);
            pManager.AddTextParameter("Longitude", "LN", "Longitude in WGS84 format: DD.MM.SS.SS (-87.35.40.00)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Elevation", "E", "Datum elevation relative to sea level", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Site", "S", "IfcSite name", GH_ParamAccess.item);
            pManager.AddPointParameter("Site Location", "SL", "Site local placement", GH_ParamAccess.item);
        }


        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            IfcBIM ifcBIM = null;
            string siteName = "SiteName";
            string description = "SiteDescription";
            Point3d location = new Point3d(0, 0, 0);
            string latitude = null;
            string longitude = null;
            double elevation = 0.0;

            if (!DA.GetData(0, ref ifcBIM)) { return; }
            if (!DA.GetData(1, ref siteName)) { return; }
            if (!DA.GetData(2, ref description)) { return; }
            if (!DA.GetData(3, ref location)) { return; }
            if (!DA.GetData(4, ref latitude)) { return; }
            if (!DA.GetData(5, ref longitude)) { return; }
            if (!DA.GetData(6, ref elevation)) { return; }

            List<long> lat;
            string latError;
            if (!TryParseDms(latitude, out lat, out latError))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Latitude " + latError);
                return;
            }
            List<long> lon;
            string lonError;
            if (!TryParseDms(longitude, out lon, out lonError))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Longitude " + lonError);
                return;
            }

            //check lat and lon are between -90 and 90 and -180 and 180
            if (lat[0] > 90 || lat[0] < -90)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Latitude degrees must be between -90 and 90");
                return;
            }
            if (lon[0] > 180 || lon[0] < -180)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Longitude degrees must be between -180 and 180");
                return;
            }
            // Check if elevation is between 8850 and -11000
            if(elevation > 8850 || elevation < -11000)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Datum elevation must be between -11000 and 8850");
                return;
            }



            // === ABRIR MODELO EXISTENTE ===
            string path = ifcBIM.Path;
            // Reusing the stored credentials records these edits under the same editor that opened
            // or created the file.
            var editor = ifcBIM.credentials;
            using (var model = Xbim.Ifc.IfcStore.Open(path, editor))
            {
                IfcOwnershipUtils.ReuseExistingOwnerHistory(model);
                // === HACER MODIFICACIONES ===
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    CreateSite(model, siteName, description, location, lat, lon, elevation);
                    txn.Commit();
                }

                // Saves over the input file, so the outgoing IfcBIM refers to the same path as the
                // incoming one.
                model.SaveAs(path, Xbim.IO.StorageType.Ifc);
                var ifcB = new IfcBIM(path, editor);
                DA.SetData("IfcBIM", ifcB);
            }

            // These two outputs are set after the store is disposed and echo the inputs rather
            // than reading anything back from the model.
            DA.SetData("Site", siteName);
            DA.SetData("Site Location", location);
        }

        private bool TryParseDms(string input, out List<long> result, out string error)
        {
            result = new List<long>();
            error = null;

            if (string.IsNullOrWhiteSpace(input))
            {
                error = "is empty, please read input description";
                return false;
            }

            input = input.Trim();

            // Capturar signo al inicio
            bool isNegative = input.StartsWith("-");

            // Dividir por punto
            string[] values = input.Split('.');

            if (values.Length != 4)
            {
                error = "is not in the correct format, please read input description";
                return false;
            }

            // result.Count shows which part is being read, so only the fourth part is padded or
            // cut to six digits: "5" becomes 500000, "00" becomes 0 and "1234567" becomes 123456.
            foreach (string v in values)
            {
                // The fourth part is the fraction of a second, kept in millionths
                if (!long.TryParse(result.Count == 3 ? v.Trim().PadRight(6, '0').Substring(0, 6) : v.Trim(), out long number))
                {
                    error = "is not in the correct format, please read input description";
                    return false;
                }

                // Aplicar signo a todos los componentes
                long component = Math.Abs(number);
                // Math.Abs drops the sign parsed from the first part, so the sign taken from the
                // whole string is applied exactly once.
                result.Add(isNegative ? -component : component);
            }

            return true;
        }

        /// <summary>
        /// Builds the site and its placement, then rewires the spatial tree. The site joins the
        /// first IfcRelAggregates whose parent is the project, and a fresh relation makes the site
        /// the parent of one facility.
        /// </summary>
        private static IfcSite CreateSite(IfcStore model, string name, string description, Point3d location, List<long> latitude, List<long> longitude, double elevation)
        {
            var site = model.Instances.New<IfcSite>();
            site.Name = name;
            site.Description = description;
            site.CompositionType = IfcElementCompositionEnum.ELEMENT;
            site.RefLatitude = new IfcCompoundPlaneAngleMeasure(latitude);
            site.RefLongitude = new IfcCompoundPlaneAngleMeasure(longitude);
            site.RefElevation = (IfcLengthMeasure)elevation;

            // The placement is not given a PlacementRelTo here. Its axis puts the origin at the
            // given point, with Z up and X along the global X direction.
            var siteLocalPlacement = model.Instances.New<IfcLocalPlacement>();
            var siteAxis = model.Instances.New<IfcAxis2Placement3D>();
            siteLocalPlacement.RelativePlacement = siteAxis;

            var xAxis = model.Instances.New<IfcDirection>(v => v.SetXYZ(1, 0, 0));
            var zAxis = model.Instances.New<IfcDirection>(v => v.SetXYZ(0, 0, 1));
            var siteLocation = model.Instances.New<IfcCartesianPoint>(v => v.SetXYZ(location.X, location.Y, location.Z));
            siteAxis.Location = siteLocation;
            siteAxis.Axis = zAxis;
            siteAxis.RefDirection = xAxis;

            site.ObjectPlacement = siteLocalPlacement;

            // If no relation has the project as its parent, one is created, so the site still ends
            // up under the project.
            var project = model.Instances.FirstOrDefault<IfcProject>();
            var currentAggregates = model.Instances.FirstOrDefault<IfcRelAggregates>(d => d.RelatingObject == project)
                ?? model.Instances.New<IfcRelAggregates>(d => d.RelatingObject = project);
            currentAggregates.RelatedObjects.Add(site);

            var aggregates = model.Instances.New<IfcRelAggregates>();
            aggregates.RelatingObject = site;

            // Prioridad de búsqueda: Bridge > Road > Building
            var bridge = model.Instances.FirstOrDefault<IfcBridge>();
            var road = model.Instances.FirstOrDefault<Xbim.Ifc4x3.RoadDomain.IfcRoad>();

            // Only one facility is attached, taken in the order bridge, then road, then building.
            // If none of the three exists, the new relation stays empty.
            if (bridge != null)
            {
                aggregates.RelatedObjects.Add(bridge);
            }
            else if (road != null)
            {
                aggregates.RelatedObjects.Add(road);
            }
            else
            {
                var existingBuilding = model.Instances.FirstOrDefault<IfcBuilding>();
                if (existingBuilding != null)
                {
                    aggregates.RelatedObjects.Add(existingBuilding);
                }
            }
            // The facility now hangs from the site only
            foreach (var other in model.Instances.OfType<IfcRelAggregates>().Where(r => r != aggregates).ToList())
            {
                // Every other IfcRelAggregates, including the project's, loses the chosen
                // facility, so it no longer sits directly under any other parent. ToList fixes the
                // set of relations before any of them is changed.
                foreach (var facility in aggregates.RelatedObjects)
                {
                    other.RelatedObjects.Remove(facility);
                }
            }
            return site;
        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.site;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("5CBC41DC-0131-4284-AD19-ECBCB379C925"); }
        }
    }
}
