/*
 * Adds constant surface loads to chosen shell members of an IFC structural-analysis model stored
 * on disk, writes the file back, and outputs arrow breps that preview each load.
 * SolveMatchFEMInstance checks the inputs, opens the store, and reads each shell's plane origin.
 * Inside one transaction it reuses or creates the named load case through CreateLoadCaseGroup,
 * then calls CreateShellLoad once for each shell. After saving, it calls DrawShellLoadVisuals for
 * each shell. Shell IDs are matched against the integer parsed from each
 * IfcStructuralSurfaceMember's Name, and the ID and value lists are paired by index.
 */
using Grasshopper.Kernel;
using IfcBIMmodel;
using MatchFEM.Licensing;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

using Xbim.Ifc4.StructuralAnalysisDomain;
using Xbim.Common;
using Xbim.IO;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.StructuralLoadResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.TopologyResource;

namespace Structure
{
    public class ShellLoads : MatchFEMBaseComponent
    {
        public ShellLoads()
          : base(
            "Shell Loads",
            "Shell Loads",
            "Assign shell loads to an IFC structural model",
            "MatchFEM",
            "07 MatchStructure")
        {
        }

        /// <summary>
        /// Registration order sets the indices 0 to 6 that SolveMatchFEMInstance reads. Sid and LV
        /// are lists paired item by item, and every other input is a single item.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddTextParameter("Load Case", "LC", "Name of the load case", GH_ParamAccess.item);
            pManager.AddTextParameter("Load Type", "LT", "Source type of the load (DEAD, DEAD+SW, LIVE, WIND, SNOW, PRESTRESSING, EARTHQUAKE)", GH_ParamAccess.item);
            pManager.AddTextParameter("Load Direction", "LD", "Direction of the shell loads (PX, PY, PZ)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("ShellsIDs", "Sid", "Shells IDs to apply shell loads", GH_ParamAccess.list);
            pManager.AddNumberParameter("Load Value", "LV", "Value of the shell loads in kN/m2", GH_ParamAccess.list);
            pManager.AddNumberParameter("Display Scale", "DS", "Display scale of the applied shell loads", GH_ParamAccess.item);
            
        }
        /// <summary>
        /// Output 0 is a fresh IfcSA built from the same path and credentials after the save.
        /// Output 1 is a flat list holding up to two breps (pipe and cone) per nonzero load.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddBrepParameter("Loads View", "LV", "View of the created shell loads", GH_ParamAccess.list);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcBIM")) return;
            IfcSA ifcModel = null;
            string loadName = null;
            string loadType = null;
            string loadDir= null;
            List< int > shellIDs = new List<int>();
            List<double> loadValues = new List<double>();
            double displayScale = 0;





            // If any GetData call fails, the solve ends here with no message and no outputs set.
            if (!DA.GetData(0, ref ifcModel)) return;
            if (!DA.GetData(1, ref loadName)) return;
            if (!DA.GetData(2, ref loadType)) return;
            if (!DA.GetData(3, ref loadDir)) return;
            if (!DA.GetDataList(4, shellIDs)) return;
            if (!DA.GetDataList(5, loadValues)) return;
            if (!DA.GetData(6, ref displayScale)) return;

            // Contains is case-sensitive, so "dead" or "pz" are rejected here even though
            // DrawShellLoadVisuals upper-cases the direction.
            var validLoadTypes = new List<string>() { "DEAD", "DEAD+SW", "LIVE", "WIND", "SNOW", "PRESTRESSING", "EARTHQUAKE" };
            var validLoadDirection = new List<string>() { "PX", "PY", "PZ" };





            if (!validLoadTypes.Contains(loadType))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "A load type is not a standard cases, please read input description");
                return;
            }
            if (!validLoadDirection.Contains(loadDir))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "A load direction is not a standard cases, please read input description");
                return;
            }
            // Each shell ID must have exactly one load value, because both later loops index the
            // two lists with the same i.
            if (shellIDs.Count != loadValues.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All list inputs must have the same number of items");
                return;
            }
            // The scale multiplies every arrow dimension in DrawShellLoadVisuals. A zero or
            // negative value would collapse the arrows or flip them.
            if (displayScale <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Display scale must be greater than 0");
                return;
            }



            // The path and credentials are used three times: to open the store, to save it, and to
            // build the output model.
            string path = ifcModel.Path;
            Xbim.Ifc.XbimEditorCredentials creds = ifcModel.Credentials;
            List<Point3d> shellCenters = new List<Point3d>();
            List<Brep> geometries;




            using (var model = IfcStore.Open(path, creds))
            {


                // Keys come from int.Parse on each member's Name. A non-numeric name throws
                // FormatException, and two members whose names parse to the same number make
                // ToDictionary throw ArgumentException.
                var structuredSurfaceMembers = model.Instances.OfType<IfcStructuralSurfaceMember>().ToDictionary(f => int.Parse(f.Name), f => f);

                // Except is a set difference, so a missing ID repeated in the input is reported
                // once. The return happens before any transaction, so the file is left unchanged.
                var missingIds = shellIDs.Except(structuredSurfaceMembers.Keys).ToList();
                if (missingIds.Any())
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The following shell IDs were not found: {string.Join(", ", missingIds)}");
                    return;
                }


                // The point stored is the origin of the IfcPlane under the first item of the first
                // representation, not a computed centroid. A repeated shell ID adds its point
                // again, keeping shellCenters aligned with shellIDs.
                foreach (var shell in shellIDs)
                {

                    var surface = structuredSurfaceMembers[shell];
                    var faceSurface =
                        surface.Representation.Representations[0].Items[0] as IfcFaceSurface;
                    var faceBasedSurface =
                        faceSurface.FaceSurface as IfcPlane;
                    var cartesianPoint = faceBasedSurface.Position.Location;
                    var shellCenter = new Point3d(cartesianPoint.X, cartesianPoint.Y, cartesianPoint.Z);
                    shellCenters.Add(shellCenter);
                }



                IfcOwnershipUtils.ReuseExistingOwnerHistoryStructural(model);
                // All new load entities are created inside this single transaction, so the whole
                // batch is committed together.
                using (var txn = model.BeginTransaction("Creating content"))
                {






                    // An existing case is matched by Name only. When it is found, the loadType
                    // input is ignored and the case keeps the action type it was created with.
                    var Lcase = model.Instances.FirstOrDefault<IfcStructuralLoadCase>(lc => lc.Name == loadName);
                    IfcRelAssignsToGroup LGroup;


                    if (Lcase == null)
                    {
                        LGroup = CreateLoadCaseGroup(model, loadName, loadType);
                    }
                    else
                    {
                        // This follows the structure CreateLoadCaseGroup builds. The case's first
                        // grouping relationship holds the load group, and the relationship whose
                        // RelatingGroup is that group is the one new actions get added to.
                        var listGroups = Lcase.IsGroupedBy.ToList();
                        var loadGroup = listGroups[0].RelatedObjects.First();
                        LGroup = model.Instances.FirstOrDefault<IfcRelAssignsToGroup>(rel => rel.RelatingGroup == loadGroup);

                    }

                    // Index i pairs shellIDs[i] with loadValues[i]. Each call adds one new planar
                    // action, so running the solve again on the same file adds duplicate loads.
                    for (int i = 0; i < shellIDs.Count; i++)
                    {
                        CreateShellLoad(model, shellIDs[i], LGroup, loadDir, loadValues[i]);

                    }



                    // The new entities are committed here, before SaveAs writes them out.
                    txn.Commit();
                }





                // The file the model was opened from is overwritten.
                model.SaveAs(path, StorageType.Ifc);
                var updatedModel = new IfcSA(path, creds);
                DA.SetData(0, updatedModel);




            }


            // Drawing happens after the store is disposed, using only the points collected
            // earlier. Those points are in shellIDs order, so index i matches loadValues[i].
            geometries = new List<Brep>();
            for (int i = 0; i < shellIDs.Count; i++)
            {
                geometries.AddRange(DrawShellLoadVisuals(shellCenters[i], loadValues[i], loadDir, displayScale));
            }
            DA.SetDataList(1, geometries);        }


        /// <summary>
        /// Builds a pipe and a cone along the global axis of the load. The arrow size depends only
        /// on scale, never on the load magnitude. With scale 2 the pipe radius is 0.02, the arrow
        /// length 3.4, the cone height 1.0 and the cone radius 0.4. A positive load starts at the
        /// shell point and points away along +axis.
        /// </summary>
        private static List<Brep> DrawShellLoadVisuals(Point3d shellCenter, double loadValue, string loadDir, double scale)
        {

            var breps = new List<Brep>();           
            const double baseArrowLength = 1.7;
            const double baseTriangleLength = 0.5;
            const double baseTip = 0.2;

            // Loads within 1e-9 of zero produce no breps, so output 1 can hold fewer items than
            // there are shells.
            if (Math.Abs(loadValue) < 1e-9)
                return breps;

            Vector3d dir;
            switch (loadDir.ToUpper())
            {
                case "PX": dir = Vector3d.XAxis; break;
                case "PY": dir = Vector3d.YAxis; break;
                case "PZ": dir = Vector3d.ZAxis; break;
                default: throw new ArgumentException("LoadDir must be PX, PY, or PZ.");
            }

            // A negative value reverses the arrow so it points along the negative axis.
            if (loadValue < 0)
                dir.Reverse();

            double pipeRadius = .01 * scale;
            double arrowLength = baseArrowLength * scale;
            double cutHeight = baseTriangleLength * scale;    //cone height
            double tipRadius = baseTip * scale;



            //if arrow - cone height is bigger than the arrow length, set it to 0.3 * arrowLength
            if (cutHeight >= arrowLength) cutHeight = arrowLength * 0.3;


            Point3d start = shellCenter;
            ////if load  is in PZ and is  <  0
            if (loadDir.ToUpper() == "PZ" && loadValue < 0)
            {
                start = shellCenter - dir * arrowLength;
            }



            Point3d arrowEnd = start + dir * arrowLength;
            // The pipe stops short of the tip by the cone height, leaving room for the cone.
            Point3d pipeEnd = arrowEnd - dir * cutHeight;

            var pipeCurve = new LineCurve(start, pipeEnd);



            // Only the first returned brep is kept. A null or empty result adds no pipe but the
            // cone is still drawn.
            var pipeBreps = Brep.CreatePipe(pipeCurve, pipeRadius, true, PipeCapMode.Flat, true, 0.01, 0.01);
            if (pipeBreps != null && pipeBreps.Length > 0)
                breps.Add(pipeBreps[0]);

            // The cone's apex sits at the plane origin (arrowEnd) with its axis along dir. The
            // negative height puts the base back at pipeEnd, so the cone points in the load
            // direction.
            Plane conePlane = new Plane(arrowEnd, dir);
            // Create the cone using plane, height, and radius
            var cone = new Cone(conePlane, -cutHeight, tipRadius);
            var conetBrep = cone.ToBrep(true);
            if (conetBrep != null)
                breps.Add(conetBrep);


            return breps;
        }




        /// <summary>
        /// Creates a load case and a load group with the same name, sets both to the action type
        /// and source chosen by LType, and links them with AssCase. The returned AssGroup starts
        /// with no related objects; CreateShellLoad fills it with planar actions. An LType matching
        /// none of the branches leaves the action fields and self-weight coefficients unset.
        /// </summary>
        private static IfcRelAssignsToGroup CreateLoadCaseGroup(IfcStore model, string LName, string LType)
        {
            //creates the element and gets the interfaces needed to define it
            IfcStructuralLoadCase LCase = model.Instances.New<IfcStructuralLoadCase>();
            LCase.Name = LName;
            LCase.PredefinedType = IfcLoadGroupTypeEnum.LOAD_CASE;

            //creates the element and gets the interfaces needed to define it
            IfcStructuralLoadGroup LGroup = model.Instances.New<IfcStructuralLoadGroup>();
            LGroup.Name = LName;
            LGroup.PredefinedType = IfcLoadGroupTypeEnum.LOAD_GROUP;

            // Each of the three coefficients added here is zero, so DEAD carries no self-weight
            // factor. This differs from DEAD+SW below.
            if (LType == "DEAD")
            {
                LCase.ActionType =  IfcActionTypeEnum.PERMANENT_G;
                LCase.ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G;
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LGroup.ActionType = IfcActionTypeEnum.PERMANENT_G;
                LGroup.ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G;


            }
            if (LType == "DEAD+SW")
            {
                LCase.ActionType = IfcActionTypeEnum.PERMANENT_G;
                LCase.ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G;
                // These are self-weight factors in the order x, y, z. DEAD+SW sets only z to -1,
                // which means self-weight acts downward. Every other type uses three zeros.
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(-1));
                LGroup.ActionType = IfcActionTypeEnum.PERMANENT_G;
                LGroup.ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G;

            }
            if (LType == "PRESTRESSING")
            {
                LCase.ActionType = IfcActionTypeEnum.PERMANENT_G;
                LCase.ActionSource = IfcActionSourceTypeEnum.PRESTRESSING_P;
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LGroup.ActionType = IfcActionTypeEnum.PERMANENT_G;
                LGroup.ActionSource = IfcActionSourceTypeEnum.PRESTRESSING_P;

            }
            if (LType == "LIVE")
            {
                LCase.ActionType = IfcActionTypeEnum.VARIABLE_Q;
                LCase.ActionSource = IfcActionSourceTypeEnum.LIVE_LOAD_Q;
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LGroup.ActionType =  IfcActionTypeEnum.VARIABLE_Q;
                LGroup.ActionSource = IfcActionSourceTypeEnum.LIVE_LOAD_Q;


            }
            if (LType == "WIND")
            {
                LCase.ActionType = IfcActionTypeEnum.VARIABLE_Q;
                LCase.ActionSource = IfcActionSourceTypeEnum.WIND_W;
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LGroup.ActionType = IfcActionTypeEnum.VARIABLE_Q;
                LGroup.ActionSource = IfcActionSourceTypeEnum.WIND_W;
            }
            if (LType == "SNOW")
            {
                LCase.ActionType = IfcActionTypeEnum.VARIABLE_Q;
                LCase.ActionSource = IfcActionSourceTypeEnum.SNOW_S;
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LGroup.ActionType =  IfcActionTypeEnum.VARIABLE_Q;
                LGroup.ActionSource = IfcActionSourceTypeEnum.SNOW_S;
            }
            if (LType == "EARTHQUAKE")
            {
                LCase.ActionType =  IfcActionTypeEnum.EXTRAORDINARY_A;
                LCase.ActionSource = IfcActionSourceTypeEnum.EARTHQUAKE_E;
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
                LGroup.ActionType = IfcActionTypeEnum.EXTRAORDINARY_A;
                LGroup.ActionSource = IfcActionSourceTypeEnum.EARTHQUAKE_E;


            }

            // This case-to-group link is what the existing-case branch in SolveMatchFEMInstance
            // later reads back through IsGroupedBy.
            IfcRelAssignsToGroup AssCase = model.Instances.New<IfcRelAssignsToGroup>();
            AssCase.RelatingGroup = LCase;
            AssCase.RelatedObjects.Add(LGroup);

            IfcRelAssignsToGroup AssGroup = model.Instances.New<IfcRelAssignsToGroup>();
            AssGroup.RelatingGroup = LGroup;
            return AssGroup;

        }

        /// <summary>
        /// Creates one constant planar action in global coordinates and true length. Only the force
        /// component named by LoadDir is set, and the other two stay unset. The action is then
        /// connected to the shell whose Name equals the ID's string form and added to LGroup.
        /// </summary>
        private static IfcStructuralPlanarAction CreateShellLoad(IfcStore model, int shellID,  IfcRelAssignsToGroup LGroup, string LoadDir, double LoadValue)
        {

            //A constant IfcGlobalOrLocalEnum value, indicating if the assigned loads are given in global or local coordinates. 
            IfcStructuralPlanarAction PlanarAction = model.Instances.New<IfcStructuralPlanarAction>();
            PlanarAction.GlobalOrLocal = IfcGlobalOrLocalEnum.GLOBAL_COORDS;
            PlanarAction.PredefinedType = IfcStructuralSurfaceActivityTypeEnum.CONST;
            PlanarAction.ProjectedOrTrue = IfcProjectedOrTrueLengthEnum.TRUE_LENGTH;

            //Load Insertion
            IfcStructuralLoadPlanarForce PlanarForce = model.Instances.New<IfcStructuralLoadPlanarForce>();
            PlanarAction.AppliedLoad = PlanarForce;
            if (LoadDir == "PX") PlanarForce.PlanarForceX = LoadValue;
            else if (LoadDir == "PY") PlanarForce.PlanarForceY = LoadValue;
            else if (LoadDir == "PZ") PlanarForce.PlanarForceZ = LoadValue;

            //Association to shell
            IfcRelConnectsStructuralActivity RelConnect = model.Instances.New<IfcRelConnectsStructuralActivity>();
            RelConnect.RelatedStructuralActivity = PlanarAction;
            var rightShell = model.Instances
                .FirstOrDefault<IfcStructuralSurfaceMember>(surf => (surf.Name == shellID.ToString()));
            RelConnect.RelatingElement = rightShell;

            // Adding the action to the relationship's RelatedObjects puts it in the load group,
            // and so under the load case.
            LGroup.RelatedObjects.Add(PlanarAction);
            return PlanarAction;

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.shellLoads;
            }
        }

        /// <summary>
        /// Grasshopper uses this GUID to find the component in saved definitions, so changing it
        /// breaks existing files that use the component.
        /// </summary>
        public override Guid ComponentGuid
        {
          get { return new Guid("F4240A19-1BE9-49FB-A6E5-CF7799A33925"); }
        }
    }
}
