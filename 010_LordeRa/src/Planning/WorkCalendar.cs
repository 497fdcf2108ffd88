/*
 * Adds a Grasshopper component that writes an IfcWorkCalendar with one working-time period into an
 * existing IFC file. SolveMatchFEMInstance validates the start and finish date-times, opens the
 * file named by the incoming IfcBIM, and requires an IfcWorkPlan with the given name. It then
 * creates the calendar in a transaction and saves over the same path. The calendar is not linked
 * to the plan directly: it is added to the IfcRelDeclares that PlanningComponent created under the
 * plan's name, which places it in the same project context. The file must therefore already hold a
 * plan made by PlanningComponent.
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
    public class WorkCalendar : MatchFEMBaseComponent
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public WorkCalendar()
          : base("Work Calendar", "IfcWorkCalendar", "Define an IfcWorkCalendar for working and non-working time periods for tasks and resources", "MatchFEM", "04 MatchPlan")
        { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            // Matched exactly against both IfcWorkPlan.Name and IfcRelDeclares.Name; normally
            // wired from the Work Plan output of PlanningComponent.
            pManager.AddTextParameter("WorkPlan", "WP", "Name of the work plan", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name of the work calendar", GH_ParamAccess.item);
            pManager.AddTextParameter("Description", "D", "Description of the work calendar", GH_ParamAccess.item);
            pManager.AddTextParameter("Start", "S", "Start date of the work calendar (yyyy-MM-ddTHH:mm:ss)", GH_ParamAccess.item);
            pManager.AddTextParameter("Finish", "F", "Finish date of the work calendar (yyyy-MM-ddTHH:mm:ss)", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Work Calendar", "WC", "IfcWorkCalendar name", GH_ParamAccess.item);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            IfcBIM ifcb = null;
            string workplan = "";
            string name = "";
            string description = "";
            string start = "";
            string finish = "";

            // All six inputs are required; a missing one ends the solve without a message.
            if (!DA.GetData(0, ref ifcb)) { return; }
            if (!DA.GetData(1, ref workplan)) { return; }
            if (!DA.GetData(2, ref name)) { return; }
            if (!DA.GetData(3, ref description)) { return; }
            if (!DA.GetData(4, ref start)) { return; }
            if (!DA.GetData(5, ref finish)) { return; }

            string validationMessage;
            // Only the date-times are validated, while name and description are written as given.
            // A value that passes is 19 characters long, which the Substring calls in
            // CreateWorkCalendar rely on.
            if (!PlanningValidationHelper.ValidateDateTime(start, "Start date", out validationMessage)) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, validationMessage); return; }
            if (!PlanningValidationHelper.ValidateDateTime(finish, "Finish date", out validationMessage)) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, validationMessage); return; }

            string ifcPath = ifcb.Path;
            XbimEditorCredentials credentials = ifcb.credentials;
            // A using block closes the store here, so every return inside it, including the
            // missing-plan case, still disposes it.
            using (var Model = IfcStore.Open(ifcPath, credentials))
            {
                // The string comparison is exact and case-sensitive; if several plans share the
                // name, the first one found satisfies the check.
                var existingWorkPlan = Model.Instances.FirstOrDefault<Xbim.Ifc4x3.ProcessExtension.IfcWorkPlan>(d => d.Name == workplan);
                if (existingWorkPlan == null)
                {
                    // Returning here leaves the file unsaved and sets neither output, not even the
                    // calendar name.
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "WorkPlan '" + workplan + "' does not exist in the IFC file");
                    return;
                }

                IfcOwnershipUtils.ReuseExistingOwnerHistory(Model);

                IfcBIM output;
                using (var txn = Model.BeginTransaction("Creating Work Calendar"))
                {
                    CreateWorkCalendar(Model, name, description, start, finish, workplan);
                    txn.Commit();
                }
                // Overwrites the input file; each run adds another calendar even if one with this
                // name already exists.
                Model.SaveAs(ifcPath, StorageType.Ifc);
                output = new IfcBIM(ifcPath: ifcPath, credentials: credentials);
                DA.SetData(0, output);
            }
            // Reached only when the block above completed without returning.
            DA.SetData(1, name);
        }

        /// <summary>
        /// Creates the calendar and its single IfcWorkTime inside the caller's transaction; WPname
        /// selects the declaring relationship the calendar joins.
        /// </summary>
        private static IfcWorkCalendar CreateWorkCalendar(IfcStore model, string name, string description, string start, string finish, string WPname)
        {
            var workcalendar = model.Instances.New<IfcWorkCalendar>();

            workcalendar.Name = name;
            workcalendar.Description = description;

            var worktime = model.Instances.New<Xbim.Ifc4x3.DateTimeResource.IfcWorkTime>();
            // The work time keeps the dates of the start and finish date-times
            worktime.StartDate = start.Substring(0, 10);
            // For a validated value of the form yyyy-MM-ddTHH:mm:ss, characters 0 to 9 are the
            // date, so the T at index 10 and the time after it are dropped.
            worktime.FinishDate = finish.Substring(0, 10);
            workcalendar.WorkingTimes.Add(worktime);

            // This needs an IfcRelDeclares whose name equals the plan name, as PlanningComponent
            // creates; adding the calendar to it declares the calendar in the plan's project
            // context.
            model.Instances.FirstOrDefault<Xbim.Ifc4x3.Kernel.IfcRelDeclares>(d => d.Name == WPname).RelatedDefinitions.Add(workcalendar);
            return workcalendar;
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.calendar;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("411C0BF3-61CA-412E-B0CC-5A74C0066CDC"); }
        }
    }
}
