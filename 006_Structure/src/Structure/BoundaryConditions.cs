/*
 * Grasshopper component that sets support conditions on selected nodes of an IFC structural
 * analysis model, writes them back to the same file and returns preview geometry of the supports.
 * SolveMatchFEMInstance reads a list of node IDs and six parallel text lists, one per
 * translational and rotational direction, and checks their lengths and the display scale. It then
 * opens the file and confirms that every ID names an existing point connection. Next it reads each
 * node's coordinates and turns every direction value into preview Breps, which also checks that
 * the value is RIGID, FREE or a number. Only after all of these checks pass does it call CreateBC
 * for each node inside one transaction, save over the input path and output a new IfcSA wrapping
 * that path. The Draw helpers share one convention: a support glyph sits on the node's -X side for
 * X, its +Y side for Y and its -Z side for Z.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using MatchFEM.Licensing;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.StructuralAnalysisDomain;
using Xbim.Ifc4.StructuralLoadResource;
using Xbim.Ifc4.TopologyResource;
using Xbim.IO;
using IfcBIMmodel;

namespace Structure
{
    //----------------------------------------------------------------------------------------------

    public class BoundaryConditions : MatchFEMBaseComponent
    {
        //------------------------------------------------------------------------------------------

        public BoundaryConditions() : base("Boundary Conditions", "Boundary Conditions", "Assign nodes boundary conditions to an IFC structural model", "MatchFEM", "07 MatchStructure") { }

        //------------------------------------------------------------------------------------------

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input indices here match the DA.GetData and DA.GetDataList indices used in
            // SolveMatchFEMInstance, so adding or reordering inputs must keep both in step.
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddIntegerParameter("NodesIDs", "Nid", "Nodes IDs to apply boundary conditions", GH_ParamAccess.list);
            // The RIGID and FREE keywords are compared with string ==, which is ordinal and
            // case-sensitive, so "rigid" is not a keyword; it falls through to number parsing and
            // is rejected.
            pManager.AddTextParameter("TranslationX", "TX", "RIGID, FREE or the spring elasticity in N/m for X-dir", GH_ParamAccess.list);
            pManager.AddTextParameter("TranslationY", "TY", "RIGID, FREE or the spring elasticity in N/m for Y-dir", GH_ParamAccess.list);
            pManager.AddTextParameter("TranslationZ", "TZ", "RIGID, FREE or the spring elasticity in N/m for Z-dir", GH_ParamAccess.list);
            pManager.AddTextParameter("RotationX", "RX", "RIGID, FREE or the spring elasticity in N-m/rad for X-dir", GH_ParamAccess.list);
            pManager.AddTextParameter("RotationY", "RY", "RIGID, FREE or the spring elasticity in N-m/rad for Y-dir", GH_ParamAccess.list);
            pManager.AddTextParameter("RotationZ", "RZ", "RIGID, FREE or the spring elasticity in N-m/rad for Z-dir", GH_ParamAccess.list);
            pManager.AddNumberParameter("Display Scale", "DS", "Display scale of the boundary conditions", GH_ParamAccess.item);
        }

        //------------------------------------------------------------------------------------------

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 is a fresh IfcSA over the saved file; output 1 holds every glyph Brep for
            // every node in one flat list.
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddBrepParameter("Supports View", "SV", "View of the created support conditions as Breps", GH_ParamAccess.list);
        }

        //------------------------------------------------------------------------------------------

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // Stops before any input is read when the single-item check on input 0 fails.
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcSA"))
                return;

            IfcSA ifcSA = null;
            List<int> nodesIDs = new List<int>();
            List<string> Tx = new List<string>();
            List<string> Ty = new List<string>();
            List<string> Tz = new List<string>();
            List<string> Rx = new List<string>();
            List<string> Ry = new List<string>();
            List<string> Rz = new List<string>();
            double scale = 0;

            // GetData and GetDataList return false when an input has no data, so a missing input
            // ends the solve with no outputs set.
            if (!DA.GetData(0, ref ifcSA))
                return;
            if (!DA.GetDataList(1, nodesIDs))
                return;
            if (!DA.GetDataList(2, Tx))
                return;
            if (!DA.GetDataList(3, Ty))
                return;
            if (!DA.GetDataList(4, Tz))
                return;
            if (!DA.GetDataList(5, Rx))
                return;
            if (!DA.GetDataList(6, Ry))
                return;
            if (!DA.GetDataList(7, Rz))
                return;
            if (!DA.GetData(8, ref scale))
                return;
            // Item i of every direction list belongs to nodesIDs[i], so all seven lists must be
            // the same length; for example, 3 IDs with only 2 TX values stop here with an error.
            if (nodesIDs.Count != Tx.Count || nodesIDs.Count != Ty.Count || nodesIDs.Count != Tz.Count || nodesIDs.Count != Rx.Count || nodesIDs.Count != Ry.Count || nodesIDs.Count != Rz.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All list inputs must have the same number of items");
                return;
            }
            // Every glyph dimension is the scale times a fixed factor, so only positive scales are
            // accepted.
            if (scale <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Display scale must be greater than 0");
                return;
            }


            // The same path is used to open the model, save it and build the output IfcSA, and the
            // same credentials are used to open it and build that output.
            string modelPath = ifcSA.Path;
            var editor = ifcSA.Credentials;

            // Holds the Name of every point connection in the model, parsed as an integer, for the
            // existence check below.
            List<int> modelnodeIDs = new List<int>();
            // X, Y and Z run parallel to nodesIDs: entry k is the coordinate of node nodesIDs[k].
            List<double> X = new List<double>();
            List<double> Y = new List<double>();
            List<double> Z = new List<double>();
            List<Brep> representation = new List<Brep>();
            // One list per direction (TX, TY, TZ, RX, RY, RZ) receives the accepted text value for
            // each node in input order.
            List<string> openLinePosition1 = new List<string>();
            List<string> openLinePosition2 = new List<string>();
            List<string> openLinePosition3 = new List<string>();
            List<string> openLinePosition4 = new List<string>();
            List<string> openLinePosition5 = new List<string>();
            List<string> openLinePosition6 = new List<string>();


            // The store is disposed when this block ends, so saving and building the output model
            // must both happen inside it.
            using (var m = IfcStore.Open(modelPath, editor))
            {
                foreach (IfcStructuralPointConnection d in m.Instances.OfType<IfcStructuralPointConnection>())
                {
                    // int.Parse throws on a Name that is not integer text, so each point
                    // connection in the opened model must be named by its numeric ID.
                    modelnodeIDs.Add(int.Parse(d.Name));
                }
                // All requested IDs are checked before any geometry is drawn or the model is
                // changed; one unknown ID aborts the run and leaves the file untouched. Repeated
                // IDs pass this check.
                for (int k = 0; k < nodesIDs.Count; k++)
                {
                    if (!modelnodeIDs.Contains(nodesIDs[k]))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more of the IDs are not in the pre defined nodes");
                        return;
                    }
                }
                for (int k = 0; k < nodesIDs.Count; k++)
                {
                    // The node is found by comparing its Name with the ID's string form. Its
                    // location is read from the first item of its first representation, which is
                    // expected to be an IfcVertexPoint whose geometry is an IfcCartesianPoint.
                    IfcCartesianPoint point = (m.Instances
                                                       .OfType<IfcStructuralPointConnection>().FirstOrDefault(d => d.Name == nodesIDs[k].ToString()).Representation.Representations[0].Items[0]
                                                       as IfcVertexPoint
                                                       ).VertexGeometry as IfcCartesianPoint;
                    X.Add(point.X);
                    Y.Add(point.Y);
                    Z.Add(point.Z);
                }
                // For each node the six directions are handled in fixed order TX, TY, TZ, RX, RY,
                // RZ. Any value other than RIGID or FREE must parse as a double; the parsed number
                // is only used as a check here. Because an invalid value returns before the
                // transaction below, no partial set of conditions is ever written.
                for (int i = 0; i < nodesIDs.Count; i++)
                {
                    if (Tx[i] == "RIGID")
                    {
                        // The three direction triples are the plane's X, Y and Z axes; here the Z
                        // axis is (-1,0,0), so the cone for a fixed X translation lies along the
                        // -X side of the node.
                        Brep brepx = DrawCone(X[i], Y[i], Z[i], 0, -1, 0, 0, 0, 1, -1, 0, 0, scale);
                        representation.Add(brepx);
                        openLinePosition1.Add("RIGID");
                    }
                    else if (Tx[i] == "FREE")
                    {
                        // A free direction is recorded but gets no preview geometry.
                        openLinePosition1.Add("FREE");
                    }
                    else
                    {
                        double doublenumber;
                        if (Double.TryParse(Tx[i], out doublenumber))
                        {
                            openLinePosition1.Add(Tx[i]);
                            // Axis 1 steps the spring discs away from the node along -X, matching
                            // the cone's direction.
                            List<Brep> brepx = DrawCylinders(X[i], Y[i], Z[i], 0, -1, 0, 0, 0, 1, -1, 0, 0, 1, scale);
                            foreach (Brep b in brepx)
                            {
                                representation.Add(b);
                            }
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more inputs are not RIGID, FREE or spring elasticity");
                            return;
                        }
                    }
                    if (Ty[i] == "RIGID")
                    {
                        // The Z axis (0,1,0) places the fixed-Y cone along +Y.
                        Brep brepy = DrawCone(X[i], Y[i], Z[i], -1, 0, 0, 0, 0, 1, 0, 1, 0, scale);
                        representation.Add(brepy);
                        openLinePosition2.Add("RIGID");
                    }
                    else if (Ty[i] == "FREE")
                    {
                        openLinePosition2.Add("FREE");
                    }
                    else
                    {
                        double doublenumber;
                        if (Double.TryParse(Ty[i], out doublenumber))
                        {
                            openLinePosition2.Add(Ty[i]);
                            // Axis 2 steps the discs along +Y, the same side as the TY cone.
                            List<Brep> brepy = DrawCylinders(X[i], Y[i], Z[i], -1, 0, 0, 0, 0, 1, 0, 1, 0, 2, scale);
                            foreach (Brep b in brepy)
                            {
                                representation.Add(b);
                            }
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more inputs are not RIGID, FREE or spring elasticity");
                            return;
                        }
                    }
                    if (Tz[i] == "RIGID")
                    {
                        // The Z axis (0,0,-1) places the fixed-Z cone below the node.
                        Brep brepz = DrawCone(X[i], Y[i], Z[i], -1, 0, 0, 0, 1, 0, 0, 0, -1, scale);
                        representation.Add(brepz);
                        openLinePosition3.Add("RIGID");
                    }
                    else if (Tz[i] == "FREE")
                    {
                        openLinePosition3.Add("FREE");
                    }
                    else
                    {
                        double doublenumber;
                        if (Double.TryParse(Tz[i], out doublenumber))
                        {
                            openLinePosition3.Add(Tz[i]);
                            // Axis 3 steps the discs downward along -Z.
                            List<Brep> brepz = DrawCylinders(X[i], Y[i], Z[i], -1, 0, 0, 0, 1, 0, 0, 0, -1, 3, scale);
                            foreach (Brep b in brepz)
                            {
                                representation.Add(b);
                            }
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more inputs are not RIGID, FREE or spring elasticity");
                            return;
                        }
                    }
                    if (Rx[i] == "RIGID")
                    {
                        // The flags (0,1,1) make DrawBrep span a rectangle in the Y and Z
                        // directions, so the fixed-RX plate is normal to X and sits on the node's
                        // -X side.
                        Brep brep1 = DrawBrep(X[i], Y[i], Z[i], 0, 1, 1, scale);
                        representation.Add(brep1);
                        openLinePosition4.Add("RIGID");
                    }
                    else if (Rx[i] == "FREE")
                    {
                        openLinePosition4.Add("FREE");
                    }
                    else
                    {
                        double doublenumber;
                        if (Double.TryParse(Rx[i], out doublenumber))
                        {
                            openLinePosition4.Add(Rx[i]);
                            // This axis frame has Z axis (-1,0,0), so the rings lie in the YZ
                            // plane and circle the X axis, centred 0.5 times scale toward -X.
                            List<Brep> brep1 = DrawPipes(X[i], Y[i], Z[i], 0, -1, 0, 0, 0, 1, -1, 0, 0, 1, scale);
                            foreach (Brep b in brep1)
                            {
                                representation.Add(b);
                            }
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more inputs are not RIGID, FREE or spring elasticity");
                            return;
                        }
                    }
                    if (Ry[i] == "RIGID")
                    {
                        // The flags (1,0,1) give a plate spanning X and Z, offset toward +Y.
                        Brep brep2 = DrawBrep(X[i], Y[i], Z[i], 1, 0, 1, scale);
                        representation.Add(brep2);
                        openLinePosition5.Add("RIGID");
                    }
                    else if (Ry[i] == "FREE")
                    {
                        openLinePosition5.Add("FREE");
                    }
                    else
                    {
                        double doublenumber;
                        if (Double.TryParse(Ry[i], out doublenumber))
                        {
                            openLinePosition5.Add(Ry[i]);
                            // The Z axis (0,1,0) makes the rings circle the Y axis, centred on the
                            // +Y side.
                            List<Brep> brep2 = DrawPipes(X[i], Y[i], Z[i], -1, 0, 0, 0, 0, 1, 0, 1, 0, 2, scale);
                            foreach (Brep b in brep2)
                            {
                                representation.Add(b);
                            }
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more inputs are not RIGID, FREE or spring elasticity");
                            return;
                        }
                    }
                    if (Rz[i] == "RIGID")
                    {
                        // The flags (1,1,0) take the horizontal-plate branch in DrawBrep, a square
                        // below the node.
                        Brep brep3 = DrawBrep(X[i], Y[i], Z[i], 1, 1, 0, scale);
                        representation.Add(brep3);
                        openLinePosition6.Add("RIGID");
                    }
                    else if (Rz[i] == "FREE")
                    {
                        openLinePosition6.Add("FREE");
                    }
                    else
                    {
                        double doublenumber;
                        if (Double.TryParse(Rz[i], out doublenumber))
                        {
                            openLinePosition6.Add(Rz[i]);
                            // The Z axis (0,0,-1) makes the rings horizontal, circling the Z axis
                            // below the node.
                            List<Brep> brep3 = DrawPipes(X[i], Y[i], Z[i], -1, 0, 0, 0, 1, 0, 0, 0, -1, 3, scale);
                            foreach (Brep b in brep3)
                            {
                                representation.Add(b);
                            }
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more inputs are not RIGID, FREE or spring elasticity");
                            return;
                        }
                    }

                }

                IfcOwnershipUtils.ReuseExistingOwnerHistoryStructural(m);

                // Every CreateBC call runs inside this single transaction, and new entities and
                // attribute changes are committed together only after all nodes are processed.
                using (ITransaction txn = m.BeginTransaction("Creating content"))
                {
                    for (int i = 0; i < nodesIDs.Count; i++)
                    {
                        // An ID listed twice gets two condition entities; the later call
                        // overwrites the node's AppliedCondition, so the last occurrence wins.
                        CreateBC(m, nodesIDs[i], Tx[i], Ty[i], Tz[i], Rx[i], Ry[i], Rz[i]);
                    }
                    txn.Commit();
                }
                // The updated model overwrites the file it was opened from.
                m.SaveAs(modelPath, StorageType.Ifc, null);

                // A new IfcSA over the saved path lets downstream components open the updated
                // file.
                var ifcmodel = new IfcSA(modelPath, editor);
                DA.SetData(0, ifcmodel);
            }
            // This is reached only on success; every error path returns earlier and leaves both
            // outputs unset.
            DA.SetDataList(1, representation);
        }

        /// <summary>
        /// Creates a boundary condition and applies it to the node with the given ID
        /// </summary>
        private static IfcBoundaryNodeCondition CreateBC(IfcStore model, int nodeID, string Tx, string Ty, string Tz, string Rx, string Ry, string Rz)
        {
            // Each direction maps the same way: RIGID becomes IfcBoolean(true), FREE becomes
            // IfcBoolean(false), and a number becomes a stiffness measure, linear for translations
            // and rotational for rotations. A value that matches none of these leaves that
            // attribute unset; the caller has already rejected such values.
            double dblValue;
            // The entity is created in the model's instance collection, so this must run within an
            // open transaction.
            var nodeAttribute = model.Instances.New<IfcBoundaryNodeCondition>();
            if (Tx == "RIGID")
            {
                nodeAttribute.TranslationalStiffnessX = new IfcBoolean(true);
            }
            else if (Tx == "FREE")
            {
                nodeAttribute.TranslationalStiffnessX = new IfcBoolean(false);
            }
            else
            {
                if (double.TryParse(Tx, out dblValue))
                {
                    nodeAttribute.TranslationalStiffnessX = new IfcLinearStiffnessMeasure(dblValue);
                }
            }
            if (Ty == "RIGID")
            {
                nodeAttribute.TranslationalStiffnessY = new IfcBoolean(true);
            }
            else if (Ty == "FREE")
            {
                nodeAttribute.TranslationalStiffnessY = new IfcBoolean(false);
            }
            else
            {
                if (double.TryParse(Ty, out dblValue))
                {
                    nodeAttribute.TranslationalStiffnessY = new IfcLinearStiffnessMeasure(dblValue);
                }
            }
            if (Tz == "RIGID")
            {
                nodeAttribute.TranslationalStiffnessZ = new IfcBoolean(true);

            }
            else if (Tz == "FREE")
            {
                nodeAttribute.TranslationalStiffnessZ = new IfcBoolean(false);
            }
            else
            {
                if (double.TryParse(Tz, out dblValue))
                {
                    nodeAttribute.TranslationalStiffnessZ = new IfcLinearStiffnessMeasure(dblValue);
                }
            }
            if (Rx == "RIGID")
            {
                nodeAttribute.RotationalStiffnessX = new IfcBoolean(true);
            }
            else if (Rx == "FREE")
            {
                nodeAttribute.RotationalStiffnessX = new IfcBoolean(false);
            }
            else
            {
                if (double.TryParse(Rx, out dblValue))
                {
                    nodeAttribute.RotationalStiffnessX = new IfcRotationalStiffnessMeasure(dblValue);
                }
            }
            if (Ry == "RIGID")
            {
                nodeAttribute.RotationalStiffnessY = new IfcBoolean(true);
            }
            else if (Ry == "FREE")
            {
                nodeAttribute.RotationalStiffnessY = new IfcBoolean(false);
            }
            else
            {
                if (double.TryParse(Ry, out dblValue))
                {
                    nodeAttribute.RotationalStiffnessY = new IfcRotationalStiffnessMeasure(dblValue);
                }
            }
            if (Rz == "RIGID")
            {
                nodeAttribute.RotationalStiffnessZ = new IfcBoolean(true);
            }
            else if (Rz == "FREE")
            {
                nodeAttribute.RotationalStiffnessZ = new IfcBoolean(false);
            }
            else
            {
                if (double.TryParse(Rz, out dblValue))
                {
                    nodeAttribute.RotationalStiffnessZ = new IfcRotationalStiffnessMeasure(dblValue);
                }
            }


            // The condition is attached to the first point connection whose Name equals the ID's
            // text, replacing any condition the node already had.
            model.Instances
                 .OfType<IfcStructuralPointConnection>()
                 .FirstOrDefault(d => d.Name == nodeID.ToString())
                 .AppliedCondition = nodeAttribute;

            return nodeAttribute;
        }
        /// <summary>
        /// Builds a capped cone of radius 0.2 and height 0.5, both times scale, whose axis follows
        /// the third direction triple. For example, scale 2 gives radius 0.4 and height 1.0.
        /// </summary>
        private static Brep DrawCone(double X, double Y, double Z, int dirXx, int dirYx, int dirZx, int dirXy, int dirYy, int dirZy, int dirXz, int dirYz, int dirZz, double scale)
        {
            double height = 0.5;

            // Plane is a struct and this initializer sets only the origin, so all three axes are
            // assigned explicitly below before the plane is used.
            Plane plane = new Plane
            {
                OriginX = X,
                OriginY = Y,
                OriginZ = Z,
            };

            var vectorX = new Vector3d
            {
                X = dirXx,
                Y = dirYx,
                Z = dirZx
            };
            var vectorY = new Vector3d
            {
                X = dirXy,
                Y = dirYy,
                Z = dirZy
            };
            var vectorZ = new Vector3d
            {
                X = dirXz,
                Y = dirYz,
                Z = dirZz
            };
            plane.XAxis = vectorX;
            plane.YAxis = vectorY;
            plane.ZAxis = vectorZ;
            Cone c = new Cone
            {
                Plane = plane,
                Radius = 0.2 * scale,
                Height = height * scale
            };

            return Brep.CreateFromCone(c, true);
        }
        /// <summary>
        /// Builds a flat rectangle, not a solid, from four corner points; the direction flag that
        /// is 0 marks the rectangle's normal. With scale s and flags (0,1,1), the corners are at
        /// x-0.5s, y±0.35s, z±0.5s, giving a 0.7s by 1s plate beside the node on its -X side.
        /// </summary>
        private static Brep DrawBrep(double X, double Y, double Z, int dirX, int dirY, int dirZ, double scale)
        {
            double pX = 0;
            double pY = 0;
            double boxSide = 0.7 * scale;
            double boxTall = 1 * scale;

            double pointx = X;
            double pointy = Y;
            double pointz = Z;

            // A zero X flag shifts the plate 0.5 times scale toward -X; a zero Y flag shifts it
            // toward +Y.
            if (dirX == 0)
            {
                pX = 0.5 * scale;
            }
            if (dirY == 0)
            {
                pY = 0.5 * scale;
            }
            Point3d point1 = new Point3d(pointx + boxSide / 2 * dirX - pX, pointy + boxSide / 2 * dirY + pY, pointz + boxTall / 2 * dirZ);
            Point3d point2 = new Point3d(pointx - boxSide / 2 * dirX - pX, pointy - boxSide / 2 * dirY + pY, pointz + boxTall / 2 * dirZ);
            Point3d point3 = new Point3d(pointx - boxSide / 2 * dirX - pX, pointy - boxSide / 2 * dirY + pY, pointz - boxTall / 2 * dirZ);
            Point3d point4 = new Point3d(pointx + boxSide / 2 * dirX - pX, pointy + boxSide / 2 * dirY + pY, pointz - boxTall / 2 * dirZ);

            // With a zero Z flag, the general corners above would all lie at the node's height and
            // form a degenerate shape, so they are replaced by a 0.7s square 0.5s below the node.
            if (dirZ == 0)
            {
                pX = 0.5 * scale;
                point1 = new Point3d(pointx + boxSide / 2 * dirX, pointy + boxSide / 2 * dirY, pointz - pX);
                point2 = new Point3d(pointx + boxSide / 2 * dirX, pointy - boxSide / 2 * dirY, pointz - pX);
                point3 = new Point3d(pointx - boxSide / 2 * dirX, pointy - boxSide / 2 * dirY, pointz - pX);
                point4 = new Point3d(pointx - boxSide / 2 * dirX, pointy + boxSide / 2 * dirY, pointz - pX);

            }

            // 0.001 is the tolerance passed to CreateFromCornerPoints.
            return Brep.CreateFromCornerPoints(point1, point2, point3, point4, 0.001);
        }
        /// <summary>
        /// Builds three capped discs, each 0.05 times scale thick, that step away from the node and
        /// grow. For scale 1 and axis 1, their origins are at x-0.15, x-0.30 and x-0.45, with radii
        /// 0.10, 0.15 and 0.20. An axis value other than 1, 2 or 3 leaves all offsets at 0, so all
        /// three discs sit on the node.
        /// </summary>
        private static List<Brep> DrawCylinders(double X, double Y, double Z, int dirXx, int dirYx, int dirZx, int dirXy, int dirYy, int dirZy, int dirXz, int dirYz, int dirZz, int axis, double scale)
        {
            List<Brep> breps = new List<Brep>();
            double dx = 0;
            double dy = 0;
            double dz = 0;
            if (axis == 1)
            {
                dx = 0.15 * scale;
            }
            if (axis == 2)
            {
                dy = 0.15 * scale;
            }
            if (axis == 3)
            {
                dz = 0.15 * scale;
            }

            // i runs from 1 to 3, so even the first disc is offset by one step from the node.
            for (int i = 1; i < 4; i++)
            {
                Plane plane = new Plane
                {
                    OriginX = X - i * dx,
                    OriginY = Y + i * dy,
                    OriginZ = Z - i * dz
                };

                var vectorX = new Vector3d
                {
                    X = dirXx,
                    Y = dirYx,
                    Z = dirZx
                };
                var vectorY = new Vector3d
                {
                    X = dirXy,
                    Y = dirYy,
                    Z = dirZy
                };
                var vectorZ = new Vector3d
                {
                    X = dirXz,
                    Y = dirYz,
                    Z = dirZz
                };
                plane.XAxis = vectorX;
                plane.YAxis = vectorY;
                plane.ZAxis = vectorZ;


                // The circle lies in the plane, and the cylinder extends 0.05 times scale along
                // the plane's Z axis.
                Cylinder c = new Cylinder(new Circle { Radius = (0.05 + i * 0.05) * scale, Plane = plane }, 0.05 * scale);

                // Both ends of the cylinder are capped.
                var brep = c.ToBrep(true, true);
                breps.Add(brep);
            }
            return breps;
        }
        /// <summary>
        /// Builds three concentric tubular rings with radii 0.25, 0.32 and 0.39 times scale, swept
        /// with a 0.02 times scale pipe radius. Unlike DrawCylinders, all rings share one centre,
        /// which is offset 0.5 times scale along -X, +Y or -Z for axis 1, 2 or 3.
        /// </summary>
        private static List<Brep> DrawPipes(double X, double Y, double Z, int dirXx, int dirYx, int dirZx, int dirXy, int dirYy, int dirZy, int dirXz, int dirYz, int dirZz, int axis, double scale)
        {
            List<Brep> breps = new List<Brep>();
            double dx = 0;
            double dy = 0;
            double dz = 0;
            if (axis == 1)
            {
                dx = 0.5 * scale;
            }
            if (axis == 2)
            {
                dy = 0.5 * scale;
            }
            if (axis == 3)
            {
                dz = 0.5 * scale;
            }
            for (int i = 0; i < 3; i++)
            {
                // The origin does not depend on i, so the three rings are coplanar and differ only
                // in radius.
                Plane plane = new Plane
                {
                    OriginX = X - dx,
                    OriginY = Y + dy,
                    OriginZ = Z - dz,
                };

                var vectorX = new Vector3d
                {
                    X = dirXx,
                    Y = dirYx,
                    Z = dirZx
                };
                var vectorY = new Vector3d
                {
                    X = dirXy,
                    Y = dirYy,
                    Z = dirZy
                };
                var vectorZ = new Vector3d
                {
                    X = dirXz,
                    Y = dirYz,
                    Z = dirZz
                };
                plane.XAxis = vectorX;
                plane.YAxis = vectorY;
                plane.ZAxis = vectorZ;

                Circle circle = new Circle
                {
                    Radius = (0.25 + i * 0.07) * scale,
                    Plane = plane

                };

                Curve curve = circle.ToNurbsCurve();

                // CreatePipe returns an array of Breps; only its first Brep is kept for each ring,
                // with uncapped ends and 0.001 used for both the distance and angle tolerances.
                var brep = Brep.CreatePipe(curve, 0.02 * scale, false, PipeCapMode.None, true, 0.001, 0.001)[0];
                breps.Add(brep);

            }
            return breps;
        }
        /// <summary>
        /// The component's icon is the boundaryConditions bitmap from the project resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Structure.Properties.Resources.boundaryConditions;

        /// <summary>
        /// Grasshopper identifies this component type in saved definitions by this Guid, so the
        /// Guid must not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("BFED31D2-8C6C-424D-B1C7-67D24B5367D9");
    }
}
