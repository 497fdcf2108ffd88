/*
 * Grasshopper component that turns single-face planar Breps into IfcStructuralSurfaceMember shells
 * in an IFC structural analysis file on disk, with point connections at their boundary vertices.
 * SolveTaldeLorInstance validates inputs, opens the file with IfcStore, extracts each boundary's
 * vertices and local axes, reuses existing connections at matching rounded coordinates, and calls
 * CreateNode and CreateShell inside one transaction. The file is saved back to the same path and
 * passed on as a new IfcSA. Node and shell names act as integer IDs that continue from the largest
 * existing one.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.StructuralAnalysisDomain;
using System.Runtime.InteropServices;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Rhino.DocObjects;
using IfcBIMmodel;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.MeasureResource;
using Rhino.Geometry;
using Rhino;
using Xbim.Ifc4.TopologyResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.RepresentationResource;
using TaldeLor.Licensing;
using Xbim.IO;

namespace Structure
{
    /// <summary>
    /// Grasshopper component whose work happens in SolveTaldeLorInstance, the entry point the base
    /// component calls.
    /// </summary>
    public class Shells : TaldeLorBaseComponent
    {
        /// <summary>
        /// Registers the component under the "TaldeLor" tab and the "07 MatchStructure" panel,
        /// using these display name, nickname and description strings.
        /// </summary>
        public Shells() : base("Shells", "IfcStructuralSurfaceMember", "Create shells as IfcStructuralCurveMemebers for an IFC structural model", "TaldeLor", "07 MatchStructure") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Item 0 carries the model path and editor credentials as an IfcSA object. It is read
            // here and emitted again as output 0 after the file is saved.
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            // Each Brep must have exactly one planar face. Each accepted Brep becomes one shell in
            // list order.
            pManager.AddBrepParameter("Surfaces", "S", "Surfaces to create IfcStructuralSurfaceMemebers (shells)", GH_ParamAccess.list);
            // One thickness applies to every shell created in a single solve, and it must be
            // strictly positive.
            pManager.AddNumberParameter("Thickness", "T", "Thickness of the IfcStructuralSurfaceMemebers (shells)", GH_ParamAccess.item);
            // Matched by exact name against IfcMaterial instances already in the file. No material
            // is created here.
            pManager.AddTextParameter("Material", "M", "Material of the IfcStructuralSurfaceMemebers (shells)", GH_ParamAccess.item);
            // Only the three exact, case-sensitive strings listed in the description pass
            // validation.
            pManager.AddTextParameter("Type", "Ty", "Type of the structural surface members (BENDING_ELEMENT, MEMBRANE_ELEMENT, SHELL)", GH_ParamAccess.item);
        }

        /// <summary>
        /// Outputs 1 and 2 run in parallel, and so do outputs 3 and 4. Output 5 is a tree with one
        /// branch per shell.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddTextParameter("Nodes IDs", "NGIDs", "IDs of the created nodes", GH_ParamAccess.list);
            pManager.AddPointParameter("Nodes", "N", "Created IfcStructuralConnectionPoint (nodes)", GH_ParamAccess.list);
            pManager.AddTextParameter("Shells IDs", "SGIDs", "IDs of the created shells", GH_ParamAccess.list);
            pManager.AddBrepParameter("Shells", "S", "Created IfcStructuralSurfaceMembers (shells)", GH_ParamAccess.list);
            // Branch {i} holds the integer node names of shell i, in boundary order.
            pManager.AddIntegerParameter("Shells Nodes", "SN", "Nodes IDs for each shell", GH_ParamAccess.tree);
            pManager.AddBrepParameter("Nodes Labels", "NL", "Labels of the created nodes", GH_ParamAccess.list);
            pManager.AddBrepParameter("Shells Labels", "SL", "Labels of the created shells", GH_ParamAccess.list);
        }

        /// <summary>
        /// Validates all inputs before the file is opened. Any validation error returns early,
        /// leaving the file and every output untouched.
        /// </summary>
        protected override void SolveTaldeLorInstance(IGH_DataAccess DA)
        {
            //Get input if not, show message
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcSA")) return;
            // The Surfaces list at index 1 is not checked here. An empty list makes GetDataList
            // fail, and the method then returns early.
            if (!GHInputUtils.CheckSingleItemInput(this, 2, "Thickness")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 3, "Material")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 4, "Type")) return;
            // Initial values are only placeholders. Each one is overwritten by a successful
            // GetData call, or the method returns.
            IfcSA ifcsa = null;
            List<Brep> shells = new List<Brep>();
            double Thickness = 0;
            String Material = null;
            String shellType = null;
            if (!DA.GetData(0, ref ifcsa)) return;
            if (!DA.GetDataList(1, shells)) return;
            if (!DA.GetData(2, ref Thickness)) return;
            if (!DA.GetData(3, ref Material)) return;
            if (!DA.GetData(4, ref shellType)) return;

            // validate the types
            List<string> validTypes = new List<string>
            {
                "BENDING_ELEMENT",
                "MEMBRANE_ELEMENT",
                "SHELL"
            };
            // List.Contains uses ordinal string equality, so "shell" or "Shell " is rejected.
            if (!validTypes.Contains(shellType))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"One or more types of the elements are not a standard type, please read input description");
                return;
            }

            // Planarity is judged against the active Rhino document's absolute tolerance, so the
            // same Brep can pass in one document and fail in another.
            double tol = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            //check multiple faces and planarity
            foreach (var shell in shells)
            {
                // Multi-face Breps are rejected because only Faces[0] is converted later.
                if (shell.Faces.Count > 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"One or more breps has more than 1 face, breps must have only one face to convert them to shells");
                    return;
                }
                // A non-planar face could not be described by the single IfcPlane that CreateShell
                // writes.
                if (!shell.Faces[0].IsPlanar(tol))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"One or more surfaces are not planar");
                    return;
                }
            }
            //check thickness
            if (Thickness <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Thickness must be greater than 0");
                return;
            }
            // Preparation of variables
            string modelPath = ifcsa.Path;
            // The same path and credentials are reused for IfcStore.Open, SaveAs and the output
            // IfcSA.
            XbimEditorCredentials credentials = ifcsa.Credentials;
            // nodesNames and NodesGeometryCullDuplicates are filled index by index, so entry i of
            // each describes the same node.
            List<string> nodesNames = new List<string>();
            List<Point3d> NodesGeometry = new List<Point3d>();
            List<Point3d> NodesGeometryCullDuplicates = new List<Point3d>();
            List<string> shellsNames = new List<string>();
            // One inner list per shell, holding node IDs in boundary vertex order. It is later
            // copied into output tree 5.
            List<List<int>> GHShellsNodes = new List<List<int>>();

            // Open model to start editing with XbimStore
            using (var model = IfcStore.Open(modelPath, credentials))
            {
                // Detect material
                var material = model.Instances.FirstOrDefault<IfcMaterial>(d => d.Name == Material);
                // Returning here leaves the using block before any transaction or save, so the
                // file stays unchanged and no outputs are set.
                if (material == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The material do not exist in the IFC file, please check your inputs");
                    return;
                }
                else
                {
                    // Runs before the transaction opens, so every entity created below is made
                    // after it.
                    IfcOwnershipUtils.ReuseExistingOwnerHistoryStructural(model);
                    // We need a transaction to perform any model modifications

                    using (var txn = model.BeginTransaction("Creating content"))
                    {
                        // Get Analysis Model
                        IfcStructuralAnalysisModel AnalysisModel = model.Instances.FirstOrDefault<IfcStructuralAnalysisModel>();
                        // New nodes and shells are appended to this relationship's RelatedObjects,
                        // which groups them under the analysis model.
                        IfcRelAssignsToGroup RelAssign = model.Instances.FirstOrDefault<IfcRelAssignsToGroup>(d => d.RelatingGroup == AnalysisModel);

                        // Get connection locations
                        List<List<Point3d>> pointsLocation = new List<List<Point3d>>();
                        // Holds the first boundary vertex of each shell, which CreateShell uses as
                        // the plane origin.
                        List<Point3d> AverPointLocation = new List<Point3d>();
                        // Zdir, Xdir, AverPointLocation and pointsLocation get exactly one entry
                        // per Brep, in input order, so index i lines up with shells[i].
                        List<Vector3d> Zdir = new List<Vector3d>();
                        List<Vector3d> Xdir = new List<Vector3d>();

                        foreach (var shell in shells)
                        {
                            // Only the single face allowed by the earlier check is used.
                            var face = shell.Faces[0];
                            if (!face.IsPlanar(tol))
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"One or more surfaces are not planar");
                                return;
                            }

                            // Resolve boundary vertices: try polyline first, then fallback to arcs and lines
                            var points = new List<Point3d>();
                            // The outer loop becomes one 3D curve. Inner loops (holes) are not
                            // read.
                            var boundary = face.OuterLoop.To3dCurve();

                            // For a closed rectangle polyline A,B,C,D,A, the segments AB, BC, CD
                            // and DA give end points B,C,D,A. Each corner appears once, starting
                            // from the second vertex.
                            if (boundary.TryGetPolyline(out Polyline boundaryPolyline))
                            {
                                foreach (var seg in boundaryPolyline.GetSegments())
                                {
                                    points.Add(seg.ToNurbsCurve().PointAtEnd);
                                }
                            }
                            else
                            {
                                // Curved boundaries are approximated by arcs and lines with 0.001
                                // tolerance and angle tolerance, and segment end points become the
                                // vertices. An arc therefore contributes only its end point.
                                var lineArcBoundary = boundary.ToArcsAndLines(0.001, 0.001, 0.0, 10000000);
                                if (lineArcBoundary != null)
                                {
                                    foreach (var curve in lineArcBoundary.DuplicateSegments())
                                    {
                                        points.Add(curve.PointAtEnd);
                                    }
                                }
                            }

                            // Fewer than three vertices cannot form a face. The return happens
                            // inside the transaction before Commit, so nothing is saved.
                            if (points.Count < 3)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"One or more surfaces have a boundary that could not be resolved into vertices");
                                return;
                            }

                            // NodesGeometry collects every vertex of every shell, including
                            // corners shared by neighbouring shells. They are culled next.
                            NodesGeometry.AddRange(points);
                            pointsLocation.Add(points);

                            // Compute face normal using stable boundary points mixed formula
                            var normal = ComputeBoundaryNormal(points);

                            // Compute reference direction: project edge(0→1) onto face plane
                            var refDirection = ComputeBoundaryRefDirection(points, normal);

                            // points[0] serves as the plane location, and it lies on the face. For
                            // the rectangle above that is B.
                            AverPointLocation.Add(points[0]);
                            Zdir.Add(normal);
                            Xdir.Add(refDirection);
                        }

                        // Get points and cull duplicates
                        var cullPoints = NodesGeometry.AsEnumerable();
                        // Shared corners within 0.001 of each other collapse to one point. This
                        // list defines the order of nodes and of outputs 1 and 2.
                        cullPoints = Point3d.CullDuplicates(cullPoints, 0.001);
                        NodesGeometryCullDuplicates = cullPoints.ToList();

                        // Duplicate check
                        var existingNodes = model.Instances.OfType<IfcStructuralPointConnection>().ToList();
                        var existingLookup = new Dictionary<string, IfcStructuralPointConnection>();
                        int numId;
                        // Node IDs continue from the largest existing name. Names 1 to 5 in the
                        // file mean new nodes start at 6.
                        if (existingNodes.Count == 0)
                        {
                            numId = 0;
                        }
                        else
                        {
                            // Every existing IfcStructuralPointConnection name must be an integer
                            // string, because int.Parse throws on anything else.
                            numId = existingNodes.Select(p => int.Parse(p.Name)).ToList().Max();
                        }

                        foreach (var existingNode in existingNodes)
                        {
                            // The node position is read from the first item of the first
                            // representation, which is the layout CreateNode writes.
                            var repr = (existingNode.Representation.Representations[0].Items[0] as IfcVertexPoint)?.VertexGeometry as IfcCartesianPoint;
                            double X = Math.Round(repr.X, 3);
                            double Y = Math.Round(repr.Y, 3);
                            double Z = Math.Round(repr.Z, 3);
                            // Coordinates rounded to three decimals form the key. For example,
                            // (1.0004, 2, 0) and (0.9996, 2, 0) both give "1_2_0".
                            string key = $"{X}_{Y}_{Z}";
                            // When several existing nodes share a key, the first one found is
                            // kept.
                            if (!existingLookup.ContainsKey(key))
                            {
                                existingLookup[key] = existingNode;
                            }
                        }

                        List<IfcStructuralPointConnection> pointsConnectIfc = new List<IfcStructuralPointConnection>();
                        foreach (var pt in NodesGeometryCullDuplicates)
                        {
                            double X = Math.Round(pt.X, 3);
                            double Y = Math.Round(pt.Y, 3);
                            double Z = Math.Round(pt.Z, 3);
                            string key = $"{X}_{Y}_{Z}";
                            // An existing node at the same rounded position is reused instead of
                            // duplicated, so shells added in separate runs share nodes.
                            if (existingLookup.ContainsKey(key))
                            {
                                var existingNode = existingLookup[key];
                                pointsConnectIfc.Add(existingNode);
                                nodesNames.Add(existingNode.Name);
                            }
                            else
                            {
                                numId = numId + 1;
                                var pointIfc = CreateNode(model, RelAssign, numId.ToString(), pt.X, pt.Y, pt.Z);
                                pointsConnectIfc.Add(pointIfc);
                                nodesNames.Add(pointIfc.Name);
                                // Registering the new node lets a later culled point with the same
                                // rounded key reuse it instead of creating another node.
                                existingLookup[key] = pointIfc;
                            }
                        }

                        // pointsIds, shellsPoints and pointsConnectIfc are parallel, so index k
                        // refers to the same node in each.
                        List<string> pointsIds = new List<string>();
                        foreach (var point in pointsConnectIfc) { pointsIds.Add(point.Name); };

                        // Coordinates are read back from each node's IfcCartesianPoint, so reused
                        // nodes contribute their stored position rather than the Brep vertex.
                        var shellsPoints = new List<List<double>>();
                        foreach (var node in pointsConnectIfc)
                        {
                            var repr = (node.Representation.Representations[0].Items[0] as IfcVertexPoint)?.VertexGeometry as IfcCartesianPoint;
                            shellsPoints.Add(new List<double> { repr.X, repr.Y, repr.Z });
                        }

                        // Assigns nodes to shells by comparing each shell vertex with every node's
                        // X, Y and Z in turn. The node list of shell i follows its boundary vertex
                        // order.
                        var GHShellsNodesPoints = new List<List<IfcStructuralPointConnection>>();
                        // Slightly wider than the 0.001 culling tolerance, so a vertex merged into
                        // a neighbouring point still finds that point's node.
                        var tolerance = 0.002;
                        for (int i = 0; i < pointsLocation.Count; i++)
                        {
                            GHShellsNodesPoints.Add(new List<IfcStructuralPointConnection>());
                            GHShellsNodes.Add(new List<int>());
                            for (int j = 0; j < pointsLocation[i].Count; j++)
                            {
                                // Every node within 0.002 on all three axes is appended, not just
                                // the first one found.
                                for (int k = 0; k < shellsPoints.Count; k++)
                                {
                                    if (Math.Abs(pointsLocation[i][j].X - shellsPoints[k][0]) <= tolerance)
                                    {
                                        if (Math.Abs(pointsLocation[i][j].Y - shellsPoints[k][1]) <= tolerance)
                                        {
                                            if (Math.Abs(pointsLocation[i][j].Z - shellsPoints[k][2]) <= tolerance)
                                            {
                                                // Looks the node up again in the model by its name,
                                                // taking the first connection with that name.
                                                var pointIfc = model.Instances.FirstOrDefault<IfcStructuralPointConnection>(d => d.Name == pointsIds[k]);
                                                GHShellsNodesPoints[i].Add(pointIfc);
                                                GHShellsNodes[i].Add(int.Parse(pointIfc.Name));
                                            }
                                        }
                                    }
                                }
                            }

                        }

                        // Compute the last ID
                        var shellsExisting = model.Instances.OfType<IfcStructuralSurfaceMember>();
                        int maxShellID;
                        // Shell IDs follow the same scheme as node IDs. Existing shells named 3
                        // and 7 give a maximum of 7, so two new shells become 8 and 9.
                        if (shellsExisting.Count() == 0)
                        {
                            maxShellID = 0;
                        }
                        else
                        {
                            List<int> existingId = new List<int>();
                            foreach (var shellExisting in shellsExisting)
                            {
                                // Every existing IfcStructuralSurfaceMember name must parse as an
                                // integer.
                                existingId.Add(int.Parse(shellExisting.Name));
                            }
                            maxShellID = existingId.Max();
                        }

                        // Create members
                        for (int i = 0; i < shells.Count; i++)
                        {
                            string nameNum = (i + 1 + maxShellID).ToString();

                            // Inputs are taken by index i, which relies on the one-entry-per-Brep
                            // order built in the vertex loop.
                            var shell = CreateShell(model, RelAssign, nameNum, Zdir[i], Xdir[i], AverPointLocation[i], GHShellsNodesPoints[i], material, Thickness, shellType);
                            shellsNames.Add(shell.Name);
                        }
                        NodesGeometryCullDuplicates = Enumerable.ToList(cullPoints);

                        // Commit makes the new entities part of the model. SaveAs below then
                        // writes them to disk.
                        txn.Commit();
                    }
                }
                // Overwrites the input file in IFC format. Downstream components receive a new
                // IfcSA that points at the same path.
                model.SaveAs(modelPath, StorageType.Ifc);
                IfcSA outputIfcSA = new IfcSA(modelPath, credentials);
                DA.SetData(0, outputIfcSA);
            }

            // Preparate nodes nodes output
            var GHShellsNodesIDs = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_Integer>();
            // Shells whose node lists are empty add no branch, so the tree can have gaps in its
            // paths.
            for (int i = 0; i < GHShellsNodes.Count; i++)
            {
                for (int j = 0; j < GHShellsNodes[i].Count; j++)
                {
                    var integer = new Grasshopper.Kernel.Types.GH_Integer(GHShellsNodes[i][j]);
                    var integerPath = new Grasshopper.Kernel.Data.GH_Path(i);
                    GHShellsNodesIDs.Append(integer, integerPath);
                }
            }

            // Show the nodes and members numbers
            var dimStyle = new DimensionStyle();
            // Labels are turned into surface Breps below, so their size comes from this style: 0.1
            // text height, centred horizontally.
            dimStyle.Font = new Rhino.DocObjects.Font("NodeLabels", Rhino.DocObjects.Font.FontWeight.Normal, Rhino.DocObjects.Font.FontStyle.Upright, false, false);
            dimStyle.TextHeight = 0.1;
            dimStyle.TextHorizontalAlignment = TextHorizontalAlignment.Center;
            // Shifts labels off the geometry so they do not sit exactly on nodes or faces.
            var offset = 0.05;

            var nodeLabels = new List<Brep>();
            // Loops over nodesNames and indexes the culled points with the same i, which relies on
            // their one-to-one order.
            for (int i = 0; i < nodesNames.Count; i++)
            {
                var label = nodesNames[i];
                // Node labels are moved by 0.05 in +X and +Z from the node.
                var location = new Point3d(NodesGeometryCullDuplicates[i].X + offset, NodesGeometryCullDuplicates[i].Y, NodesGeometryCullDuplicates[i].Z + offset);
                // The label plane uses -X as its x axis and -Z as its y axis, so the text stands
                // in a vertical plane parallel to world XZ.
                var planeText = new Plane(location, -Vector3d.XAxis, -Vector3d.ZAxis);
                // TextEntity.Create builds the annotation, and CreateSurfaces turns it into Breps
                // so labels can be output as geometry.
                var labelBreps = TextEntity.Create(label, planeText, dimStyle, false, 2.0, 0.0).CreateSurfaces(dimStyle, 1.0, 0.0);
                nodeLabels.AddRange(labelBreps);
            }
            var shellLabels = new List<Brep>();
            for (int i = 0; i < shellsNames.Count; i++)
            {
                var label = shellsNames[i];
                // Shell labels sit at the face's area centroid, raised by the same offset, rather
                // than at the plane origin stored in the IFC.
                var location = AreaMassProperties.Compute(shells[i]).Centroid;
                var labelPoint = new Point3d(location.X, location.Y, location.Z + offset);
                var planeText = new Plane(labelPoint, -Vector3d.XAxis, -Vector3d.ZAxis);
                var labelBreps = TextEntity.Create(label, planeText, dimStyle, false, 2.0, 0.0).CreateSurfaces(dimStyle, 1.0, 0.0);
                shellLabels.AddRange(labelBreps);
            }

            // Outputs shells
            DA.SetDataList(1, nodesNames);
            // Contains the culled points, which line up with the node names in output 1.
            DA.SetDataList(2, NodesGeometryCullDuplicates);
            DA.SetDataList(3, shellsNames);
            // Passes on the input Breps unchanged. Index i lines up with the shell name at index i
            // in output 3.
            DA.SetDataList(4, shells);
            DA.SetDataTree(5, GHShellsNodesIDs);
            DA.SetDataList(6, nodeLabels);
            DA.SetDataList(7, shellLabels);
        }

        /// <summary>
        /// Computes a stable face normal using a mixed cross-product formula directly from boundary vertices.
        /// </summary>
        private static Vector3d ComputeBoundaryNormal(List<Point3d> points)
        {
            // Newell's method sums edge terms over the closed loop, with the last vertex wrapping
            // back to the first. For the square (0,0,0),(1,0,0),(1,1,0),(0,1,0), only the edge
            // (1,1,0) to (0,1,0) adds to nz: (1-0)*(1+1)=2, which gives +Z.
            double nx = 0, ny = 0, nz = 0;
            int n = points.Count;
            for (int i = 0; i < n; i++)
            {
                var p1 = points[i];
                var p2 = points[(i + 1) % n];
                nx += (p1.Y - p2.Y) * (p1.Z + p2.Z);
                ny += (p1.Z - p2.Z) * (p1.X + p2.X);
                nz += (p1.X - p2.X) * (p1.Y + p2.Y);
            }
            var result = new Vector3d(nx, ny, nz);
            // The normal follows the loop's winding: counter-clockwise seen from above gives +Z.
            // Collinear or coincident vertices sum to a zero vector, which Unitize cannot scale,
            // so world Z is returned instead.
            return result.Unitize() ? result : Vector3d.ZAxis;
        }

        /// <summary>
        /// Computes a stable local x-axis reference direction by projecting the first boundary edge
        /// onto the already-computed face normal, guaranteeing it lies in the face plane.
        /// </summary>
        private static Vector3d ComputeBoundaryRefDirection(List<Point3d> points, Vector3d normal)
        {
            // Uses the first boundary edge, points[0] to points[1]. Callers guarantee at least
            // three points, so index 1 exists.
            var edge = points[1] - points[0];
            double dot = edge * normal;
            // Removes the edge's component along the normal, so the result is perpendicular to Z
            // as IfcAxis2Placement3D needs. A zero-length first edge falls back to world X.
            var projected = edge - dot * normal;
            return projected.Unitize() ? projected : Vector3d.XAxis;
        }

        /// <summary>
        /// Builds a point connection whose geometry is a single IfcVertexPoint in a "Vertex"
        /// topology representation, and groups it with the analysis model. Callers must run it
        /// inside an open transaction.
        /// </summary>
        private static IfcStructuralPointConnection CreateNode(IfcStore model, IfcRelAssignsToGroup relAssigns, string name, double Xd, double Yd, double Zd)
        {
            // Create node
            var nodeIfc = model.Instances.New<IfcStructuralPointConnection>();
            nodeIfc.Name = name;

            // Representation, representation item and point are new instances for each node. Only
            // the geometric context is shared: it is the first one found in the model.
            var reprDef = model.Instances.New<IfcProductDefinitionShape>();
            var topoRepr = model.Instances.New<IfcTopologyRepresentation>();
            var repContext = model.Instances.FirstOrDefault<IfcGeometricRepresentationContext>();
            var vertexIfc = model.Instances.New<IfcVertexPoint>();
            var cartesianIfc = model.Instances.New<IfcCartesianPoint>();

            // Stores the unrounded coordinates. The three-decimal rounding is used only for lookup
            // keys.
            cartesianIfc.SetXYZ(Xd, Yd, Zd);
            vertexIfc.VertexGeometry = cartesianIfc;
            topoRepr.ContextOfItems = repContext;
            topoRepr.RepresentationType = "Vertex";
            topoRepr.Items.Add(vertexIfc);
            reprDef.Representations.Add(topoRepr);
            // This Representations[0].Items[0] layout is what the lookup and matching code reads
            // when it recovers node positions.
            nodeIfc.Representation = reprDef;

            // Create gruop assign
            relAssigns.RelatedObjects.Add(nodeIfc);

            return nodeIfc;
        }

        /// <summary>
        /// Builds one planar IfcFaceSurface bounded by an edge loop through the given connection
        /// vertices. It links each vertex to the shell, associates the material and sets the
        /// predefined type, and must run inside an open transaction.
        /// </summary>
        private static IfcStructuralSurfaceMember CreateShell(IfcStore model, IfcRelAssignsToGroup relAssigns, string name, Vector3d Zdir, Vector3d Xdir, Point3d centroid,
            List<IfcStructuralPointConnection> pointsConnectIfc, IfcMaterial material, double thickness, string type)
        {
            // Create the shell object
            var shellIfc = model.Instances.New<IfcStructuralSurfaceMember>();
            shellIfc.Name = name;
            // Thickness is written to the member as given, with no unit conversion.
            shellIfc.Thickness = thickness;

            // Create the representation
            var reprDef = model.Instances.New<IfcProductDefinitionShape>();
            var topoRepr = model.Instances.New<IfcTopologyRepresentation>();
            var repContext = model.Instances.FirstOrDefault<IfcGeometricRepresentationContext>();
            var faceIfc = model.Instances.New<IfcFaceSurface>();
            topoRepr.ContextOfItems = repContext;
            // A "Face" topology representation holds one face item, mirroring the "Vertex" layout
            // used for nodes.
            topoRepr.RepresentationType = "Face";
            topoRepr.Items.Add(faceIfc);
            reprDef.Representations.Add(topoRepr);
            shellIfc.Representation = reprDef;

            // Create the face surface from position local z and x axes and the centroid location, find the vertex list
            var planeIfc = model.Instances.New<IfcPlane>();
            var aps = model.Instances.New<IfcAxis2Placement3D>();
            var dirAxis = model.Instances.New<IfcDirection>();
            // Axis and reference direction are rounded to three decimals, so they may be
            // marginally non-unit or not exactly perpendicular.
            dirAxis.SetXYZ(Math.Round(Zdir.X, 3), Math.Round(Zdir.Y, 3), Math.Round(Zdir.Z, 3));
            var RefDirAxis = model.Instances.New<IfcDirection>();
            RefDirAxis.SetXYZ(Math.Round(Xdir.X, 3), Math.Round(Xdir.Y, 3), Math.Round(Xdir.Z, 3));
            var locationAxis = model.Instances.New<IfcCartesianPoint>();
            // The parameter named centroid receives the first boundary vertex from the caller, and
            // it is rounded like the directions.
            locationAxis.SetXYZ(Math.Round(centroid.X, 3), Math.Round(centroid.Y, 3), Math.Round(centroid.Z, 3));
            aps.Axis = dirAxis;
            aps.RefDirection = RefDirAxis;
            aps.Location = locationAxis;
            planeIfc.Position = aps;

            var bound = model.Instances.New<IfcFaceOuterBound>();
            faceIfc.Bounds.Add(bound);
            faceIfc.FaceSurface = planeIfc;
            // SameSense true makes the face normal agree with the plane's Axis, which was computed
            // from the same vertex order.
            faceIfc.SameSense = true;

            List<IfcVertex> pointsConnectSelect = new List<IfcVertex>();
            foreach (var pt in pointsConnectIfc)
            {
                // Takes the vertex from the node's first representation item, the layout
                // CreateNode writes.
                var representation = pt.Representation.Representations[0];
                pointsConnectSelect.Add(representation.Items[0] as IfcVertex);

                // A separate IfcRelConnectsStructuralMember links the shell to each of its nodes.
                var connects = model.Instances.New<IfcRelConnectsStructuralMember>();
                connects.RelatingStructuralMember = shellIfc;
                connects.RelatedStructuralConnection = pt;
            }

            // Create edge list
            var edgeLoop = model.Instances.New<IfcEdgeLoop>();
            // Joins consecutive vertices with forward-oriented edges. With four vertices this
            // gives three edges, and the closing edge below makes four.
            for (var i = 0; i < pointsConnectSelect.Count - 1; i++)
            {
                var edge = model.Instances.New<IfcEdge>();
                edge.EdgeStart = pointsConnectSelect[i];
                edge.EdgeEnd = pointsConnectSelect[i + 1];
                var orientedEdge = model.Instances.New<IfcOrientedEdge>();
                orientedEdge.EdgeElement = edge;
                orientedEdge.Orientation = true;
                edgeLoop.EdgeList.Add(orientedEdge);
            }
            // Last member
            var edge2 = model.Instances.New<IfcEdge>();
            edge2.EdgeStart = pointsConnectSelect.Last();
            edge2.EdgeEnd = pointsConnectSelect[0];
            var orientedEdge2 = model.Instances.New<IfcOrientedEdge>();
            orientedEdge2.EdgeElement = edge2;
            orientedEdge2.Orientation = true;
            edgeLoop.EdgeList.Add(orientedEdge2);

            // Outer bound
            bound.Bound = edgeLoop;
            // The outer bound keeps the loop's direction, which matches the winding used for the
            // plane normal.
            bound.Orientation = true;

            // Create material representation
            var materialAssociation = model.Instances.New<IfcRelAssociatesMaterial>();
            // One material association is created for each shell, named from the shell's ID, for
            // example "shell_8".
            materialAssociation.Name = "shell_" + name;

            materialAssociation.RelatingMaterial = material;
            materialAssociation.RelatedObjects.Add(shellIfc);

            // Set type
            var typeElement = IfcStructuralSurfaceMemberTypeEnum.BENDING_ELEMENT;
            if (type == "BENDING_ELEMENT") { typeElement = IfcStructuralSurfaceMemberTypeEnum.BENDING_ELEMENT; }
            else if (type == "MEMBRANE_ELEMENT") { typeElement = IfcStructuralSurfaceMemberTypeEnum.MEMBRANE_ELEMENT; }
            else if (type == "SHELL") { typeElement = IfcStructuralSurfaceMemberTypeEnum.SHELL; }
            shellIfc.PredefinedType = typeElement;

            // Adds the shell to the same analysis-model group as its nodes.
            relAssigns.RelatedObjects.Add(shellIfc);

            return shellIfc;
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.shells;

        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so it must stay
        /// constant.
        /// </summary>
        public override Guid ComponentGuid => new Guid("4A2020F1-8003-419C-AE78-D0F48D427F33");
    }
}
