/*
 * Grasshopper component that adds IFC tasks to a model file and links each one to a named work
 * schedule, to built elements and to a work calendar. SolveTaldeLorInstance reads twelve inputs by
 * position and checks them in a fixed order: required list sizes, optional list sizes, status
 * values, then duration and date formats. Any failure posts an error and stops before the file is
 * opened. It then opens the model from its stored path, finds the schedule and calendar, and calls
 * CreateTask once per name inside one transaction. Finally it saves over the same path and outputs
 * a new IfcBIM wrapper plus the input names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using IfcBIMmodel;
using TaldeLor.Licensing;
using Planning.Properties;
using Xbim.Ifc;
using Xbim.IO;
using Xbim.Ifc4x3.DateTimeResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProcessExtension;
using Xbim.Ifc4x3.ProductExtension;

namespace Planning
{
    /// <summary>
    /// Inherits from TaldeLorBaseComponent, which drives SolveTaldeLorInstance, so the solve logic
    /// lives in that override rather than in SolveInstance.
    /// </summary>
    public class Task : TaldeLorBaseComponent
    {
        public Task()
          : base("Tasks", "IfcTask", "Create IfcTasks for identifiable units of work to be carried out in a construction or maintenance project", "TaldeLor", "04 MatchPlan")
        {
        }

        /// <summary>
        /// Status strings are matched exactly and case-sensitively, so "started" or " STARTED"
        /// fails ValidateStatuses.
        /// </summary>
        private static readonly List<string> VALID_STATUS_TYPES = new List<string>
        {
            "NOTSTARTED",
            "STARTED",
            "COMPLETED"
        };

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input positions 0 to 11 are read by index in SolveTaldeLorInstance and in the
            // Optional loop below, so inserting or reordering a parameter shifts every one of
            // those reads.
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("WorkSchedule", "WS", "Name of the work schedule", GH_ParamAccess.item);

            // Required inputs
            pManager.AddTextParameter("Name", "N", "Name of the tasks", GH_ParamAccess.list);
            pManager.AddTextParameter("Description", "D", "Description of the tasks", GH_ParamAccess.list);
            pManager.AddTextParameter("Status", "St", "Status of the tasks (NOTSTARTED, STARTED, COMPLETED)", GH_ParamAccess.list);

            // Optional time inputs
            pManager.AddTextParameter("Schedule Duration", "SD", "Schedule duration of the tasks (PnYnMnDTnHnMnS)", GH_ParamAccess.list);
            pManager.AddTextParameter("Schedule Start", "SS", "Schedule start time of the tasks (yyyy-MM-ddTHH:mm:ss)", GH_ParamAccess.list);
            pManager.AddTextParameter("Schedule Finish", "SF", "Schedule finish time of the tasks (yyyy-MM-ddTHH:mm:ss)", GH_ParamAccess.list);
            pManager.AddTextParameter("Actual Duration", "AD", "Actual duration of the tasks (PnYnMnDTnHnMnS)", GH_ParamAccess.list);
            pManager.AddTextParameter("Actual Start", "AS", "Actual start time of the tasks (yyyy-MM-ddTHH:mm:ss)", GH_ParamAccess.list);
            pManager.AddTextParameter("Actual Finish", "AF", "Actual finish time of the tasks (yyyy-MM-ddTHH:mm:ss)", GH_ParamAccess.list);

            // Input for elements 
            pManager.AddTextParameter("Elements", "E", "Elements related to the tasks (GlobalIds)", GH_ParamAccess.tree);

            // Make time inputs optional
            for (int i = 5; i <= 10; i++)
            {
                // Indices 5 to 10 are the six time lists; Elements at index 11 stays required.
                pManager[i].Optional = true;
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Tasks", "T", "IfcTask names", GH_ParamAccess.list);
        }

        /// <summary>
        /// The order of steps matters: every input check runs before IfcStore.Open, so an invalid
        /// input never touches the file. The model is written back to its own path only after the
        /// transaction commits.
        /// </summary>
        protected override void SolveTaldeLorInstance(IGH_DataAccess DA)
        {
            // Input variables
            IfcBIM ifcmodel = null;
            string workschedule = "";
            List<string> names = new List<string>();
            List<string> descriptions = new List<string>();
            List<string> statuses = new List<string>();
            List<string> scheduleDurations = new List<string>();
            List<string> scheduleStarts = new List<string>();
            List<string> scheduleFinishes = new List<string>();
            List<string> actualDurations = new List<string>();
            List<string> actualStarts = new List<string>();
            List<string> actualFinishes = new List<string>();
            GH_Structure<GH_String> elements = new GH_Structure<GH_String>();

            // A failed read of any required input ends the solve with no outputs set.
            if (!DA.GetData(0, ref ifcmodel)) return;
            if (!DA.GetData(1, ref workschedule)) return;

            if (!DA.GetDataList(2, names)) return;
            if (!DA.GetDataList(3, descriptions)) return;
            if (!DA.GetDataList(4, statuses)) return;
            if (!DA.GetDataTree(11, out elements)) return;

            // Return values are ignored, so an unconnected optional input leaves its list empty,
            // and the empty list then means "not provided" for every task.
            DA.GetDataList(5, scheduleDurations);
            DA.GetDataList(6, scheduleStarts);
            DA.GetDataList(7, scheduleFinishes);
            DA.GetDataList(8, actualDurations);
            DA.GetDataList(9, actualStarts);
            DA.GetDataList(10, actualFinishes);

            // Example: three names need three descriptions, three statuses, and either three
            // Elements branches or one branch holding three items.
            if (!ValidateListSizes(names, descriptions, statuses, elements))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All required inputs must have the same number of items");
                return;
            }

            // Example: with 3 tasks, a Schedule Start list of 0 or 3 items passes, but a list of 2
            // fails.
            if (!ValidateOptionalListSizes(names.Count,
                scheduleDurations, scheduleStarts, scheduleFinishes,
                actualDurations, actualStarts, actualFinishes))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Optional inputs must either be empty or have the same number of items as required inputs");
                return;
            }

            if (!ValidateStatuses(statuses))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Invalid status value(s). Valid options are: {string.Join(", ", VALID_STATUS_TYPES)}");
                return;
            }

            // No message here because ValidateAllTimeInputs posts its own error, naming the input
            // and the index.
            if (!ValidateAllTimeInputs(scheduleDurations, scheduleStarts, scheduleFinishes,
                actualDurations, actualStarts, actualFinishes))
            {
                return;
            }

            // Produces one GlobalId list per task, aligned with names by index.
            var processedElements = ProcessElementsTree(elements);
            // Get model path before opening
            string path = ifcmodel.Path;
            var credentials = ifcmodel.credentials;

            // Open the model
            using (var model = IfcStore.Open(path, credentials))
            {
                // Looks up the schedule by name and takes the first match; only its existence is
                // checked here, since CreateTask looks it up again by name.
                var worksched = model.Instances.FirstOrDefault<IfcWorkSchedule>(d => d.Name == workschedule);
                if (worksched == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"WorkSchedule '{workschedule}' does not exist in the IFC file");
                    return;
                }

                // Finds the calendar through the naming chain in GetWorkCalendar, so a schedule
                // that exists but lacks that chain still ends the solve here.
                var workcal = GetWorkCalendar(model, workschedule);
                if (workcal == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Could not find associated WorkCalendar");
                    return;
                }

                IfcOwnershipUtils.ReuseExistingOwnerHistory(model);
                using (var txn = model.BeginTransaction("Creating Tasks"))
                {
                    // Bundle time data into a structured format
                    var timeData = new TaskTimeData
                    {
                        ScheduleDurations = scheduleDurations,
                        ScheduleStarts = scheduleStarts,
                        ScheduleFinishes = scheduleFinishes,
                        ActualDurations = actualDurations,
                        ActualStarts = actualStarts,
                        ActualFinishes = actualFinishes
                    };

                    // processedElements[i] is in range because ValidateListSizes and
                    // ProcessElementsTree count the same thing: branches when there are several,
                    // otherwise items of the first branch. The calendar is passed by name, or null
                    // when it has none, and CreateTask resolves it again.
                    for (int i = 0; i < names.Count; i++)
                    {
                        CreateTask(model, names[i], descriptions[i], statuses[i],
                            timeData, processedElements[i], workschedule, workcal.Name.HasValue ? (string)workcal.Name.Value : null, i);
                    }
                    // All tasks are committed together after the loop.
                    txn.Commit();
                }

                // Overwrites the input file, and the output IfcBIM points at that same path.
                model.SaveAs(path, StorageType.Ifc);
                var newIfcModel = new IfcBIM(path, credentials);
                DA.SetData(0, newIfcModel);
            }
            // Reached only on success, because each early return inside the using block skips it.
            DA.SetDataList(1, names);
        }

        /// <summary>
        /// Holds the six optional time lists so CreateTask can index them by task position; an
        /// empty list means that field is skipped for every task.
        /// </summary>
        private class TaskTimeData
        {
            public List<string> ScheduleDurations { get; set; } = new List<string>();
            public List<string> ScheduleStarts { get; set; } = new List<string>();
            public List<string> ScheduleFinishes { get; set; } = new List<string>();
            public List<string> ActualDurations { get; set; } = new List<string>();
            public List<string> ActualStarts { get; set; } = new List<string>();
            public List<string> ActualFinishes { get; set; } = new List<string>();
        }

        /// <summary>
        /// With several branches, the branch count must equal the task count. With one branch, its
        /// item count must. Example: one task with three elements in a single branch gives 3 ≠ 1
        /// and fails, so a lone task with several elements needs them in a tree shape that has more
        /// than one branch.
        /// </summary>
        private bool ValidateListSizes(List<string> names, List<string> descriptions, List<string> statuses, GH_Structure<GH_String> elements)
        {
            int count = names.Count;
            return descriptions.Count == count &&
                   statuses.Count == count &&
                   (elements.PathCount > 1 ? elements.PathCount : elements.get_DataList(0).Count) == count;
        }

        /// <summary>
        /// An empty list counts as "not provided" and passes; any other length must equal
        /// expectedCount.
        /// </summary>
        private bool ValidateOptionalListSizes(int expectedCount, params List<string>[] optionalLists)
        {
            foreach (var list in optionalLists)
            {
                if (list.Count > 0 && list.Count != expectedCount)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Every entry must be one of VALID_STATUS_TYPES; a single bad value rejects the whole run.
        /// </summary>
        private bool ValidateStatuses(List<string> statuses)
        {
            return statuses.All(status => VALID_STATUS_TYPES.Contains(status));
        }

        /// <summary>
        /// Null or empty entries are skipped, so gaps are allowed within a list. Checks run
        /// durations first, then the four date-time lists; the first bad entry posts one message
        /// and stops, so later errors are not reported in the same run.
        /// </summary>
        private bool ValidateAllTimeInputs(List<string> scheduleDurations, List<string> scheduleStarts, List<string> scheduleFinishes,
            List<string> actualDurations, List<string> actualStarts, List<string> actualFinishes)
        {
            // Validate durations
            for (int i = 0; i < scheduleDurations.Count; i++)
            {
                if (!string.IsNullOrEmpty(scheduleDurations[i]) && !PlanningValidationHelper.ValidateDuration(scheduleDurations[i], out string error))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Schedule Duration at index {i}: {error}");
                    return false;
                }
            }

            for (int i = 0; i < actualDurations.Count; i++)
            {
                if (!string.IsNullOrEmpty(actualDurations[i]) && !PlanningValidationHelper.ValidateDuration(actualDurations[i], out string error))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Actual Duration at index {i}: {error}");
                    return false;
                }
            }

            // Validate datetimes
            for (int i = 0; i < scheduleStarts.Count; i++)
            {
                if (!string.IsNullOrEmpty(scheduleStarts[i]) && !PlanningValidationHelper.ValidateDateTime(scheduleStarts[i], $"Schedule Start at index {i}", out string error))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, error);
                    return false;
                }
            }

            for (int i = 0; i < scheduleFinishes.Count; i++)
            {
                if (!string.IsNullOrEmpty(scheduleFinishes[i]) && !PlanningValidationHelper.ValidateDateTime(scheduleFinishes[i], $"Schedule Finish at index {i}", out string error))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, error);
                    return false;
                }
            }

            for (int i = 0; i < actualStarts.Count; i++)
            {
                if (!string.IsNullOrEmpty(actualStarts[i]) && !PlanningValidationHelper.ValidateDateTime(actualStarts[i], $"Actual Start at index {i}", out string error))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, error);
                    return false;
                }
            }

            for (int i = 0; i < actualFinishes.Count; i++)
            {
                if (!string.IsNullOrEmpty(actualFinishes[i]) && !PlanningValidationHelper.ValidateDateTime(actualFinishes[i], $"Actual Finish at index {i}", out string error))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, error);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// With several branches, each branch in path order becomes one task's element list. With a
        /// single branch, each item becomes its own one-element list, for example {A, B, C} becomes
        /// [A], [B], [C], giving one element per task.
        /// </summary>
        private List<List<string>> ProcessElementsTree(GH_Structure<GH_String> elements)
        {
            var processedElements = new List<List<string>>();

            if (elements.PathCount > 1)
            {
                for (int i = 0; i < elements.PathCount; i++)
                {
                    var elementsList = new List<string>();
                    for (int j = 0; j < elements.get_DataList(i).Count; j++)
                    {
                        elementsList.Add(elements.get_DataList(i)[j].Value);
                    }
                    processedElements.Add(elementsList);
                }
            }
            else
            {
                for (int i = 0; i < elements.get_DataList(0).Count; i++)
                {
                    processedElements.Add(new List<string> { elements.get_DataList(0)[i].Value });
                }
            }

            return processedElements;
        }

        /// <summary>
        /// Follows a naming chain. It finds the IfcRelAggregates whose Name equals the schedule
        /// name and takes its relating object. If that is an IfcWorkPlan, it finds the
        /// IfcRelDeclares named like the plan and takes its second related definition as the
        /// calendar. It returns null when any link is missing, or when that second entry is not an
        /// IfcWorkCalendar.
        /// </summary>
        private IfcWorkCalendar GetWorkCalendar(IfcStore model, string workScheduleName)
        {
            var relatingObject = model.Instances.FirstOrDefault<IfcRelAggregates>(d => d.Name == workScheduleName)?.RelatingObject;
            if (relatingObject is IfcWorkPlan workPlan)
            {
                var relDeclare = model.Instances.FirstOrDefault<IfcRelDeclares>(d => d.Name == workPlan.Name);
                if (relDeclare != null && relDeclare.RelatedDefinitions.Count > 1)
                {
                    return relDeclare.RelatedDefinitions[1] as IfcWorkCalendar;
                }
            }
            return null;
        }


        /// <summary>
        /// Builds one task, its time record and three relationships; index selects this task's
        /// entry in each time list.
        /// </summary>
        private static IfcTask CreateTask(IfcStore model, string name, string description, string status, TaskTimeData timeData,
    List<string> elementIds, string workScheduleName, string workCalendarName, int index)
        {
            var task = model.Instances.New<IfcTask>();
            task.Name = name;
            task.Description = description;
            task.Status = status;

            var taskTime = model.Instances.New<IfcTaskTime>();
            // Every task time is marked MEASURED, whether or not any time values are given.
            taskTime.DataOrigin = IfcDataOriginEnum.MEASURED;

            // Add scheduling times if provided
            if (timeData.ScheduleDurations.Count > index && !string.IsNullOrEmpty(timeData.ScheduleDurations[index]))
                taskTime.ScheduleDuration = timeData.ScheduleDurations[index];

            // The Count check lets an empty optional list skip the field, and the strings are
            // converted implicitly to the IFC measure types on assignment.
            if (timeData.ScheduleStarts.Count > index && !string.IsNullOrEmpty(timeData.ScheduleStarts[index]))
                taskTime.ScheduleStart = timeData.ScheduleStarts[index];

            if (timeData.ScheduleFinishes.Count > index && !string.IsNullOrEmpty(timeData.ScheduleFinishes[index]))
                taskTime.ScheduleFinish = timeData.ScheduleFinishes[index];

            // Add actual times if provided
            if (timeData.ActualDurations.Count > index && !string.IsNullOrEmpty(timeData.ActualDurations[index]))
                taskTime.ActualDuration = timeData.ActualDurations[index];

            if (timeData.ActualStarts.Count > index && !string.IsNullOrEmpty(timeData.ActualStarts[index]))
                taskTime.ActualStart = timeData.ActualStarts[index];

            if (timeData.ActualFinishes.Count > index && !string.IsNullOrEmpty(timeData.ActualFinishes[index]))
                taskTime.ActualFinish = timeData.ActualFinishes[index];

            // The time record is attached even when all its time fields were left unset.
            task.TaskTime = taskTime;

            // Create relationship to WorkSchedule
            var relAssignsToControl = model.Instances.FirstOrDefault<IfcRelAssignsToControl>(d => d.Name == workScheduleName)
                                   ?? model.Instances.New<IfcRelAssignsToControl>(r => r.Name = workScheduleName);
            // All tasks share one IfcRelAssignsToControl named after the schedule: the first task
            // creates it and later tasks reuse it by name. RelatingControl is set again on each
            // call to the same schedule.
            var workSched = model.Instances.FirstOrDefault<IfcWorkSchedule>(d => d.Name == workScheduleName);
            relAssignsToControl.RelatedObjects.Add(task);
            relAssignsToControl.RelatingControl = workSched;

            // Create relationship to elements
            if (elementIds.Any())
            {
                // Each task gets its own IfcRelAssignsToProcess. It is created whenever the list
                // is non-empty, even if none of the ids match an element.
                var relAssignsToProcess = model.Instances.New<IfcRelAssignsToProcess>();
                relAssignsToProcess.RelatingProcess = task;
                foreach (var elementId in elementIds)
                {
                    // GlobalIds are matched only against IfcBuiltElement instances; ids that match
                    // nothing are skipped without a message. The model is scanned once per id.
                    var element = model.Instances.OfType<IfcBuiltElement>().FirstOrDefault(d => d.GlobalId == elementId);
                    if (element != null)
                        relAssignsToProcess.RelatedObjects.Add(element);
                }
            }

            // Create relationship to WorkCalendar
            var relAssignsToCalendar = model.Instances.FirstOrDefault<IfcRelAssignsToControl>(d => d.Name == workScheduleName + "T")
                                    ?? model.Instances.New<IfcRelAssignsToControl>(r => r.Name = workScheduleName + "T");
            // The calendar relation uses the schedule name with "T" appended. That keeps it
            // distinct from the schedule relation above, which is looked up by the bare name, so
            // the two shared relations never collide.
            var workCal = model.Instances.FirstOrDefault<IfcWorkCalendar>(d => d.Name == workCalendarName);
            relAssignsToCalendar.RelatedObjects.Add(task);
            relAssignsToCalendar.RelatingControl = workCal;

            return task;
        }

        protected override System.Drawing.Bitmap Icon => Resources.task;

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID, so changing it
        /// breaks existing files that use the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("7C4D0422-D101-413B-8C79-163502C4E244");
    }
}
