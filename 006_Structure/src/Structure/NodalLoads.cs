/*
 * Adds nodal point loads to an IFC structural analysis model and returns both the updated model
 * and preview geometry for those loads. A solve first checks every input, then opens the file at
 * the path carried by the IfcSA input. It confirms that each requested node ID matches the name of
 * an IfcStructuralPointConnection and caches the coordinates of those nodes. Inside one
 * transaction it finds or creates a load case and its load group, and attaches one point action
 * per entry. It then overwrites the same file and emits a fresh IfcSA. The previews (an arrow for
 * each nonzero force, an arc for each nonzero moment) are built after the model is closed, from
 * the cached coordinates.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using IfcBIMmodel;
using MatchFEM.Licensing;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.StructuralAnalysisDomain;
using Xbim.Ifc4.StructuralLoadResource;
using Xbim.Ifc4.TopologyResource;

namespace Structure
{
    /// <summary>
    /// Holds no fields. Each solve reopens the model from the path it is given, so the only state
    /// carried from one solve to the next is the IFC file on disk.
    /// </summary>
    public class NodalLoads : MatchFEM.Licensing.MatchFEMBaseComponent
    {
        public NodalLoads()
          : base("Nodal Loads", "Nodal Loads",
              "Assign nodal loads to an IFC structural model",
              "MatchFEM", "07 MatchStructure")
        {
        }

        /// <summary>
        /// The solve method reads these inputs by position (0 to 10), so adding or reordering a
        /// parameter means changing the indices there too.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddTextParameter("Load Case", "LC", "Name of the load case", GH_ParamAccess.item);
            pManager.AddTextParameter("Load Type", "LT", "Source type of the load (DEAD, DEAD+SW, LIVE, WIND, SNOW, PRESTRESSING, EARTHQUAKE)", GH_ParamAccess.item);
            // Inputs 3 to 9 are parallel lists: entry i of each force and moment list belongs to
            // NodesIDs[i]. An ID is compared with the integer value of a point connection's Name.
            pManager.AddIntegerParameter("NodesIDs", "Nid", "Nodes IDs to apply punctual loads", GH_ParamAccess.list);
            // Values are written into the IFC load exactly as given, with no unit conversion, so
            // the unit text here only describes what callers should supply.
            pManager.AddNumberParameter("ForceX", "FX", "Nodal force in X-dir in kN", GH_ParamAccess.list);
            pManager.AddNumberParameter("ForceY", "FY", "Nodal force in Y-dir in kN", GH_ParamAccess.list);
            pManager.AddNumberParameter("ForceZ", "FZ", "Nodal force in Z-dir in kN", GH_ParamAccess.list);
            pManager.AddNumberParameter("MomentX", "MX", "Nodal moment in X-dir in kN-m", GH_ParamAccess.list);
            pManager.AddNumberParameter("MomentY", "MY", "Nodal moment in Y-dir in kN-m", GH_ParamAccess.list);
            pManager.AddNumberParameter("MomentZ", "MZ", "Nodal moment in Z-dir in kN-m", GH_ParamAccess.list);
            // Multiplies every dimension of the preview geometry and must be strictly positive; it
            // has no effect on the loads written to the file.
            pManager.AddNumberParameter("Display Scale", "DS", "Display scale of the applied nodal loads", GH_ParamAccess.item);
        }

        /// <summary>
        /// Output 0 is a new IfcSA built on the same path after the save, so downstream components
        /// read the updated file.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddBrepParameter("Loads View", "LV", "View of the created nodal loads", GH_ParamAccess.list);
        }

        /// <summary>
        /// Steps run in a fixed order: read and check inputs, check node IDs, cache coordinates,
        /// write loads in a transaction, save, then draw previews. Every check that fails returns
        /// before the file is written.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcSA")) return;

            IfcSA ifcSA = null;
            string loadName = null;
            string LType = null;
            List<int> nodesIDs = new List<int>();
            List<double> Fx = new List<double>();
            List<double> Fy = new List<double>();
            List<double> Fz = new List<double>();
            List<double> Mx = new List<double>();
            List<double> My = new List<double>();
            List<double> Mz = new List<double>();
            double scale = 0.0;

            // Each read returns at once if the parameter gives no data, leaving this solve's
            // outputs unset.
            if (!DA.GetData(0, ref ifcSA)) return;
            if (!DA.GetData(1, ref loadName)) return;
            if (!DA.GetData(2, ref LType)) return;
            if (!DA.GetDataList(3, nodesIDs)) return;
            if (!DA.GetDataList(4, Fx)) return;
            if (!DA.GetDataList(5, Fy)) return;
            if (!DA.GetDataList(6, Fz)) return;
            if (!DA.GetDataList(7, Mx)) return;
            if (!DA.GetDataList(8, My)) return;
            if (!DA.GetDataList(9, Mz)) return;
            if (!DA.GetData(10, ref scale)) return;

            // The match is exact and case-sensitive, so "dead" or "Live" is rejected.
            // CreateLoadCaseGroup branches on these same strings.
            List<string> typeValidList = new List<string> { "DEAD", "DEAD+SW", "LIVE", "WIND", "SNOW", "PRESTRESSING", "EARTHQUAKE" };

            if (!typeValidList.Contains(LType))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "A load type is not a standard cases, please read input description");
                return;
            }

            // Every force and moment list must be as long as the ID list, even for directions with
            // no load. For example, three nodes loaded only in Z still need FX, FY, MX, MY and MZ
            // each set to {0, 0, 0}.
            if (nodesIDs.Count != Fx.Count || nodesIDs.Count != Fy.Count || nodesIDs.Count != Fz.Count || nodesIDs.Count != Mx.Count || nodesIDs.Count != My.Count || nodesIDs.Count != Mz.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All list inputs must have the same number of items");
                return;
            }

            if (scale <= 0.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Display scale must be greater than 0");
                return;
            }

            // The same path and credentials are used to open the model, to save it and to build
            // the output, so the input file is overwritten in place.
            string path = ifcSA.Path;
            var credentials = ifcSA.Credentials;
            // IDList holds the names of all point connections in the model as integers. Xlist,
            // Ylist and Zlist cache the coordinates of the requested nodes, in input order, for
            // drawing after the model is closed.
            List<int> IDList = new List<int>();
            List<double> Xlist = new List<double>();
            List<double> Ylist = new List<double>();
            List<double> Zlist = new List<double>();
            List<Brep> sysIconGH = new List<Brep>();
            using (var model = IfcStore.Open(path, credentials))
            {
                foreach (var ptcon in model.Instances.OfType<IfcStructuralPointConnection>())
                {
                    // int.Parse throws if any point connection in the model has a name that is not
                    // an integer string.
                    IDList.Add(int.Parse(ptcon.Name));
                }

                // All IDs are checked before anything is created or saved, so a single unknown ID
                // leaves the file unchanged.
                for (int i = 0; i < nodesIDs.Count; i++)
                {
                    if (!IDList.Contains(nodesIDs[i]))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "One or more of the IDs are not in the pre defined nodes");
                        return;
                    }
                }

                for (int i = 0; i < nodesIDs.Count; i++)
                {
                    // Looks up the node by its Name string and follows the first representation's
                    // first item as an IfcVertexPoint down to its IfcCartesianPoint. If the node
                    // has a different representation, the casts give null and the coordinate reads
                    // below throw.
                    var point = (model.Instances.FirstOrDefault<IfcStructuralPointConnection>(d => d.Name == nodesIDs[i].ToString())
                                   .Representation.Representations[0].Items[0] as IfcVertexPoint).VertexGeometry as IfcCartesianPoint;

                    Xlist.Add(point.X);
                    Ylist.Add(point.Y);
                    Zlist.Add(point.Z);
                }

                // Reuses the existing ownerhistory in given ifc files to create elements
                IfcOwnershipUtils.ReuseExistingOwnerHistoryStructural(model);

                // The load case, groups and point actions are all created inside this transaction,
                // and the Commit before SaveAs is what keeps them.
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    // An existing case is matched by name only. When one is found, the Load Type
                    // input is not applied, and the new loads join that case with its existing
                    // action settings.
                    var loadCase = model.Instances.FirstOrDefault<IfcStructuralLoadCase>(lc => lc.Name == loadName);

                    IfcRelAssignsToGroup loadGroup = null;
                    if (loadCase == null)
                    {
                        loadGroup = CreateLoadCaseGroup(model, loadName, LType);
                    }
                    else
                    {
                        // Walks the structure that CreateLoadCaseGroup builds. The case's first
                        // grouping relation holds the load group, and the relation whose
                        // RelatingGroup is that load group receives the new point actions.
                        var loadGroupList = loadCase.IsGroupedBy.ToList();
                        var loadGroupFirst = loadGroupList[0].RelatedObjects.First();
                        loadGroup = model.Instances.FirstOrDefault<IfcRelAssignsToGroup>(rel => rel.RelatingGroup == loadGroupFirst);
                    }

                    for (int i = 0; i < nodesIDs.Count; i++)
                    {
                        // Each entry creates its own point action, so an ID listed twice gets two
                        // separate loads.
                        NodalLoads.CreateNodalLoad(model, nodesIDs[i], loadGroup, Fx[i], Fy[i], Fz[i], Mx[i], My[i], Mz[i]);
                    }

                    txn.Commit();
                }
                // Saving overwrites the file that was opened. The new IfcSA is built from that
                // path so the output reflects the saved content.
                model.SaveAs(path, Xbim.IO.StorageType.Ifc);
                var ifcSA_new = new IfcSA(path, credentials);

                DA.SetData(0, ifcSA_new);
            }

            // Runs after the model has been disposed and uses only the cached coordinates. A zero
            // component draws nothing; each nonzero component adds two breps.
            for (int i = 0; i < nodesIDs.Count; i++)
            {
                // After the point, DrawArrow takes the X, Y and Z axes of the cone plane. The
                // cone's apex sits at the node and its body and shaft extend along the plane's Z
                // axis. Here Z is (-1,0,0), so the arrow comes from the -X side and points toward
                // +X.
                if (Fx[i] > 0.0)
                {
                    foreach (var brepFx in DrawArrow(Xlist[i], Ylist[i], Zlist[i], 0, -1, 0, 0, 0, 1, -1, 0, 0, scale))
                    {
                        sysIconGH.Add(brepFx);
                    }
                }
                else if (Fx[i] < 0.0)
                {
                    // Z axis (1,0,0): the shaft lies on the +X side and the arrow points toward
                    // -X.
                    foreach (var brepFx in DrawArrow(Xlist[i], Ylist[i], Zlist[i], 0, 0, -1, 0, 1, 0, 1, 0, 0, scale))
                    {
                        sysIconGH.Add(brepFx);
                    }
                }

                if (Fy[i] > 0.0)
                {
                    // Z axis (0,-1,0), giving an arrow that points toward +Y.
                    foreach (var brepFy in DrawArrow(Xlist[i], Ylist[i], Zlist[i], 0, 0, 1, -1, 0, 0, 0, -1, 0, scale))
                    {
                        sysIconGH.Add(brepFy);
                    }

                }
                else if (Fy[i] < 0.0)
                {
                    // Z axis (0,1,0), giving an arrow that points toward -Y.
                    foreach (var brepFy in DrawArrow(Xlist[i], Ylist[i], Zlist[i], -1, 0, 0, 0, 0, 1, 0, 1, 0, scale))
                    {
                        sysIconGH.Add(brepFy);
                    }
                }

                if (Fz[i] > 0.0)
                {
                    // Z axis (0,0,-1): the shaft lies below the node and the arrow points up along
                    // +Z.
                    foreach (var brepFz in DrawArrow(Xlist[i], Ylist[i], Zlist[i], -1, 0, 0, 0, 1, 0, 0, 0, -1, scale))
                    {
                        sysIconGH.Add(brepFz);
                    }
                }
                else if (Fz[i] < 0.0)
                {
                    // Z axis (0,0,1): the shaft lies above the node and the arrow points down
                    // along -Z.
                    foreach (var brepFz in DrawArrow(Xlist[i], Ylist[i], Zlist[i], 1, 0, 0, 0, 1, 0, 0, 0, 1, scale))
                    {
                        sysIconGH.Add(brepFz);
                    }
                }

                if (Mx[i] > 0.0)
                {
                    // Both signs of a moment pass the same plane axes to DrawArc. The last
                    // integer, 2 or -2, only chooses whether the arrowhead sits at the end or the
                    // start of the arc.
                    foreach (var brepMx in DrawArc(Xlist[i], Ylist[i], Zlist[i], 0, -1, 0, 0, 0, 1, -1, 0, 0, 2, scale))
                    {
                        sysIconGH.Add(brepMx);
                    }
                }
                else if (Mx[i] < 0.0)
                {
                    foreach (var brepMx in DrawArc(Xlist[i], Ylist[i], Zlist[i], 0, -1, 0, 0, 0, 1, -1, 0, 0, -2, scale))
                    {
                        sysIconGH.Add(brepMx);
                    }
                }

                if (My[i] > 0.0)
                {
                    // For MY the arc plane's Z axis is (0,1,0), which places the arc on the +Y
                    // side of the node.
                    foreach (var brepMy in DrawArc(Xlist[i], Ylist[i], Zlist[i], -1, 0, 0, 0, 0, 1, 0, 1, 0, 2, scale))
                    {
                        sysIconGH.Add(brepMy);
                    }
                }
                else if (My[i] < 0.0)
                {
                    foreach (var brepMy in DrawArc(Xlist[i], Ylist[i], Zlist[i], -1, 0, 0, 0, 0, 1, 0, 1, 0, -2, scale))
                    {
                        sysIconGH.Add(brepMy);
                    }
                }

                if (Mz[i] > 0.0)
                {
                    // For MZ the arc plane's Z axis is (0,0,-1), which places the arc below the
                    // node.
                    foreach (var brepMz in DrawArc(Xlist[i], Ylist[i], Zlist[i], -1, 0, 0, 0, 1, 0, 0, 0, -1, 2, scale))
                    {
                        sysIconGH.Add(brepMz);
                    }
                }
                else if (Mz[i] < 0.0)
                {
                    foreach (var brepMz in DrawArc(Xlist[i], Ylist[i], Zlist[i], -1, 0, 0, 0, 1, 0, 0, 0, -1, -2, scale))
                    {
                        sysIconGH.Add(brepMz);
                    }
                }
            }

            DA.SetDataList(1, sysIconGH);
        }

        /// <summary>
        /// Must run inside an open transaction. Creates a load case and a load group that share the
        /// name LName, and sets both to the action type and source that match LType. DEAD is
        /// handled by its own if, and the chain that follows matches nothing for it.
        /// </summary>
        private static IfcRelAssignsToGroup CreateLoadCaseGroup(IfcStore model, String LName, String LType)
        {
            // Create load case
            IfcStructuralLoadCase loadC = model.Instances.New<IfcStructuralLoadCase>();
            loadC.Name = LName;
            loadC.PredefinedType = IfcLoadGroupTypeEnum.LOAD_CASE;

            // Create load group
            IfcStructuralLoadGroup loadG = model.Instances.New<IfcStructuralLoadGroup>();
            loadG.Name = LName;
            loadG.PredefinedType = IfcLoadGroupTypeEnum.LOAD_GROUP;

            if (LType == "DEAD")
            {
                loadC.ActionType = IfcActionTypeEnum.PERMANENT_G;
                loadC.ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G;
                // SelfWeightCoefficients takes three ratios. They are all zero except for DEAD+SW,
                // which uses (0, 0, -1).
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadG.ActionType = IfcActionTypeEnum.PERMANENT_G;
                loadG.ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G;
            }
            if (LType == "DEAD+SW")
            {
                loadC.ActionType = IfcActionTypeEnum.PERMANENT_G;
                loadC.ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G;
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(-1.0));
                loadG.ActionType = IfcActionTypeEnum.PERMANENT_G;
                loadG.ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G;
            }
            else if (LType == "PRESTRESSING")
            {
                loadC.ActionType = IfcActionTypeEnum.PERMANENT_G;
                loadC.ActionSource = IfcActionSourceTypeEnum.PRESTRESSING_P;
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadG.ActionType = IfcActionTypeEnum.PERMANENT_G;
                loadG.ActionSource = IfcActionSourceTypeEnum.PRESTRESSING_P;
            }
            else if (LType == "LIVE")
            {
                loadC.ActionType = IfcActionTypeEnum.VARIABLE_Q;
                loadC.ActionSource = IfcActionSourceTypeEnum.LIVE_LOAD_Q;
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadG.ActionType = IfcActionTypeEnum.VARIABLE_Q;
                loadG.ActionSource = IfcActionSourceTypeEnum.LIVE_LOAD_Q;
            }
            else if (LType == "WIND")
            {
                loadC.ActionType = IfcActionTypeEnum.VARIABLE_Q;
                loadC.ActionSource = IfcActionSourceTypeEnum.WIND_W;
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadG.ActionType = IfcActionTypeEnum.VARIABLE_Q;
                loadG.ActionSource = IfcActionSourceTypeEnum.WIND_W;
            }
            else if (LType == "SNOW")
            {
                loadC.ActionType = IfcActionTypeEnum.VARIABLE_Q;
                loadC.ActionSource = IfcActionSourceTypeEnum.SNOW_S;
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadG.ActionType = IfcActionTypeEnum.VARIABLE_Q;
                loadG.ActionSource = IfcActionSourceTypeEnum.SNOW_S;
            }
            else if (LType == "EARTHQUAKE")
            {
                loadC.ActionType = IfcActionTypeEnum.EXTRAORDINARY_A;
                loadC.ActionSource = IfcActionSourceTypeEnum.EARTHQUAKE_E;
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadC.SelfWeightCoefficients.Add(new IfcRatioMeasure(0.0));
                loadG.ActionType = IfcActionTypeEnum.EXTRAORDINARY_A;
                loadG.ActionSource = IfcActionSourceTypeEnum.EARTHQUAKE_E;
            }

            // Makes the case the group and the load group its member. The solve method reads this
            // link back through IsGroupedBy when the case name already exists.
            IfcRelAssignsToGroup rel = model.Instances.New<IfcRelAssignsToGroup>();
            rel.RelatingGroup = loadC;
            rel.RelatedObjects.Add(loadG);


            // Created with no members and returned, so that CreateNodalLoad can add each point
            // action to the load group through it.
            IfcRelAssignsToGroup groupAssignment = model.Instances.New<IfcRelAssignsToGroup>();
            groupAssignment.RelatingGroup = loadG;

            return groupAssignment;
        }

        /// <summary>
        /// Creates one point action in global coordinates carrying a single-force load, links it to
        /// the node whose Name equals nodeID, and adds it to LGroup's members.
        /// </summary>
        private static IfcStructuralPointAction CreateNodalLoad(IfcStore model, int nodeID, IfcRelAssignsToGroup LGroup,
                                                                double Fx, double Fy, double Fz, double Mx, double My, double Mz)
        {
            IfcStructuralPointAction nodalLoad = model.Instances.New<IfcStructuralPointAction>();
            nodalLoad.GlobalOrLocal = IfcGlobalOrLocalEnum.GLOBAL_COORDS;

            IfcStructuralLoadSingleForce load = model.Instances.New<IfcStructuralLoadSingleForce>();

            // Components are assigned only when nonzero, so zero forces and moments stay unset on
            // the load instead of being written as 0.
            if (Fx != 0.0)
            {
                load.ForceX = Fx;
            }
            if (Fy != 0.0)
            {
                load.ForceY = Fy;
            }
            if (Fz != 0.0)
            {
                load.ForceZ = Fz;
            }
            if (Mx != 0.0)
            {
                load.MomentX = Mx;
            }
            if (My != 0.0)
            {
                load.MomentY = My;
            }
            if (Mz != 0.0)
            {
                load.MomentZ = Mz;
            }
            nodalLoad.AppliedLoad = load;

            IfcRelConnectsStructuralActivity loadConnection = model.Instances.New<IfcRelConnectsStructuralActivity>();
            loadConnection.RelatedStructuralActivity = nodalLoad;
            // The node is found again by name here. The solve method has already confirmed that
            // this ID exists.
            IfcStructuralPointConnection point = model.Instances
                .FirstOrDefault<IfcStructuralPointConnection>(d => d.Name == nodeID.ToString());
            loadConnection.RelatingElement = point;

            LGroup.RelatedObjects.Add(nodalLoad);

            return nodalLoad;
        }

        /// <summary>
        /// Returns a capped cone and a thin pipe that together form a force arrow. The nine
        /// integers give the X, Y and Z axes of the cone plane, and the shaft offset is chosen from
        /// particular components of those axes.
        /// </summary>
        private static List<Brep> DrawArrow(double X, double Y, double Z, int dirXx, int dirYx, int dirZx,
                                            int dirXy, int dirYy, int dirZy, int dirXz, int dirYz, int dirZz, double scale)
        {

            List<Brep> arrowIcon = new List<Brep>();

            // Desl para cilindro da base
            double dislx = 0.0;
            double disly = 0.0;
            double dislz = 0.0;
            // Example with scale 1 and XAxis (0,-1,0), as used for positive FX: dislx is 1.7, so
            // the shaft runs from the node to X - 1.7, the same side as the cone's Z axis
            // (-1,0,0).
            if (dirYx == -1) { dislx = 1.7 * scale; }
            if (dirZx == -1) { dislx = -1.7 * scale; }

            // The Y and Z offsets are added to the node while the X offset is subtracted, which is
            // why the signs differ from the X case above.
            if (dirYz == 1) { disly = 1.7 * scale; }
            if (dirYz == -1) { disly = -1.7 * scale; }

            if (dirZz == 1) { dislz = 1.7 * scale; }
            if (dirZz == -1) { dislz = -1.7 * scale; }

            //------- Creating the load ARROW -------
            double height = 0.5;
            Plane conePlane = new Plane { OriginX = X, OriginY = Y, OriginZ = Z };
            conePlane.XAxis = new Vector3d(dirXx, dirYx, dirZx);
            conePlane.YAxis = new Vector3d(dirXy, dirYy, dirZy);
            conePlane.ZAxis = new Vector3d(dirXz, dirYz, dirZz);
            // The cone has radius 0.2 and height 0.5, both times scale. Its apex is at the node,
            // so with scale 2 the head reaches 1.0 back along the Z axis.
            Cone cone = new Cone() { Plane = conePlane, Radius = 0.2 * scale, Height = height * scale };
            Brep cone_brep = Brep.CreateFromCone(cone, true);
            arrowIcon.Add(cone_brep);

            //------- Creating the load ARROW BASE LINE -------
            Point3d ptTemp = new Point3d(X, Y, Z);
            Line ln = new Line(ptTemp, new Point3d(X - dislx, Y + disly, Z + dislz));
            LineCurve lnCurve = new LineCurve(ln);
            // Makes a tube of radius 0.01 times scale around the shaft line and keeps the first
            // brep the pipe call returns.
            Brep curveArrBase = Brep.CreatePipe(lnCurve, 0.01 * scale, false, PipeCapMode.None, true, 0.001, 0.001)[0];
            arrowIcon.Add(curveArrBase);

            return arrowIcon;
        }

        /// <summary>
        /// Returns a half-circle pipe plus a cone as the arrowhead, marking a moment. The arc plane
        /// is offset 0.9 times scale from the node, and the offset direction is chosen from
        /// components of the plane axes.
        /// </summary>
        private static List<Brep> DrawArc(double X, double Y, double Z, int dirXx, int dirYx, int dirZx, int dirXy,
                                          int dirYy, int dirZy, int dirXz, int dirYz, int dirZz, int aux, double scale)
        {
            List<Brep> arrowIcon = new List<Brep>();

            double dislx = 0.0;
            double disly = 0.0;
            double dislz = 0.0;
            double deslDislY = 0.0;
            double deslDislZ = 0.0;
            Vector3d vectorY = new Vector3d(1, 0, 0);


            // Case used for MX (XAxis (0,-1,0)): the arc is moved to -X. The cone is rotated about
            // (0,1,0) and lowered by 0.5 times scale.
            if (dirYx == -1)
            {
                dislx = 0.9 * scale;
                vectorY.X = 0.0;
                vectorY.Y = 1.0;
                vectorY.Z = 0.0;
                deslDislZ = 0.5 * scale;
            }
            // Case used for MY (ZAxis (0,1,0)): the arc is moved to +Y and the cone is lowered in
            // Z. vectorY stays at (1,0,0).
            if (dirYz == 1)
            {
                disly = 0.9 * scale;
                deslDislZ = 0.5 * scale;
            }
            // Case used for MZ (ZAxis (0,0,-1)): the arc is moved down and the cone is shifted
            // toward -Y instead.
            if (dirZz == -1)
            {
                dislz = -0.9 * scale;
                deslDislY = 0.5 * scale;
            }

            //------- Creating the load ICON -------
            double height = 0.5;
            Plane ArcPlane = new Plane { OriginX = X - dislx, OriginY = Y + disly, OriginZ = Z + dislz };
            ArcPlane.XAxis = new Vector3d(dirXx, dirYx, dirZx);
            ArcPlane.YAxis = new Vector3d(dirXy, dirYy, dirZy);
            ArcPlane.ZAxis = new Vector3d(dirXz, dirYz, dirZz);


            // Sweeps an angle of about pi, starting at the plane's X axis and turning toward its Y
            // axis, with radius 0.7 times scale. Example for MX with scale 1 at the origin: the
            // start is near (-0.9, -0.7, 0) and the end is near (-0.9, 0.7, 0).
            ArcCurve arcCurve1 = new ArcCurve(new Arc(ArcPlane, 0.7 * scale, 3.14159));
            var pipeGeo = Brep.CreatePipe(arcCurve1, 0.01 * scale, false, PipeCapMode.None, true, 0.001, 0.001);

            Brep arcBase = pipeGeo[0];
            arrowIcon.Add(arcBase);

            Plane ArrowArcPlane = new Plane(ArcPlane);
            // Only aux equal to 2 puts the cone at the arc's end; any other value, including -2,
            // puts it at the start. The plane's axes are copied from ArcPlane in both cases.
            if (aux == 2) { ArrowArcPlane.Origin = arcCurve1.PointAtEnd; }
            else { ArrowArcPlane.Origin = arcCurve1.PointAtStart; }
            // The shift moves the cone origin off the arc point. For the MX example with a
            // positive moment, the origin goes from (-0.9, 0.7, 0) to (-0.9, 0.7, -0.5).
            ArrowArcPlane.OriginY = ArrowArcPlane.OriginY - deslDislY;
            ArrowArcPlane.OriginZ = ArrowArcPlane.OriginZ - deslDislZ;
            // Rotates the plane about 90 degrees about vectorY through its own origin, which turns
            // the cone's axis out of the arc plane.
            ArrowArcPlane.Rotate(1.57079, vectorY);
            // The cone has the same 0.2 radius and 0.5 height, times scale, as the force
            // arrowheads, so both kinds of symbol match in size.
            Cone cone = new Cone() { Plane = ArrowArcPlane, Radius = 0.2 * scale, Height = height * scale };
            Brep cone_brep = Brep.CreateFromCone(cone, true);
            arrowIcon.Add(cone_brep);

            return arrowIcon;
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.nodalLoads;



        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("C9AF5CB8-044A-4F49-8FEF-3E4EE10915DB"); }

        }
    }
}
