/*
 * Adds a Grasshopper component that writes a new IfcWorkPlan into an IFC file on disk and passes
 * the updated file on. SolveMatchFEMInstance reads seven required inputs and checks the duration
 * and both date-times with PlanningValidationHelper. It then opens the file, creates the plan
 * inside one transaction through CreateWorkPlan, and saves over the same path. The plan is
 * declared in the first IfcProject through an IfcRelDeclares that carries the plan's name.
 * WorkCalendar and WorkSchedule later find that relationship by the same name, so this component
 * must run on a file before them.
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
    public class PlanningComponent : MatchFEMBaseComponent
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public PlanningComponent()
          : base("Work Plan", "IfcWorkPlan", "Create an IfcWorkPlan for a construction or maintenance project", "MatchFEM", "04 MatchPlan")
        { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input indices 0 to 6 follow this registration order and are read by the same indices
            // in SolveMatchFEMInstance, so reordering these lines means renumbering the GetData
            // calls.
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name of the work plan", GH_ParamAccess.item);
            pManager.AddTextParameter("Description", "D", "Description of the work plan", GH_ParamAccess.item);
            pManager.AddTextParameter("Purpose", "P", "Purpose of the work plan", GH_ParamAccess.item);
            // Only the format hint is given here; the actual check is XmlConvert's duration
            // parsing in PlanningValidationHelper.
            pManager.AddTextParameter("Duration", "Du", "Duration of the work plan (PnYnMnDTnHnMnS)", GH_ParamAccess.item);
            pManager.AddTextParameter("Start", "S", "Start time of the work plan (yyyy-MM-ddTHH:mm:ss)", GH_ParamAccess.item);
            pManager.AddTextParameter("Finish", "F", "Finish time of the work plan (yyyy-MM-ddTHH:mm:ss)", GH_ParamAccess.item);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output 0 is a fresh IfcBIM for the same path, so downstream components reopen the
            // file that now holds the plan; output 1 is the plan name, which WorkCalendar and
            // WorkSchedule take as their WorkPlan input.
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Work Plan", "WP", "IfcWorkPlan name", GH_ParamAccess.item);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            IfcBIM ifcb = null;
            string name = "";
            string description = "";
            string purpose = "";
            string duration = "";
            string start = "";
            string finish = "";

            // Every input is required: if any is missing, the solve ends with no message and no
            // outputs set.
            if (!DA.GetData(0, ref ifcb)) { return; }
            if (!DA.GetData(1, ref name)) { return; }
            if (!DA.GetData(2, ref description)) { return; }
            if (!DA.GetData(3, ref purpose)) { return; }
            if (!DA.GetData(4, ref duration)) { return; }
            if (!DA.GetData(5, ref start)) { return; }
            if (!DA.GetData(6, ref finish)) { return; }

            string validationMessage;
            // Validation runs before the file is opened, so a bad duration or date-time leaves the
            // file untouched, and only the first failing field is reported.
            if (!PlanningValidationHelper.ValidateDuration(duration, out validationMessage)) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, validationMessage); return; }
            if (!PlanningValidationHelper.ValidateDateTime(start, "Start time", out validationMessage)) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, validationMessage); return; }
            if (!PlanningValidationHelper.ValidateDateTime(finish, "Finish time", out validationMessage)) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, validationMessage); return; }

            // The model is reopened from the path carried by the incoming IfcBIM, using its
            // credentials.
            string ifcPath = ifcb.Path;
            XbimEditorCredentials credentials = ifcb.credentials;
            var Model = IfcStore.Open(ifcPath, credentials);
            try
            {
                IfcOwnershipUtils.ReuseExistingOwnerHistory(Model);

                IfcBIM output;
                // Xbim edits happen inside a transaction, and the commit comes before SaveAs so
                // the new entities are part of what gets written.
                using (var txn = Model.BeginTransaction("Creating Work Plan"))
                {
                    CreateWorkPlan(Model, name, description, purpose, duration, start, finish);
                    txn.Commit();
                }

                // Saving to ifcPath overwrites the input file in place, so running the component
                // twice adds a second plan with the same name, and later name lookups take the
                // first match.
                Model.SaveAs(ifcPath, StorageType.Ifc, null);
                output = new IfcBIM(ifcPath: ifcPath, credentials: credentials);
                DA.SetData(0, output);

            }
            finally
            {
                // The store is disposed even if creation or saving throws; the exception then
                // propagates and neither output is set.
                Model?.Dispose();
            }

            // The name output is set after the store is closed, and only when no exception
            // occurred.
            DA.SetData(1, name);
        }

        /// <summary>
        /// Builds the plan and its declaring relationship in the caller's open transaction, giving
        /// both the caller's name.
        /// </summary>
        private static IfcWorkPlan CreateWorkPlan(IfcStore model, string name, string description, string purpose, string duration, string start, string finish)
        {
            // The first IfcProject found in the model becomes the context the plan is declared in.
            var project = model.Instances.FirstOrDefault<IfcProject>();

            var workplan = model.Instances.New<IfcWorkPlan>();

            workplan.Name = name;
            workplan.Description = description;
            // CreationDate is the local time of this run, in the same yyyy-MM-ddTHH:mm:ss form as
            // the inputs, rather than a user value.
            workplan.CreationDate = PlanningValidationHelper.GetCurrentDateTimeISO();
            workplan.Purpose = purpose;
            workplan.Duration = duration;
            workplan.StartTime = start;
            workplan.FinishTime = finish;

            // The relationship is named after the plan because WorkCalendar and WorkSchedule
            // locate it by that name to declare their own entities in the same project context.
            var relDecl = model.Instances.New<IfcRelDeclares>();
            relDecl.Name = name;
            relDecl.RelatingContext = project;
            relDecl.RelatedDefinitions.Add(workplan);

            return workplan;
        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.plan;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("F6BF8394-A577-4860-A4E9-04FDAC929671"); }
        }
    }
}
