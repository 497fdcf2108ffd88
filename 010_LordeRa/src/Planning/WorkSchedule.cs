/*
 * Adds a Grasshopper component that writes an IfcWorkSchedule under an existing work plan in an
 * IFC file. SolveMatchFEMInstance validates the duration and date-times, opens the file from the
 * incoming IfcBIM, and requires both a work plan and a work calendar of the given names before
 * creating anything. CreateWorkSchedule then ties the schedule to the plan in two ways. It is
 * declared in the project through the IfcRelDeclares named after the plan, and aggregated under
 * the plan itself through a new IfcRelAggregates. The file is saved over its own path, so
 * PlanningComponent and WorkCalendar must have run on it first.
 */
using System;
using Grasshopper.Kernel;
using IfcBIMmodel;
using Planning.Properties;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4x3.DateTimeResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProcessExtension;
using Xbim.IO;
using MatchFEM.Licensing;

namespace Planning
{
    public class WorkSchedule : MatchFEMBaseComponent
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public WorkSchedule()
          : base("Work Schedule", "IfcWorkSchedule", "Create an IfcWorkSchedule for a work plan of a construction or maintenance project", "MatchFEM", "04 MatchPlan")
        { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            // Matched exactly against IfcWorkPlan and IfcRelDeclares names, so it must equal the
            // name given to PlanningComponent.
            pManager.AddTextParameter("WorkPlan", "WP", "Name of the work plan", GH_ParamAccess.item);
            // Matched exactly against IfcWorkCalendar names; the calendar must exist for the
            // schedule to be created.
            pManager.AddTextParameter("WorkCalendar", "WC", "Name of the work calendar", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name of the work schedule", GH_ParamAccess.item);
            pManager.AddTextParameter("Description", "D", "Description of the work schedule", GH_ParamAccess.item);
            pManager.AddTextParameter("Purpose", "P", "Purpose of the work schedule", GH_ParamAccess.item);
            pManager.AddTextParameter("Duration", "Du", "Duration of the work schedule (PnYnMnDTnHnMnS)", GH_ParamAccess.item);
            pManager.AddTextParameter("Start", "S", "Start time of the work schedule (yyyy-MM-ddTHH:mm:ss)", GH_ParamAccess.item);
            pManager.AddTextParameter("Finish", "F", "Finish time of the work schedule (yyyy-MM-ddTHH:mm:ss)", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Work Schedule", "WS", "IfcWorkSchedule name", GH_ParamAccess.item);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            IfcBIM ifcb = null;
            string workplan = "";
            string workcalendar = "";
            string name = "";
            string description = "";
            string purpose = "";
            string duration = "";
            string start = "";
            string finish = "";

            // Inputs 0 to 8 are all required; any missing one ends the solve without a message.
            if (!DA.GetData(0, ref ifcb)) { return; }
            if (!DA.GetData(1, ref workplan)) { return; }
            if (!DA.GetData(2, ref workcalendar)) { return; }
            if (!DA.GetData(3, ref name)) { return; }
            if (!DA.GetData(4, ref description)) { return; }
            if (!DA.GetData(5, ref purpose)) { return; }
            if (!DA.GetData(6, ref duration)) { return; }
            if (!DA.GetData(7, ref start)) { return; }
            if (!DA.GetData(8, ref finish)) { return; }

            string validationMessage;
            // The checks run in the order duration, start, finish, and only the first failure is
            // reported; the file is not opened until all three pass.
            if (!PlanningValidationHelper.ValidateDuration(duration, out validationMessage)) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, validationMessage); return; }
            if (!PlanningValidationHelper.ValidateDateTime(start, "Start time", out validationMessage)) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, validationMessage); return; }
            if (!PlanningValidationHelper.ValidateDateTime(finish, "Finish time", out validationMessage)) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, validationMessage); return; }

            string ifcPath = ifcb.Path;
            XbimEditorCredentials credentials = ifcb.credentials;
            // A try/finally replaces a using block here; the early returns below still pass
            // through finally, so the store is disposed without saving.
            var Model = IfcStore.Open(ifcPath, credentials);
            try
            {
                // The first plan with this exact name is accepted, so duplicates from repeated
                // PlanningComponent runs raise no error.
                var existingWorkPlan = Model.Instances.FirstOrDefault<Xbim.Ifc4x3.ProcessExtension.IfcWorkPlan>(d => d.Name == workplan);
                if (existingWorkPlan == null)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "WorkPlan '" + workplan + "' does not exist in the IFC file");
                    return;
                }

                // The calendar is looked up by exact name and must exist; a missing one stops the
                // solve here with nothing saved.
                var existingWorkCalendar = Model.Instances.FirstOrDefault<Xbim.Ifc4x3.ProcessExtension.IfcWorkCalendar>(d => d.Name == workcalendar);
                if (existingWorkCalendar == null)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "WorkCalendar '" + workcalendar + "' does not exist in the IFC file");
                    return;
                }

                IfcOwnershipUtils.ReuseExistingOwnerHistory(Model);

                IfcBIM output;
                // The schedule and both relationships are created in one transaction, committed
                // before SaveAs writes the file.
                using (var txn = Model.BeginTransaction("Creating Work Schedule"))
                {
                    CreateWorkSchedule(Model, name, description, purpose, duration, start, finish, workplan);
                    txn.Commit();
                }

                // Overwrites the input file; repeated runs add further schedules with the same
                // name.
                Model.SaveAs(ifcPath, StorageType.Ifc, null);
                output = new IfcBIM(ifcPath: ifcPath, credentials: credentials);
                DA.SetData(0, output);

            }
            finally
            {
                Model?.Dispose();
            }

            // Set only when the try block finished without an early return or exception.
            DA.SetData(1, name);
        }

        /// <summary>
        /// WPname is used twice: to find the plan object for aggregation, and to find the declaring
        /// relationship named after it.
        /// </summary>
        private static IfcWorkSchedule CreateWorkSchedule(IfcStore model, string name, string description, string purpose, string duration, string start, string finish, string WPname)
        {

            var workschedule = model.Instances.New<IfcWorkSchedule>();

            workschedule.Name = name;
            workschedule.Description = description;
            // CreationDate records the local time of this run in the validated yyyy-MM-ddTHH:mm:ss
            // form.
            workschedule.CreationDate = PlanningValidationHelper.GetCurrentDateTimeISO();
            workschedule.Purpose = purpose;
            workschedule.Duration = duration;
            workschedule.StartTime = start;
            workschedule.FinishTime = finish;

            // The aggregation takes the schedule's name, unlike the declaring relationship, which
            // carries the plan's name.
            var relAggr = model.Instances.New<IfcRelAggregates>();
            relAggr.Name = name;
            // Picks the first plan with this name, the same match SolveMatchFEMInstance checked.
            var workplan = model.Instances.FirstOrDefault<IfcWorkPlan>(d => d.Name == WPname);
            // Declares the schedule in the plan's project context; this needs the IfcRelDeclares
            // that PlanningComponent created under the same name.
            model.Instances.FirstOrDefault<IfcRelDeclares>(d => d.Name == WPname).RelatedDefinitions.Add(workschedule);
            // In IFC aggregation the plan is the whole and the schedule a part, so the schedule
            // appears in the plan's decomposition.
            relAggr.RelatingObject = workplan;
            relAggr.RelatedObjects.Add(workschedule);

            return workschedule;
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.schedule;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("FEE0B915-71F6-48EC-A80C-656DAD6865A8"); }
        }
    }
}
