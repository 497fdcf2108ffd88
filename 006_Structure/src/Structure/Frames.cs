using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Structure.Properties; // Required for Resources.Icon
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.StructuralAnalysisDomain;
using Xbim.Ifc4.TopologyResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.IO;
using IfcBIMmodel; // Required for IfcOwnershipUtils and GHInputUtils
using System.Drawing; // Required for Bitmap
using Rhino.DocObjects;
using Xbim.Ifc4.MaterialResource;
using MatchFEM.Licensing;

namespace Structure
{
    /// <summary>
    /// Component that turns lines into IfcStructuralCurveMembers with IfcStructuralPointConnection
    /// nodes. It reuses nodes and frames already in the file at the same rounded coordinates.
    /// </summary>
    public class Frames : MatchFEM.Licensing.MatchFEMBaseComponent
    {
        public Frames() : base("Frames", "IfcStructuralCurveMember",
             "Create frames as IfcStructuralCurveMemebers for an IFC structural model",
            "MatchFEM", "07 MatchStructure") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddLineParameter("Lines", "L", "Lines to create IfcStructuralCurveMemebers (frames)", GH_ParamAccess.list);
            pManager.AddTextParameter("Material", "M", "Material of the IfcStructuralCurveMemebers (frames)", GH_ParamAccess.item);
            pManager.AddTextParameter("CrossSection", "CS", "Cross Section of the IfcStructuralCurveMemebers (frames)", GH_ParamAccess.item);
            pManager.AddTextParameter("Type", "T", "Type of the structural members (RIGID_JOINED_MEMBER, PIN_JOINED_MEMBER, COMPRESSION_MEMBER, TENSION_MEMBER, CABLE)", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddTextParameter("Nodes IDs", "NGIDs", "IDs of the created nodes", GH_ParamAccess.list);
            pManager.AddPointParameter("Nodes", "N", "Created IfcStructuralConnectionPoint (nodes)", GH_ParamAccess.list);
            pManager.AddTextParameter("Frames IDs", "FGIDs", "IDs of the created frames", GH_ParamAccess.list);
            pManager.AddLineParameter("Frames", "F", "Created IfcStructuralCurveMembers (frames)", GH_ParamAccess.list);
            pManager.AddBrepParameter("Nodes Labels", "NL", "Labels of the created nodes", GH_ParamAccess.list);
            pManager.AddBrepParameter("Frame Labels", "FL", "Labels of the created frames", GH_ParamAccess.list);
        }

        /// <summary>
        /// Builds a direction-independent key from two end points rounded to three decimals, with
        /// the lexicographically smaller point first. For example, (1,0,0)-(0,0,0) and
        /// (0,0,0)-(1,0,0) both give "0_0_0_TO_1_0_0". Input lines and existing frames are compared
        /// only through this key.
        /// </summary>
        private string CreateLineKey(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            // Round coordinates to avoid floating point precision issues
            x1 = Math.Round(x1, 3);
            y1 = Math.Round(y1, 3);
            z1 = Math.Round(z1, 3);
            x2 = Math.Round(x2, 3);
            y2 = Math.Round(y2, 3);
            z2 = Math.Round(z2, 3);

            // Ensure consistent ordering: lower coordinates first
            if (x1 < x2 || (x1 == x2 && y1 < y2) || (x1 == x2 && y1 == y2 && z1 < z2))
            {
                return $"{x1}_{y1}_{z1}_TO_{x2}_{y2}_{z2}";
            }
            else
            {
                return $"{x2}_{y2}_{z2}_TO_{x1}_{y1}_{z1}";
            }
        }

        /// <summary>
        /// Keeps the first occurrence of each key and preserves input order. A reversed copy of a
        /// line counts as a duplicate.
        /// </summary>
        private List<Line> RemoveDuplicateLines(List<Line> lines)
        {
            var uniqueLines = new List<Line>();
            var seenLines = new HashSet<string>();

            foreach (var line in lines)
            {
                Point3d from = line.PointAtLength(0);
                Point3d to = line.PointAtLength(line.Length);
                
                string lineKey = CreateLineKey(from.X, from.Y, from.Z, to.X, to.Y, to.Z);

                if (!seenLines.Contains(lineKey))
                {
                    seenLines.Add(lineKey);
                    uniqueLines.Add(line);
                }
            }

            return uniqueLines;
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcSA")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 2, "Material")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 3, "Cross Section")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 4, "Type")) return;

            IfcSA SA = null;
            List<Line> feLines = new List<Line>();
            string Material = null;
            string CrossSection = null;
            string type = null;

            //Input Parameters
            if (!DA.GetData("IfcSA", ref SA)) { return; }
            if (!DA.GetDataList("Lines", feLines)) { return; }
            if (!DA.GetData("Material", ref Material)) { return; }
            if (!DA.GetData("CrossSection", ref CrossSection)) { return; }
            if (!DA.GetData("Type", ref type)) { return; }

            // Remove duplicate lines
            int originalCount = feLines.Count;
            // Duplicates are dropped before nodes are collected, because frames created in this
            // run are not checked against each other later.
            feLines = RemoveDuplicateLines(feLines);
            if (originalCount != feLines.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, $"Removed {originalCount - feLines.Count} duplicate line(s) from input");
            }

            List<string> possibleTypes = new List<string>() { "RIGID_JOINED_MEMBER", "PIN_JOINED_MEMBER", "COMPRESSION_MEMBER", "TENSION_MEMBER", "CABLE" }; //potential types for IfcStructuralCurveMember
            // The comparison is case-sensitive and runs before the file is opened, so an unknown
            // type writes nothing and leaves all outputs unset.
            if (!possibleTypes.Contains(type)) //Check if the Type parameter is standard
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "One or more types of the elements are not a standard type, please read input description");
                return;
            }

            string filePath = SA.Path; //Take Paht from FEA_2 component
            Xbim.Ifc.XbimEditorCredentials credentials = SA.Credentials; //Take Credentials from FEA_2 component

            List<string> NodesIds = new List<string>();
            List<Point3d> NodesPts = new List<Point3d>();
            List<Point3d> OutputNodes = new List<Point3d>();
            List<string> FramesIds = new List<string>();
            List<Line> FLines = new List<Line>();

            using (var model = IfcStore.Open(filePath, credentials))
            {
                // The material and cross section must already exist in the file. CreateElement
                // dereferences the cross section found by this name, and nothing has been written
                // yet when these checks return.
                if (model.Instances.FirstOrDefault<IfcMaterial>(d => d.Name == Material) == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The material do not exist in the IFC file, please check your input");
                    return;
                }

                if (model.Instances.FirstOrDefault<IfcProfileProperties>(d => d.Name == CrossSection) == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The cross section do not exist in the IFC file, please check your inputs");
                    return;
                }

                // Use shared owner history utility to ensure consistent OwnerHistory
                IfcOwnershipUtils.ReuseExistingOwnerHistoryStructural(model);

                using (var txn = model.BeginTransaction("Creating content"))
                {
                    // New nodes and frames are added to this group relation, so the file must
                    // already hold an analysis model assigned through IfcRelAssignsToGroup.
                    var AnalysisModel = model.Instances.FirstOrDefault<IfcStructuralAnalysisModel>();
                    var relAssigns = model.Instances.FirstOrDefault<IfcRelAssignsToGroup>(d => d.RelatingGroup == AnalysisModel);

                    //Collect the start and end points of every line
                    for (int i = 0; i < feLines.Count; i++)
                    {
                        Line currentLine = feLines[i];
                        Point3d from = currentLine.PointAtLength(0);
                        Point3d to = currentLine.PointAtLength(currentLine.Length);
                        // Both ends of every line are collected; ends that lines share become one
                        // node after culling.
                        NodesPts.Add(from);
                        NodesPts.Add(to);
                    }

                    //Remove duplicate points and build the existing node dictionary
                    IEnumerable<Point3d> TreatedNodesPts = NodesPts.AsEnumerable();
                    // Points within 0.001 of each other merge into one. The order of the surviving
                    // points decides which new point gets which ID, and fixes the index used by
                    // all the parallel lists below.
                    TreatedNodesPts = Point3d.CullDuplicates(TreatedNodesPts, 0.001);
                    var existedNode = model.Instances.OfType<IfcStructuralPointConnection>().ToList();
                    var existedNodeDic = new Dictionary<string, IfcStructuralPointConnection>();
                    var existedNodeVerDic = new Dictionary<string, IfcVertexPoint>(); // Store vertices with their coordinates as keys
                    
                    // Build IfcVertexPoint dictionary from existing nodes
                    var nameToCoordKeyDic = new Dictionary<string, string>(); // Map from node name to coordinate key

                    int maxNodeID;
                    int originalMaxNodeID;
                    if (existedNode.Count == 0)
                    {
                        maxNodeID = 0; // Start numbering at 1 if no nodes exist
                        originalMaxNodeID = 0;
                    }
                    else
                    {
                        // Node names are numeric IDs
                        List<int> existingIds = new List<int>();
                        foreach (var node in existedNode)
                        {
                            // Existing node names must parse as integers; any other name throws
                            // here and the solve fails.
                            existingIds.Add(Int32.Parse(node.Name));
                        }
                        // maxNodeID grows as new nodes are numbered, while originalMaxNodeID stays
                        // fixed so new IDs can be told apart from reused ones later. With nodes 1
                        // to 12 in the file, two new points get 13 and 14.
                        maxNodeID = existingIds.Max();
                        originalMaxNodeID = existingIds.Max();
                    }

                    foreach (var node in existedNode)
                    {
                        // Retrieve the IfcCartesianPoint from the node's vertex
                        var vertex = node.Representation.Representations[0].Items[0] as IfcVertexPoint;
                        // This relies on the layout CreateNode writes: first representation, first
                        // item, an IfcVertexPoint with a Cartesian point.
                        var Pt = vertex.VertexGeometry as IfcCartesianPoint;

                        // Round to ensure consistent rounding with Rhino points
                        double Xindexcheck = Math.Round(Pt.X, 3);
                        double Yindexcheck = Math.Round(Pt.Y, 3);
                        double Zindexcheck = Math.Round(Pt.Z, 3);

                        // Add to dictionary with rounded coordinates
                        string key = $"{Xindexcheck}_{Yindexcheck}_{Zindexcheck}";
                        // When two existing nodes share a rounded position, the first one keeps
                        // the key.
                        if (!existedNodeDic.ContainsKey(key))
                        {
                            existedNodeDic[key] = node;
                            existedNodeVerDic[key] = vertex; // Store the vertex for this coordinate key
                            nameToCoordKeyDic[node.Name] = key; // Map node name to coordinate key
                        }
                    }

                    //Existing frames in the model
                    var existedFrames = model.Instances.OfType<IfcStructuralCurveMember>().ToList();
                    List<int> nodesIDs = new List<int>();  // Store node IDs to reference
                    
                    // Process IfcPoints and create IfcVertexPoints separately
                    var createdVertices = new Dictionary<int, IfcVertexPoint>(); // Store vertices by nodeID
                    foreach (var pt in TreatedNodesPts)
                    {
                        // Round to 3 decimal places to ensure consistent comparison
                        double roundedXindexcheck = Math.Round(pt.X, 3);
                        double roundedYindexcheck = Math.Round(pt.Y, 3);
                        double roundedZindexcheck = Math.Round(pt.Z, 3);
                        string NodeKeycheck = $"{roundedXindexcheck}_{roundedYindexcheck}_{roundedZindexcheck}";
                        
                        // Check if this coordinate already exists using the dictionary
                        if (existedNodeDic.ContainsKey(NodeKeycheck))
                        {
                            // Use existing node name and IfcVertexPoint
                            int nodeID = Int32.Parse(existedNodeDic[NodeKeycheck].Name);
                            // A node already at this position is reused together with its vertex,
                            // so no second node is written there.
                            nodesIDs.Add(nodeID);
                            createdVertices[nodeID] = existedNodeVerDic[NodeKeycheck];
                        }
                        else
                        {
                            // Assign a new node name based on the current maximum
                            maxNodeID += 1;
                            // Numbering continues after the highest existing name, so gaps are not
                            // refilled. With names 1, 2 and 5, the next node is 6.
                            nodesIDs.Add(maxNodeID);
                        }
                    } 

                    // Store points in a list for easier indexing
                    List<Point3d> TreatedNodesPtsList = TreatedNodesPts.ToList();
                    
                    // Create NEW IfcPoints and vertices for nodes that need to be created
                    List<IfcStructuralPointConnection> NewPoints = new List<IfcStructuralPointConnection>();
                    // These lists hold reused nodes as well as new ones, one entry per culled
                    // point.
                    List<IfcVertexPoint> NewVertexPoints = new List<IfcVertexPoint>();
                    
                    // TreatedNodesPtsList[j], nodesIDs[j], NodesIds, NewPoints and NewVertexPoints
                    // stay aligned by index, because each is filled once per culled point in the
                    // same order.
                    for (int j = 0; j < nodesIDs.Count; j++)
                    {
                        // Check if we need to create a new node (nodeID > original max)
                        if (nodesIDs[j] > originalMaxNodeID)
                        {
                            var (newPoint, newVertex) = CreateNode(model, relAssigns, nodesIDs[j].ToString(), 
                                TreatedNodesPtsList[j].X, TreatedNodesPtsList[j].Y, TreatedNodesPtsList[j].Z);
                            NodesIds.Add(newPoint.Name);
                            NewPoints.Add(newPoint);
                            NewVertexPoints.Add(newVertex);
                            
                            // Update dictionaries with new node
                            var xyzNewkey = $"{Math.Round(TreatedNodesPtsList[j].X, 3)}_{Math.Round(TreatedNodesPtsList[j].Y, 3)}_{Math.Round(TreatedNodesPtsList[j].Z, 3)}";
                            // The new node is registered under its rounded key so later lookups by
                            // position or name find it.
                            existedNodeDic[xyzNewkey] = newPoint;
                            existedNodeVerDic[xyzNewkey] = newVertex;
                            nameToCoordKeyDic[newPoint.Name] = xyzNewkey;
                        }
                        else
                        {
                            // Reuse existing node
                            if (createdVertices.ContainsKey(nodesIDs[j]))
                            {
                                // Every reused ID was stored in createdVertices in the loop above,
                                // and existedNodeDic holds its node under that name.
                                var existingPoint = existedNodeDic.Values.First(n => n.Name == nodesIDs[j].ToString());
                                NodesIds.Add(existingPoint.Name);
                                NewPoints.Add(existingPoint);
                                NewVertexPoints.Add(createdVertices[nodesIDs[j]]);
                            }
                            else
                            {
                                // Shouldn't happen, but handle it
                                var existingPoint = model.Instances.FirstOrDefault<IfcStructuralPointConnection>(d => d.Name == nodesIDs[j].ToString());
                                NodesIds.Add(existingPoint.Name);
                                NewPoints.Add(existingPoint);
                                var vertex = existingPoint.Representation.Representations[0].Items[0] as IfcVertexPoint;
                                NewVertexPoints.Add(vertex);
                            }
                        }
                    }
                    
                    // Build coordinate lists from NEW vertex points (includes new nodes)
                    List<double> Vx = new List<double>();
                    // Rounded coordinates aligned with NewVertexPoints. CreateElement matches
                    // frame ends against them with exact equality, so both sides must be rounded
                    // to three decimals the same way.
                    List<double> Vy = new List<double>();
                    List<double> Vz = new List<double>();
                    for (int i = 0; i < NewVertexPoints.Count; i++)
                    {
                        var pt = NewVertexPoints[i].VertexGeometry as IfcCartesianPoint;
                        Vx.Add(Math.Round(pt.X, 3));
                        Vy.Add(Math.Round(pt.Y, 3));
                        Vz.Add(Math.Round(pt.Z, 3));
                    }

                    // Find max element ID
                    int maxElementID;
                    if (existedFrames.Count == 0)
                    {
                        maxElementID = 0;
                    }
                    else
                    {
                        List<int> existingElementIds = new List<int>();
                        foreach (var element in existedFrames)
                        {
                            // Frame names must parse as integers as well.
                            existingElementIds.Add(Int32.Parse(element.Name));
                        }
                        maxElementID = existingElementIds.Max();
                    }

                    // Existing frames by the key of their end points, so that the same lines are not added again
                    var existedFrameDic = new Dictionary<string, string>();
                    // Only frames present before this run are indexed. Frames whose edge ends are
                    // not IfcVertexPoints with Cartesian points are left out.
                    foreach (var frame in existedFrames)
                    {
                        var edge = frame.Representation.Representations[0].Items[0] as IfcEdge;
                        var ptStart = (edge?.EdgeStart as IfcVertexPoint)?.VertexGeometry as IfcCartesianPoint;
                        var ptEnd = (edge?.EdgeEnd as IfcVertexPoint)?.VertexGeometry as IfcCartesianPoint;
                        if (ptStart != null && ptEnd != null)
                        {
                            existedFrameDic[CreateLineKey(ptStart.X, ptStart.Y, ptStart.Z, ptEnd.X, ptEnd.Y, ptEnd.Z)] = frame.Name;
                        }
                    }

                    // Create frames using pre-computed IfcPoints
                    for (int i = 0; i < feLines.Count; i++)
                    {
                        // Each line end snaps to the nearest culled point, which is the one it was
                        // merged into. This sorts all points for every end, so the cost grows with
                        // lines times points.
                        var currentLine = feLines[i];
                        // Line ends take the node they were culled into
                        Point3d PtStart = TreatedNodesPtsList.OrderBy(p => p.DistanceTo(currentLine.PointAtLength(0))).First(); ;
                        Line LineI = feLines[i];
                        Point3d PtEnd = TreatedNodesPtsList.OrderBy(p => p.DistanceTo(currentLine.PointAtLength(LineI.Length))).First();
                        // Round coordinates to 3 decimal places to match lookup keys
                        double Xi = Math.Round(PtStart.X, 3);
                        double Yi = Math.Round(PtStart.Y, 3);
                        double Zi = Math.Round(PtStart.Z, 3);
                        double Xj = Math.Round(PtEnd.X, 3);
                        double Yj = Math.Round(PtEnd.Y, 3);
                        double Zj = Math.Round(PtEnd.Z, 3);
                        
                        // If a frame already joins these two positions, in either direction, it is
                        // reported with its existing ID and not written again.
                        if (existedFrameDic.TryGetValue(CreateLineKey(Xi, Yi, Zi, Xj, Yj, Zj), out string existingFrameId))
                        {
                            FramesIds.Add(existingFrameId);
                            FLines.Add(feLines[i]);
                            continue;
                        }

                        // Frame numbering continues after the existing maximum
                        int elementID = ++maxElementID;
                        // Pre-increment: with frames numbered up to 7 in the file, the first new
                        // frame is 8.
                        var element = CreateElement(model, relAssigns, elementID.ToString(), 
                            Xi, Yi, Zi, Xj, Yj, Zj, Vx, Vy, Vz,
                            NewVertexPoints, NewPoints, Material, CrossSection, type);
                        FramesIds.Add(element.Name);
                        FLines.Add(feLines[i]);
                    }

                    // Need to show nodes index 
                    OutputNodes = TreatedNodesPts.ToList();

                    // Commit before SaveAs so the new entities are part of the saved file.
                    txn.Commit();
                }

                // this in the end returns the user defined IfcSA to FEA_2
                model.SaveAs(filePath, StorageType.Ifc);
                // The input file has just been overwritten in place; the returned IfcSA points at
                // the same path and credentials.
                IfcSA OutIfcSA = new IfcSA(filePath, credentials);
                DA.SetData(0, OutIfcSA);
            }

            // Create text labels for nodes and frames
            DimensionStyle dimStyle = new DimensionStyle();
            // Labels are built after the store is closed and use only NodesIds, OutputNodes,
            // FramesIds and FLines.
            dimStyle.Font = new Rhino.DocObjects.Font("NodeLabels", Rhino.DocObjects.Font.FontWeight.Normal,
            Rhino.DocObjects.Font.FontStyle.Upright, false, false);
            dimStyle.TextHeight = 0.1;
            dimStyle.TextHorizontalAlignment = Rhino.DocObjects.TextHorizontalAlignment.Center;
            // Text height is 0.1. Node labels sit 0.05 off in X and Z from the node; frame labels
            // sit 0.11 off in X and 0.05 in Z from the midpoint.
            double offset = 0.05;

            // Create node labels as Brep curves
            var nodeLabelBreps = new List<Brep>();
            // NodesIds and OutputNodes both hold one entry per culled point in the same order, so
            // index i pairs a name with its position.
            for (int i = 0; i < NodesIds.Count; i++)
            {
                string nodeName = NodesIds[i];
                Point3d labelPoint = OutputNodes[i];
                Point3d textPoint = new Point3d(labelPoint.X + offset, labelPoint.Y, labelPoint.Z + offset);
                // The label plane is parallel to the world XZ plane.
                Plane textPlane = new Plane(textPoint, -Vector3d.XAxis, -Vector3d.ZAxis);
                TextEntity nodeText = TextEntity.Create(nodeName, textPlane, dimStyle, false, 2, 0);
                // One label can give several Breps, so the label lists need not have one entry per
                // node or frame.
                Brep[] textBreps = nodeText.CreateSurfaces(dimStyle, 1.0, 0.0);
                nodeLabelBreps.AddRange(textBreps);
            }
            // Create frame labels as Brep curves
            var frameLabelBreps = new List<Brep>();
            for (int i = 0; i < FramesIds.Count; i++)
            {
                string frameName = FramesIds[i];
                // FLines[i] pairs with FramesIds[i], including frames reused from the file.
                Line flineI = FLines[i];
                Point3d midPoint = flineI.PointAt(0.5);
                Point3d textPoint = new Point3d(midPoint.X + 2.2 * offset, midPoint.Y, midPoint.Z + offset);
                Plane textPlane = new Plane(textPoint, -Vector3d.XAxis, -Vector3d.ZAxis);
                TextEntity frameText = TextEntity.Create(frameName, textPlane, dimStyle, false, 2, 0);
                Brep[] textBreps = frameText.CreateSurfaces(dimStyle, 1.0, 0.0);
                frameLabelBreps.AddRange(textBreps);
            }

            //this in the end returns the user defined Ifc information about the Ifc elements being made
            DA.SetDataList(1, NodesIds);
            DA.SetDataList(2, OutputNodes);
            DA.SetDataList(3, FramesIds);
            DA.SetDataList(4, FLines);
            DA.SetDataList(5, nodeLabelBreps);
            DA.SetDataList(6, frameLabelBreps);
        }

        /// <summary>
        /// Writes one node whose shape is a single IfcVertexPoint in a "Vertex" topology
        /// representation, and adds it to the analysis group. The vertex is returned as well
        /// because frames use it as an edge end. The solve reads Items[0] back from this layout, so
        /// it must stay this way.
        /// </summary>
        private static (IfcStructuralPointConnection point, IfcVertexPoint vertex) CreateNode(IfcStore model, IfcRelAssignsToGroup relAssigns, string name, double Xd, double Yd, double Zd)
        {
            //Defines a Node type in ifc element and assign a name to it
            var pointConnection = model.Instances.New<IfcStructuralPointConnection>();
            pointConnection.Name = name;

            //defines that this node belongs to a product model shape, for the model to be built in Revit
            var nodeBody = model.Instances.New<IfcProductDefinitionShape>();

            //give node an IfcStructuralPointConnection where instead of having a traditional shape, it has an IfcVertexPoint
            var shape = model.Instances.New<IfcTopologyRepresentation>();

            //takes as context the model axes and orientation in which the entire IFC file is built
            var repContext = model.Instances.FirstOrDefault<IfcGeometricRepresentationContext>();

            //controls how the node will show in Revit
            var vertexP = model.Instances.New<IfcVertexPoint>();

            //gives the vertex point its point coordinates
            var pointMem = model.Instances.New<IfcCartesianPoint>();
            pointMem.SetXYZ(Xd, Yd, Zd);
            vertexP.VertexGeometry = pointMem;

            //build IfcVertexPoint representativity
            shape.ContextOfItems = repContext;
            shape.RepresentationType = "Vertex";
            shape.Items.Add(vertexP);

            //control that it is part of a product
            nodeBody.Representations.Add(shape);
            pointConnection.Representation = nodeBody;

            //link it to the analysis mode
            relAssigns.RelatedObjects.Add(pointConnection);

            // Return both the point connection and vertex point
            return (pointConnection, vertexP);
        }

        /// <summary>
        /// Writes one frame as an IfcEdge between the vertices whose rounded coordinates equal the
        /// given ends. It connects the end nodes through IfcRelConnectsStructuralMember and
        /// attaches material, profile and member type. Xi to Zj must be rounded like Vx, Vy and Vz,
        /// and vertexIfc, pointConnectIfc and the V lists must be aligned by index.
        /// </summary>
        private static IfcStructuralCurveMember CreateElement(IfcStore model,
            IfcRelAssignsToGroup relAssigns, string name,
            double Xi, double Yi, double Zi, double Xj, double Yj, double Zj,
            List<double> Vx, List<double> Vy, List<double> Vz,
            List<IfcVertexPoint> vertexIfc, List<IfcStructuralPointConnection> pointConnectIfc,
            string material, string crossSection, string type)
	    {
            //Defines a member type in ifc element and assign a name to it
            var element = model.Instances.New<IfcStructuralCurveMember>();
            element.Name = name;
    
            //defines that this member belongs to a product model shape, for the model to be built in Revit
            var elementBody = model.Instances.New<IfcProductDefinitionShape>();
    
            //give member an IfcStructuralCurveMember where instead of having a traditional shape, it has an IfcEdge
            var shape = model.Instances.New<IfcTopologyRepresentation>();
            
            //takes as context the model axes and orientation in which the entire IFC file is built
            var repContext = model.Instances.FirstOrDefault<IfcGeometricRepresentationContext>();
    
            //A block to confirm that the starting node of the line is an existing node
            var edge = model.Instances.New<IfcEdge>();
            // Every vertex found at the start position becomes the edge start and gets its own
            // connection relation.
            for (int j = 0; j < vertexIfc.Count; j++)
            {
                if (Xi == Vx[j] && Yi == Vy[j] && Zi == Vz[j])
                {
                    edge.EdgeStart = vertexIfc[j];
                    //connecting node to element
                    var pointconnect = model.Instances.New<IfcRelConnectsStructuralMember>();
                    pointconnect.RelatingStructuralMember = element;
                    pointconnect.RelatedStructuralConnection = pointConnectIfc[j];
                }
            }

            //A block to confirm that the ending node of the line is an existing node
            for (int j = 0; j < vertexIfc.Count; j++)
            {
                if (Xj == Vx[j] && Yj == Vy[j] && Zj == Vz[j])
                {
                    edge.EdgeEnd = vertexIfc[j];
                    
                    //connecting node to element
                    var pointconnect = model.Instances.New<IfcRelConnectsStructuralMember>();
                    pointconnect.RelatingStructuralMember = element;
                    pointconnect.RelatedStructuralConnection = pointConnectIfc[j];
                }
            }

            //build IfcEdge representativity
            shape.ContextOfItems = repContext;
            shape.RepresentationType = "Edge";
            shape.Items.Add(edge);
    
            //control that it is part of a product
            elementBody.Representations.Add(shape);
            element.Representation = elementBody;

            //Define points to obtain the direction
            Point3d start = new Point3d(Xi, Yi, Zi);
            Point3d end = new Point3d(Xj, Yj, Zj);
	        
            // When the ends coincide there is no axis, and Axis is left unset.
            Vector3d? dir = ComputeMemberAxis(start, end);
            if (dir != null)
            {
                //Assign it into IfcDirection
	            var Direction = model.Instances.New<IfcDirection>();
	            Direction.SetXYZ(dir.Value.X, dir.Value.Y, dir.Value.Z);
	            element.Axis = Direction;	    	
            }

            ////Create and Assigning materials, profiles, and material profile usage, and connect it to the relationship that should be given to the model
            //Extracting the selected cross section from the model
            var existedCrossSection = model.Instances.FirstOrDefault<IfcProfileProperties>(d => d.Name == crossSection);
	        
            //Define the Profile Geometry to show in the model 
            var profileDefinition = existedCrossSection.ProfileDefinition;
	        
            //Extracting the existing material from the model
            var materialExisted = model.Instances.FirstOrDefault<IfcMaterial>(d => d.Name == material);
	        
            //Definig the Material and Profile Set
            var materialProfile = model.Instances.New<IfcMaterialProfile>();
            // Neither lookup is null here, because SolveMatchFEMInstance checked both names before
            // opening the transaction.
            materialProfile.Material = materialExisted;
            materialProfile.Profile = profileDefinition;
	        
            //Definig the Material Profile Set
            var materialProfileSet = model.Instances.New<IfcMaterialProfileSet>();
            materialProfileSet.MaterialProfiles.Add(materialProfile);
	        
            //Defining IfcMaterialProfileSetUsage and connecting it to the Material Profile Set
            var materialProfileSetUsage = model.Instances.New<IfcMaterialProfileSetUsage>();
            // Each frame gets its own material profile, set, usage and association. Only the
            // material and the profile definition are shared between frames.
            materialProfileSetUsage.ForProfileSet = materialProfileSet;
	        
            //encapsule the Material Profile Usage Into a Material Association
            var materialAssociation = model.Instances.New<IfcRelAssociatesMaterial>();
            materialAssociation.Name = name;
            materialAssociation.RelatingMaterial = materialProfileSetUsage;

            // connect the Material Profile Usage to the frame
            materialAssociation.RelatedObjects.Add(element);
    
            //defines and assings the type of SelectableFrame that is being created in IfcStructuralCurveMember
            IfcStructuralCurveMemberTypeEnum ifCType = IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;
            // The input was already checked against these five names exactly, so every accepted
            // string maps to its own value and the initial default is never reached for an unknown
            // type.
            if (type == "RIGID_JOINED_MEMBER")
            {
                ifCType = IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;
            }
            else if (type == "PIN_JOINED_MEMBER")  {
                ifCType = IfcStructuralCurveMemberTypeEnum.PIN_JOINED_MEMBER;
            }
            else if (type == "CABLE")  {
                ifCType = IfcStructuralCurveMemberTypeEnum.CABLE;
            }
            else if (type == "TENSION_MEMBER")  {
                ifCType = IfcStructuralCurveMemberTypeEnum.TENSION_MEMBER;
            }
            else if (type == "COMPRESSION_MEMBER")  {
                ifCType = IfcStructuralCurveMemberTypeEnum.COMPRESSION_MEMBER;
            }
            element.PredefinedType = ifCType;

            //link the finished element to the relationship of all the elements of the analysis model
            relAssigns.RelatedObjects.Add(element);

            return element;
        }

        /// <summary>
        /// Returns a unit vector perpendicular to the member, lying in the plane of the member and
        /// the up reference, or null when the ends coincide. For a member along +X it gives
        /// (0,0,1). For a member along +Z the reference becomes X, and it gives (1,0,0).
        /// </summary>
        private static Vector3d? ComputeMemberAxis(Point3d start, Point3d end)
        {
            Vector3d dir = end - start;
            if (!dir.Unitize())
        	{
            	return null;
        	}
            
            // Choose the reference up-vector depending on whether X-axis is near vertical
	        Vector3d upVector = Math.Abs(dir * MemberUp) >= MemberVerticalCosThreshold ? MemberVerticalRef : MemberUp;//Math.Abs() is important here before making comparison
	        
		    // Computation to have N, perpendicular to the axis, then normalized
		    var localY = Vector3d.CrossProduct(upVector, dir);
	        // Math.Abs above makes a member pointing along -Z switch to the X reference too.
	        // Without it the cross product with a parallel Z would be zero and localY could not be
	        // unitized.
	        if (!localY.Unitize())
                return null;
    		
		    // Computation to have H, perpendicular to both axes, then normalized
	        var yDir = Vector3d.CrossProduct(dir, localY);
	        if (!yDir.Unitize())
    	        return null;
	        
	        return yDir;
        }

        protected override Bitmap Icon => Resources.frames;

        /// <summary>
        /// The GUID identifies the component in saved Grasshopper files and must not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("EB11D921-9E09-4E66-97E2-AF8342958B74");

        ////Define the local direction of x-axis(Axis Direction) based on a specified up asix, so that the math is avoiding numerical issues
        private static readonly Vector3d MemberUp = new Vector3d(0.0, 0.0, 1.0);
        private static readonly Vector3d MemberVerticalRef = new Vector3d(1.0, 0.0, 0.0);
        /// <summary>
        /// cos(1°) ≈ 0.99985, so a member counts as vertical when its direction lies within 1
        /// degree of the Z axis.
        /// </summary>
        private static readonly double MemberVerticalCosThreshold = Math.Cos(1.0 * (Math.PI / 180.0)); //This is to set the threshold when X-axis needs to align with global X
    }
}
