/*
 * Builds structural-analysis entities inside an xbim IfcStore: point connections that carry a
 * single vertex, curve members whose edge reuses the vertices of two existing connections, and
 * surface members bounded by a closed edge loop through a list of connections. Each created node
 * or member is added to the caller's IfcRelAssignsToGroup, and members are tied to their nodes
 * through IfcRelConnectsStructuralMember relations. Nodes must be created first, because beams and
 * shells read their vertex from Representations[0].Items[0]. The static geometry helpers compute a
 * polygon's unit normal, first-edge X axis and area-weighted centroid, which match the axis,
 * reference direction and location that CreateShell expects for its plane.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.StructuralAnalysisDomain;
using Xbim.Ifc4.TopologyResource;
using Xbim.IO;
using MatchFEM.Licensing;

namespace Friends
{
    public partial class OSAMtoIFC_SA : MatchFEMBaseComponent
    {
        /// <summary>
        /// Creates one topology representation whose only item is the vertex; CreateBeam and
        /// CreateShell depend on exactly this layout when they cast Representations[0].Items[0] to
        /// IfcVertexPoint.
        /// </summary>
        private static IfcStructuralPointConnection CreateNode(IfcStore model, IfcRelAssignsToGroup relAssigns, string name, double Xd, double Yd, double Zd)
        {

            //create a definition of IFCStructuralPointConnection
            //used for to create the analytical points
            //3D XYZ coordinates of the analytical points, visual points are the same but represented by IFCVertexPoint
            var node = model.Instances.New<IfcStructuralPointConnection>();
            node.Name = name;


            var nodeRep = model.Instances.New<IfcProductDefinitionShape>();
            var nodeLine = model.Instances.New<IfcTopologyRepresentation>();
            // Takes the first geometric representation context already in the model; if none
            // exists, FirstOrDefault returns null and the representation is left without a
            // context.
            var rep = model.Instances.FirstOrDefault<IfcGeometricRepresentationContext>();
            var vPoint = model.Instances.New<IfcVertexPoint>();
            var vCoord = model.Instances.New<IfcCartesianPoint>();


            // The vertex holds the raw coordinates without rounding, unlike the shell plane
            // values, which are rounded to three decimals.
            vCoord.SetXYZ(Xd, Yd, Zd);
            vPoint.VertexGeometry = vCoord;
            nodeLine.ContextOfItems = rep;
            nodeLine.RepresentationType = "Vertex";
            nodeLine.Items.Add(vPoint);
            nodeRep.Representations.Add(nodeLine);

            node.Representation = nodeRep;



            relAssigns.RelatedObjects.Add(node);
            return node;
        }

        private static IfcStructuralCurveMember CreateBeam(IfcStore model, IfcRelAssignsToGroup relAssigns, string name, IfcStructuralPointConnection startNode, IfcStructuralPointConnection endNode, string material, string crossSection,
            string type, List<double> orientation)
        {
            //used for to create the analytical element, connected between 2 analytical points, line
            //create a definition of IfcStructuralCurveMember

            var member = model.Instances.New<IfcStructuralCurveMember>();

            member.Name = name;

            //add orientation
            if (orientation != null && orientation.Count == 3)
            {
                var axis = model.Instances.New<IfcDirection>();
                axis.SetXYZ(orientation[0], orientation[1], orientation[2]);

                member.Axis = axis;


            }


            var nodeRep = model.Instances.New<IfcProductDefinitionShape>();
            var nodeLine = model.Instances.New<IfcTopologyRepresentation>();
            var rep = model.Instances.FirstOrDefault<IfcGeometricRepresentationContext>();
            var vPoint = model.Instances.New<IfcEdge>();
            // The edge shares the vertex instances of the start and end nodes instead of creating
            // new points; a node whose first representation item is not an IfcVertexPoint makes
            // this cast throw InvalidCastException.
            var start = (IfcVertexPoint)startNode.Representation.Representations[0].Items[0];
            vPoint.EdgeStart = start;

            // One connection relation is created per end, so each beam yields two
            // IfcRelConnectsStructuralMember entries pointing at the same member.
            var ifcStartNode = model.Instances.New<IfcRelConnectsStructuralMember>();
            ifcStartNode.RelatingStructuralMember = member;
            ifcStartNode.RelatedStructuralConnection = startNode;
            var end = (IfcVertexPoint)endNode.Representation.Representations[0].Items[0];
            vPoint.EdgeEnd = end;

            var ifcEndNode = model.Instances.New<IfcRelConnectsStructuralMember>();
            ifcEndNode.RelatingStructuralMember = member;
            ifcEndNode.RelatedStructuralConnection = endNode;
            nodeLine.ContextOfItems = rep;
            nodeLine.RepresentationType = "Edge";
            nodeLine.Items.Add(vPoint);
            nodeRep.Representations.Add(nodeLine);

            member.Representation = nodeRep;


            //assigning CrossSection Type

            var profileDef = model.Instances.FirstOrDefault<IfcProfileProperties>(d => d.Name == (IfcIdentifier)crossSection)?.ProfileDefinition;


            // Both lookups match by exact name; if no IfcProfileProperties or IfcMaterial carries
            // the given name, the result is null and is stored as such in the material profile.
            var ifcMaterial = model.Instances.FirstOrDefault<IfcMaterial>(d => d.Name == (IfcLabel)material);

            // Builds the chain material profile, then profile set, then set usage, and a new chain
            // is created for every beam even when material and cross-section repeat.
            var materialProfile = model.Instances.New<IfcMaterialProfile>();
            materialProfile.Material = ifcMaterial;
            materialProfile.Profile = profileDef;
            var materialProfileSet = model.Instances.New<IfcMaterialProfileSet>();


            materialProfileSet.MaterialProfiles.Add(materialProfile);


            var materialUsage = model.Instances.New<IfcMaterialProfileSetUsage>();
            materialUsage.ForProfileSet = materialProfileSet;


            var ifcRelMaterial = model.Instances.New<IfcRelAssociatesMaterial>();
            ifcRelMaterial.Name = name;
            ifcRelMaterial.RelatingMaterial = materialUsage;
            ifcRelMaterial.RelatedObjects.Add(member);



            //Choose parameter of type

            var memberType = IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;

            // Matching is exact and case-sensitive; any other string, including null, keeps the
            // RIGID_JOINED_MEMBER default.
            if (type == "RIGID_JOINED_MEMBER")
                memberType = IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;
            else if (type == "PIN_JOINED_MEMBER")
                memberType = IfcStructuralCurveMemberTypeEnum.PIN_JOINED_MEMBER;
            else if (type == "CABLE")
                memberType = IfcStructuralCurveMemberTypeEnum.CABLE;
            else if (type == "TENSION_MEMBER")
                memberType = IfcStructuralCurveMemberTypeEnum.TENSION_MEMBER;
            else if (type == "COMPRESSION_MEMBER")
                memberType = IfcStructuralCurveMemberTypeEnum.COMPRESSION_MEMBER;

            member.PredefinedType = memberType;


            //marge to propRelGroup
            relAssigns.RelatedObjects.Add(member);
            return member;
        }

        /// <summary>
        /// Zdir, Xdir and centroid need at least three entries each, and pointsConnectIfc must be
        /// non-empty, because vertices.Last() throws InvalidOperationException on an empty list.
        /// </summary>
        private static IfcStructuralSurfaceMember CreateShell(IfcStore model, IfcRelAssignsToGroup relAssigns, string name, List<double> Zdir, List<double> Xdir, List<double> centroid, List<IfcStructuralPointConnection> pointsConnectIfc,
            IfcMaterial material, double thickness, string type)
        {
            var shell = model.Instances.New<IfcStructuralSurfaceMember>();
            shell.Name = name;
            shell.Thickness = thickness;



            var nodeRep = model.Instances.New<IfcProductDefinitionShape>();
            var nodeLine = model.Instances.New<IfcTopologyRepresentation>();
            var rep = model.Instances.FirstOrDefault<IfcGeometricRepresentationContext>();
            var vPoint = model.Instances.New<IfcFaceSurface>();



            nodeLine.ContextOfItems = rep;
            nodeLine.RepresentationType = "Face";
            nodeLine.Items.Add(vPoint);
            nodeRep.Representations.Add(nodeLine);


            shell.Representation = nodeRep;


            var plane = model.Instances.New<IfcPlane>();
            var position = model.Instances.New<IfcAxis2Placement3D>();
            var direction = model.Instances.New<IfcDirection>();
            // Rounding to three decimals means a component such as 0.70710678 becomes 0.707, so
            // the stored directions are close to but not exactly unit length.
            direction.SetXYZ(Math.Round(Zdir[0], 3), Math.Round(Zdir[1], 3), Math.Round(Zdir[2], 3)); //-->Z LocCoSys

            var xdirection = model.Instances.New<IfcDirection>();
            xdirection.SetXYZ(Math.Round(Xdir[0], 3), Math.Round(Xdir[1], 3), Math.Round(Xdir[2], 3)); //-->X LocCoSys

            var coordinate = model.Instances.New<IfcCartesianPoint>();
            coordinate.SetXYZ(Math.Round(centroid[0], 3), Math.Round(centroid[1], 3), Math.Round(centroid[2], 3));

            position.Axis = direction;
            position.RefDirection = xdirection;
            position.Location = coordinate;
            plane.Position = position;

            // The outer bound is attached to the face now and receives its loop only after the
            // edges are built further down.
            var outerBound = model.Instances.New<IfcFaceOuterBound>();

            vPoint.Bounds.Add(outerBound);
            vPoint.FaceSurface = plane;
            vPoint.SameSense = true;


            // Create the list of IfcVertex objects
            var vertices = new List<IfcVertex>();


            // Each node contributes its vertex in list order, which sets the loop's winding, and
            // gets its own connection relation to the shell.
            foreach (var ifcNode in pointsConnectIfc)
            {
                var firstRep = ifcNode.Representation.Representations[0];
                vertices.Add((IfcVertexPoint)firstRep.Items[0]);

                //Connect nodes to the "shell"-member
                var structuralCo = model.Instances.New<IfcRelConnectsStructuralMember>();
                structuralCo.RelatingStructuralMember = shell;
                structuralCo.RelatedStructuralConnection = ifcNode;
            }


            var loop = model.Instances.New<IfcEdgeLoop>();


            // Create IfcEdge objects and IfcOrientedEdge objects
            for (int i = 0; i < vertices.Count - 1; i++)
            {
                // Consecutive vertices are joined; with 4 nodes this loop makes edges 0-1, 1-2 and
                // 2-3, and the closing edge 3-0 completes the boundary.
                var edge = model.Instances.New<IfcEdge>();
                edge.EdgeStart = vertices[i];
                edge.EdgeEnd = vertices[i + 1];

                var orientedEdge = model.Instances.New<IfcOrientedEdge>();
                orientedEdge.EdgeElement = edge;
                orientedEdge.Orientation = true;

                loop.EdgeList.Add(orientedEdge);
            }


            // Create the closing edge
            var closingEdge = model.Instances.New<IfcEdge>();
            // With a single node the loop consists only of this edge, running from that vertex
            // back to itself.
            closingEdge.EdgeStart = vertices.Last();
            closingEdge.EdgeEnd = vertices[0];

            var closingOrientedEdge = model.Instances.New<IfcOrientedEdge>();
            closingOrientedEdge.EdgeElement = closingEdge;
            closingOrientedEdge.Orientation = true;

            loop.EdgeList.Add(closingOrientedEdge);

            outerBound.Bound = loop;
            outerBound.Orientation = true;

            // Unlike CreateBeam, the material is passed in as an IfcMaterial and associated
            // directly, without a profile set.
            var ifcRelMaterial = model.Instances.New<IfcRelAssociatesMaterial>();
            ifcRelMaterial.Name = "shell_" + name;
            ifcRelMaterial.RelatingMaterial = material;
            ifcRelMaterial.RelatedObjects.Add(shell);

            //CHOOSE TYPE OF SHELL element
            var shellType = IfcStructuralSurfaceMemberTypeEnum.BENDING_ELEMENT;

            // Exact, case-sensitive match; any other value keeps the BENDING_ELEMENT default.
            if (type == "BENDING_ELEMENT")
                shellType = IfcStructuralSurfaceMemberTypeEnum.BENDING_ELEMENT;
            else if (type == "MEMBRANE_ELEMENT")
                shellType = IfcStructuralSurfaceMemberTypeEnum.MEMBRANE_ELEMENT;
            else if (type == "SHELL")
                shellType = IfcStructuralSurfaceMemberTypeEnum.SHELL;

            shell.PredefinedType = shellType;


            relAssigns.RelatedObjects.Add(shell);


            return shell;
        }


        /// <summary>
        /// Fans triangles out from nodes[0] and weights each triangle's centroid by its area
        /// measured along the polygon normal. For the unit square (0,0,0),(1,0,0),(1,1,0),(0,1,0)
        /// the two inner triangles each give a cross product of 1, sumX becomes 2+1=3, area becomes
        /// 1, and 3/6 yields x=0.5, likewise y=0.5.
        /// </summary>
        public static List<double> CalculateCentroid(List<List<double>> nodes)
        {
            double sumX = 0;
            double sumY = 0;
            double sumZ = 0;
            double area = 0;
            // The normal is taken from the first three nodes, so triangle areas come out positive
            // when the polygon winds the same way as those three.
            var normal = CalculateNormalVector(nodes);

            for (int i = 0; i < nodes.Count; i++)
            {
                var current = nodes[i];
                // The modulo wraps the last node back to the first; the first and last iterations
                // always add zero because one side of their triangle is a zero vector.
                var next = nodes[(i + 1) % nodes.Count];

                // twice the fan triangle's area, signed along the face normal
                double[] u = { current[0] - nodes[0][0], current[1] - nodes[0][1], current[2] - nodes[0][2] };
                double[] v = { next[0] - nodes[0][0], next[1] - nodes[0][1], next[2] - nodes[0][2] };
                double crossProduct = (u[1] * v[2] - u[2] * v[1]) * normal[0] + (u[2] * v[0] - u[0] * v[2]) * normal[1] + (u[0] * v[1] - u[1] * v[0]) * normal[2];
                area += crossProduct;

                // Each term is three times the triangle centroid times twice its area, so dividing
                // by 6 times the total area gives the area-weighted mean.
                sumX += (nodes[0][0] + current[0] + next[0]) * crossProduct;
                sumY += (nodes[0][1] + current[1] + next[1]) * crossProduct;
                sumZ += (nodes[0][2] + current[2] + next[2]) * crossProduct;
            }

            area *= 0.5;

            // A polygon with zero projected area makes this a division by zero, giving NaN or
            // infinite coordinates.
            sumX /= 6.0 * area;
            sumY /= 6.0 * area;
            sumZ /= 6.0 * area;

            return new List<double> { sumX, sumY, sumZ };
        }

        /// <summary>
        /// Normalised cross product of the edges from nodes[0] to nodes[1] and to nodes[2]; at
        /// least three nodes are required, and collinear first three nodes give a zero length and
        /// NaN components. Points ordered counter-clockwise when seen from +Z produce (0,0,1).
        /// </summary>
        public static List<double> CalculateNormalVector(List<List<double>> nodes)
        {
            var vec1 = new List<double>
            {
                nodes[1][0] - nodes[0][0],
                nodes[1][1] - nodes[0][1],
                nodes[1][2] - nodes[0][2]
            };

            var vec2 = new List<double>
            {
                nodes[2][0] - nodes[0][0],
                nodes[2][1] - nodes[0][1],
                nodes[2][2] - nodes[0][2]
            };

            var normalVector = new List<double>
            {
                vec1[1] * vec2[2] - vec1[2] * vec2[1],
                vec1[2] * vec2[0] - vec1[0] * vec2[2],
                vec1[0] * vec2[1] - vec1[1] * vec2[0]
            };

            // Normalize the vector
            var length = Math.Sqrt(normalVector[0] * normalVector[0] +
                                   normalVector[1] * normalVector[1] +
                                   normalVector[2] * normalVector[2]);
            normalVector[0] /= length;
            normalVector[1] /= length;
            normalVector[2] /= length;

            return normalVector;
        }

        /// <summary>
        /// Returns the unit vector along the first edge; because the normal is a cross product
        /// involving this same edge, the two are always perpendicular, which suits use as a plane's
        /// reference direction.
        /// </summary>
        public static List<double> CalculateXAxis(List<List<double>> nodes)
        {
            var vec1 = new List<double>
            {
                nodes[1][0] - nodes[0][0],
                nodes[1][1] - nodes[0][1],
                nodes[1][2] - nodes[0][2]
            };

            // If nodes[0] and nodes[1] coincide, the length is zero and every component becomes
            // NaN.
            var length = Math.Sqrt(vec1[0]*vec1[0] + vec1[1]*vec1[1] + vec1[2]*vec1[2]);
            vec1[0] /= length;
            vec1[1] /= length;
            vec1[2] /= length;

            return vec1;
        }
    }
}
