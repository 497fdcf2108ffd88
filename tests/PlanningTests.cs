/*
 * These tests chain the planning components WorkPlan, WorkCalendar, WorkSchedule and Task on one
 * model. Each one is found by the name given to the earlier one, and each run's file is reopened
 * to check the IFC process objects and their relations. BillOfQuantities is run on a model holding
 * four box elements, and its CSV, summary text and pie-chart tree are compared with volumes worked
 * out from the box sizes. The error tests check the exact messages for bad durations, dates, list
 * lengths, statuses and missing plans, calendars, schedules or folders. Where they check, nothing
 * was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using IfcBIMmodel;
using MatchFEM.Example;
using Xbim.Ifc;
using Xbim.Ifc4x3.DateTimeResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.ProcessExtension;
using Xbim.Ifc4x3.ProductExtension;
using Xunit;
using static MatchFEM.Tests.Plugin;

namespace MatchFEM.Tests
{
    public class PlanningTests : TempFolder
    {
        /// <summary>The building with the materials C30/37 and S355, the columns C1 and C2 on Ground, the slab Floor and the beam Ring (USERDEFINED) on First.</summary>
        private IfcBIM Built()
        {
            // Box volumes feed the bill of quantities: each column is 0.3 × 0.3 × 3.5 = 0.315 m³,
            // so the two together are 0.630.
            IfcBIM model = AddElements("Columns", House(dir, "C30/37", "S355"), "Ground", "COLUMN", "C30/37", ("C1", "{ box: [[0,0,0],[0.3,0.3,3.5]] }"), ("C2", "{ box: [[5.7,0,0],[6,0.3,3.5]] }"));
            // The slab is 6 × 4 × 0.2 = 4.8 m³.
            model = AddElements("Slabs", model, "First", "FLOOR", "C30/37", ("Floor", "{ box: [[0,0,3.5],[6,4,3.7]] }"));
            // The beam is 6 × 0.3 × 0.5 = 0.9 m³, which brings the total to 0.630 + 4.8 + 0.9 =
            // 6.33. Its type "USERDEFINED:RING" shows as "RING" in the CSV.
            return AddElements("Beams", model, "First", "USERDEFINED:RING", "S355", ("Ring", "{ box: [[0,0,3.7],[6,0.3,4.2]] }"));
        }

        /// <summary>
        /// Finish is always the same date, and only duration, start and name can be changed.
        /// </summary>
        private static GH_Component Plan(IfcBIM model, string duration = "P6M", string start = "2025-01-06T08:00:00", string name = "Construction") =>
            Run("PlanningComponent", ("IfcBIM", model), ("Name", name), ("Description", "Building works"), ("Purpose", "Build the control house"),
                ("Duration", duration), ("Start", start), ("Finish", "2025-07-04T18:00:00"));

        private static GH_Component Calendar(IfcBIM model, string plan = "Construction", string finish = "2025-07-04T18:00:00") =>
            Run("WorkCalendar", ("IfcBIM", model), ("WorkPlan", plan), ("Name", "Site hours"), ("Description", "Weekdays"),
                ("Start", "2025-01-06T08:00:00"), ("Finish", finish));

        /// <summary>
        /// The plan and the calendar are looked up by these names in the model, so the plan and
        /// calendar runs must come first.
        /// </summary>
        private static GH_Component Schedule(IfcBIM model, string plan = "Construction", string calendar = "Site hours", string duration = "P3M") =>
            Run("WorkSchedule", ("IfcBIM", model), ("WorkPlan", plan), ("WorkCalendar", calendar), ("Name", "Structure"), ("Description", "Frame works"),
                ("Purpose", "Raise the frame"), ("Duration", duration), ("Start", "2025-01-06T08:00:00"), ("Finish", "2025-04-04T18:00:00"));

        private static GH_Structure<GH_String> Tree(params IEnumerable<string>[] branches)
        {
            var tree = new GH_Structure<GH_String>();
            // Branch i is placed at path {i} and holds the element GlobalIds of task i.
            for (int i = 0; i < branches.Length; i++) tree.AppendRange(branches[i].Select(id => new GH_String(id)), new GH_Path(i));
            return tree;
        }

        /// <summary>Two tasks on the schedule Structure: planned and actual times (the second not finished yet) and their elements.</summary>
        private static GH_Component Tasks(IfcBIM model, GH_Structure<GH_String> elements, params (string, object)[] changes) =>
            Run("Task", new (string, object)[]
            {
                ("IfcBIM", model), ("WorkSchedule", "Structure"), ("Name", L("Columns", "Floor and ring")), ("Description", L("Cast the columns", "Cast the floor, fix the ring")),
                ("Status", L("COMPLETED", "STARTED")), ("Schedule Duration", L("P10D", "P15D")), ("Schedule Start", L("2025-01-06T08:00:00", "2025-01-20T08:00:00")),
                ("Schedule Finish", L("2025-01-17T18:00:00", "2025-02-07T18:00:00")), ("Actual Duration", L("P12D", "")),
                ("Actual Start", L("2025-01-06T08:00:00", "2025-01-22T08:00:00")), ("Actual Finish", L("2025-01-18T18:00:00", "")), ("Elements", elements),
            }.Concat(changes).ToArray());

        [Fact]
        public void WorkPlanIsDeclaredInTheProject()
        {
            // House(dir) gives a model with no plan yet.
            var c = Plan(House(dir));
            Assert.Empty(Messages(c));
            Assert.Equal("Construction", Text(c, "Work Plan"));
            using (var m = IfcStore.Open(Model(c).Path))
            {
                var plan = m.Instances.FirstOrDefault<IfcWorkPlan>();
                Assert.Equal(("Construction", "Building works", "Build the control house"), ((string)plan.Name, (string)plan.Description, (string)plan.Purpose));
                Assert.Equal(("P6M", "2025-01-06T08:00:00", "2025-07-04T18:00:00"), ((string)plan.Duration, (string)plan.StartTime, (string)plan.FinishTime));
                // CreationDate is set when the plan is written, so it must lie within five minutes
                // of the test's clock.
                Assert.True(DateTime.Now - DateTime.Parse(plan.CreationDate) < TimeSpan.FromMinutes(5));
                // The plan is attached to the project by an IfcRelDeclares named after the plan.
                var declares = m.Instances.FirstOrDefault<IfcRelDeclares>(r => r.Name == "Construction");
                Assert.Same(m.Instances.FirstOrDefault<IfcProject>(), declares.RelatingContext);
                Assert.Same(plan, declares.RelatedDefinitions.Single());
            }
        }

        [Fact]
        public void WorkCalendarWithItsWorkTimeIsDeclaredBesideThePlan()
        {
            var c = Calendar(Model(Plan(House(dir))));
            Assert.Empty(Messages(c));
            Assert.Equal("Site hours", Text(c, "Work Calendar"));
            using (var m = IfcStore.Open(Model(c).Path))
            {
                var calendar = m.Instances.FirstOrDefault<Xbim.Ifc4x3.ProcessExtension.IfcWorkCalendar>();
                Assert.Equal(("Site hours", "Weekdays"), ((string)calendar.Name, (string)calendar.Description));
                var time = calendar.WorkingTimes.Single();
                // The working time keeps only the date parts of the start and finish times;
                // "T08:00:00" is dropped.
                Assert.Equal(("2025-01-06", "2025-07-04"), ((string)time.StartDate, (string)time.FinishDate));
                // The calendar is added to the plan's declares relation after the plan, rather
                // than getting a relation of its own.
                Assert.Equal(new object[] { m.Instances.FirstOrDefault<IfcWorkPlan>(), calendar },
                    m.Instances.FirstOrDefault<IfcRelDeclares>(r => r.Name == "Construction").RelatedDefinitions);
            }
        }

        [Fact]
        public void WorkScheduleIsAggregatedInThePlan()
        {
            var c = Schedule(Model(Calendar(Model(Plan(House(dir))))));
            Assert.Empty(Messages(c));
            Assert.Equal("Structure", Text(c, "Work Schedule"));
            using (var m = IfcStore.Open(Model(c).Path))
            {
                var schedule = m.Instances.FirstOrDefault<Xbim.Ifc4x3.ProcessExtension.IfcWorkSchedule>();
                Assert.Equal(("Structure", "Frame works", "Raise the frame"), ((string)schedule.Name, (string)schedule.Description, (string)schedule.Purpose));
                Assert.Equal(("P3M", "2025-01-06T08:00:00", "2025-04-04T18:00:00"), ((string)schedule.Duration, (string)schedule.StartTime, (string)schedule.FinishTime));
                var plan = m.Instances.FirstOrDefault<IfcWorkPlan>();
                // The schedule is aggregated under the plan by a relation named after the
                // schedule.
                var parts = m.Instances.FirstOrDefault<IfcRelAggregates>(r => r.Name == "Structure");
                Assert.Equal((plan, schedule), (parts.RelatingObject, parts.RelatedObjects.Single()));
                // The schedule is also the third entry in the plan's declares relation, after the
                // plan and the calendar.
                Assert.Same(schedule, m.Instances.FirstOrDefault<IfcRelDeclares>(r => r.Name == "Construction").RelatedDefinitions[2]);
            }
        }

        [Fact]
        public void TasksAreAssignedToTheScheduleTheCalendarAndTheirElements()
        {
            var model = Model(Schedule(Model(Calendar(Model(Plan(Built()))))));
            // Reads the GlobalIds of the named elements from the model file, in the order the
            // names are given.
            string[] Ids(params string[] names)
            {
                using (var m = IfcStore.Open(model.Path)) return names.Select(n => (string)m.Instances.FirstOrDefault<IfcElement>(e => e.Name == n).GlobalId).ToArray();
            }
            var c = Tasks(model, Tree(Ids("C1", "C2"), Ids("Floor", "Ring")));
            Assert.Empty(Messages(c));
            Assert.Equal(new[] { "Columns", "Floor and ring" }, Host.Values(c, "Tasks"));
            using (var m = IfcStore.Open(Model(c).Path))
            {
                var tasks = m.Instances.OfType<IfcTask>().ToList();
                Assert.Equal(new[] { ("Columns", "Cast the columns", "COMPLETED"), ("Floor and ring", "Cast the floor, fix the ring", "STARTED") },
                    tasks.Select(t => ((string)t.Name, (string)t.Description, (string)t.Status)));
                IfcTaskTime done = tasks[0].TaskTime, going = tasks[1].TaskTime;
                // DataOrigin is MEASURED, and the scheduled times are stored as given.
                Assert.Equal((IfcDataOriginEnum.MEASURED, "P10D", "2025-01-06T08:00:00", "2025-01-17T18:00:00"),
                    (done.DataOrigin.Value, (string)done.ScheduleDuration, (string)done.ScheduleStart, (string)done.ScheduleFinish));
                Assert.Equal(("P12D", "2025-01-06T08:00:00", "2025-01-18T18:00:00"), ((string)done.ActualDuration, (string)done.ActualStart, (string)done.ActualFinish));
                // The empty actual duration and actual finish of the unfinished task are stored as
                // null, not as empty strings.
                Assert.Equal(("P15D", "2025-01-22T08:00:00", null, null), ((string)going.ScheduleDuration, (string)going.ActualStart, going.ActualDuration, going.ActualFinish));
                var toSchedule = m.Instances.FirstOrDefault<IfcRelAssignsToControl>(r => r.Name == "Structure");
                // The calendar relation carries the schedule name with a "T" suffix, which is what
                // tells it apart from the schedule relation.
                var toCalendar = m.Instances.FirstOrDefault<IfcRelAssignsToControl>(r => r.Name == "StructureT");
                Assert.Same(m.Instances.FirstOrDefault<Xbim.Ifc4x3.ProcessExtension.IfcWorkSchedule>(), toSchedule.RelatingControl);
                Assert.Same(m.Instances.FirstOrDefault<Xbim.Ifc4x3.ProcessExtension.IfcWorkCalendar>(), toCalendar.RelatingControl);
                Assert.Equal(tasks, toSchedule.RelatedObjects);
                Assert.Equal(tasks, toCalendar.RelatedObjects);
                // Each task gets its own IfcRelAssignsToProcess holding the elements of its tree
                // branch, in branch order.
                Assert.Equal(new[] { (tasks[0], "C1 C2"), (tasks[1], "Floor Ring") }, m.Instances.OfType<IfcRelAssignsToProcess>()
                    .Select(r => ((IfcTask)r.RelatingProcess, string.Join(" ", r.RelatedObjects.Select(e => (string)e.Name)))));
            }
        }

        [Fact]
        public void BillOfQuantitiesSumsTheVolumesByStoreyClassTypeAndMaterial()
        {
            var model = Built();
            var c = Run("BillOfQuantities", ("IfcBIM", model), ("FilePath", dir), ("FileName", "house_boq"));
            Assert.Empty(Messages(c));
            Dictionary<string, string> ids;
            // Maps element names to GlobalIds so that the expected CSV rows can be built.
            using (var m = IfcStore.Open(model.Path)) ids = m.Instances.OfType<IfcElement>().ToDictionary(e => (string)e.Name, e => (string)e.GlobalId);
            // Volumes are written with three decimals. Each group section adds up the box volumes,
            // for example First = 4.8 + 0.9 = 5.700 and C30/37 = 0.630 + 4.8 = 5.430.
            Assert.Equal(new[]
            {
                "SpatialElement,GlobalID,Name,IfcClass,Type,Material,Volume_m3",
                $"\"First\",\"{ids["Ring"]}\",\"Ring\",\"IfcBeam\",\"RING\",\"S355\",0.900",
                $"\"First\",\"{ids["Floor"]}\",\"Floor\",\"IfcSlab\",\"FLOOR\",\"C30/37\",4.800",
                $"\"Ground\",\"{ids["C1"]}\",\"C1\",\"IfcColumn\",\"COLUMN\",\"C30/37\",0.315",
                $"\"Ground\",\"{ids["C2"]}\",\"C2\",\"IfcColumn\",\"COLUMN\",\"C30/37\",0.315",
                "", "SUMMARY", "Total Elements,4", "Total Volume (m³),6.330",
                "", "VOLUME BY SPATIAL ELEMENT", "SpatialElement,Count,Volume_m3", "\"First\",2,5.700", "\"Ground\",2,0.630",
                "", "VOLUME BY IFC CLASS", "IfcClass,Count,Volume_m3", "\"IfcSlab\",1,4.800", "\"IfcBeam\",1,0.900", "\"IfcColumn\",2,0.630",
                "", "VOLUME BY PREDEFINED TYPE", "PredefinedType,Count,Volume_m3", "\"FLOOR\",1,4.800", "\"RING\",1,0.900", "\"COLUMN\",2,0.630",
                "", "VOLUME BY MATERIAL", "Material,Count,Volume_m3", "\"C30/37\",3,5.430", "\"S355\",1,0.900",
            }, File.ReadAllLines(Text(c, "CSVPath")));
            Assert.Equal(6.33, Numbers(c, "TotalVolume").Single(), 9);
            // Trailing '\r' is trimmed so that the lines compare equally whatever line endings the
            // summary uses.
            var summary = Text(c, "Summary").Split('\n').Select(l => l.TrimEnd('\r')).ToList();
            Assert.Equal(new[] { "  Total Elements: 4", "  Total Volume: 6.330 m³", "  Spatial Locations: 2", "  IFC Classes: 3", "  Predefined Types: 3", "  Materials: 2" },
                summary.Skip(summary.IndexOf("OVERALL STATISTICS:") + 1).Take(6));
            // Percentages are shares of the total: 5.43 / 6.33 = 85.8% and 0.9 / 6.33 = 14.2%.
            Assert.Equal(new[] { "TOP 5 MATERIALS BY VOLUME:", "  • C30/37", "    Elements: 3 | Volume: 5.430 m³ (85.8%)", "  • S355", "    Elements: 1 | Volume: 0.900 m³ (14.2%)" },
                summary.Skip(summary.IndexOf("TOP 5 MATERIALS BY VOLUME:")).Take(5));
            IGH_Structure pie = Host.Output(c, "PieChart").VolatileData;
            // One branch per grouping, {0} spatial element to {3} material, with values at two
            // decimals followed by the group name in brackets.
            Assert.Equal(new[] { "{0} 0.63(Ground) 5.70(First)", "{1} 0.63(IfcColumn) 4.80(IfcSlab) 0.90(IfcBeam)", "{2} 0.63(COLUMN) 4.80(FLOOR) 0.90(RING)", "{3} 5.43(C30/37) 0.90(S355)" },
                pie.Paths.Select(p => p + " " + string.Join(" ", pie.get_Branch(p).Cast<object>())));

            // a decimal comma on the machine and a quote in a name keep the columns
            model = AddElements("Columns", model, "Ground", "COLUMN", "C30/37", ("Post \"P1\"", "{ box: [[3,0,0],[3.3,0.3,1]] }"));
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE the decimal separator is a comma. The finally block restores the
            // previous culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var csv = File.ReadAllLines(Text(Run("BillOfQuantities", ("IfcBIM", model), ("FilePath", dir), ("FileName", "house_boq")), "CSVPath"));
                // The volume still uses a point and the quotes in the name are doubled, so the
                // column count does not change.
                Assert.EndsWith(",\"Post \"\"P1\"\"\",\"IfcColumn\",\"COLUMN\",\"C30/37\",0.090", csv.Single(l => l.Contains("Post")));
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void PlanningJobsRefuseBadDurationsAndDates()
        {
            var model = House(dir);
            // A duration must follow the P…T… ISO 8601 pattern; the next line shows that a blank
            // one gets its own message.
            Assert.Equal(new[] { "Error: Duration '6 months' is not in the ISO 8601 format PnYnMnDTnHnMnS" }, Messages(Plan(model, "6 months")));
            Assert.Equal(new[] { "Error: Duration cannot be empty" }, Messages(Plan(model, " ")));
            Assert.Equal(new[] { "Error: Start time '06/01/2025' is not in the ISO 8601 format yyyy-MM-ddTHH:mm:ss" }, Messages(Plan(model, start: "06/01/2025")));
            // The calendar needs a date and a time, so a date on its own is refused.
            Assert.Equal(new[] { "Error: Finish date '2025-07-04' is not in the ISO 8601 format yyyy-MM-ddTHH:mm:ss" }, Messages(Calendar(model, finish: "2025-07-04")));
            Assert.Equal(new[] { "Error: Duration 'P3X' is not in the ISO 8601 format PnYnMnDTnHnMnS" }, Messages(Schedule(model, duration: "P3X")));
            var elements = Tree(L("a"), L("b"));
            // Task inputs are lists, and messages name the input and the index of the bad item.
            Assert.Equal(new[] { "Error: Schedule Duration at index 1: Duration 'ten days' is not in the ISO 8601 format PnYnMnDTnHnMnS" },
                Messages(Tasks(model, elements, ("Schedule Duration", L("P10D", "ten days")))));
            Assert.Equal(new[] { "Error: Actual Finish at index 0 '2025-01-18' is not in the ISO 8601 format yyyy-MM-ddTHH:mm:ss" },
                Messages(Tasks(model, elements, ("Actual Finish", L("2025-01-18", "")))));
            // No refused run wrote a plan into the model.
            using (var m = IfcStore.Open(model.Path)) Assert.Null(m.Instances.FirstOrDefault<IfcWorkPlan>());
        }

        [Fact]
        public void PlanningJobsNeedAnExistingPlanCalendarAndSchedule()
        {
            var model = Model(Calendar(Model(Plan(House(dir)))));
            Assert.Equal(new[] { "Error: WorkPlan 'Demolition' does not exist in the IFC file" }, Messages(Calendar(model, "Demolition")));
            Assert.Equal(new[] { "Error: WorkPlan 'Demolition' does not exist in the IFC file" }, Messages(Schedule(model, "Demolition")));
            Assert.Equal(new[] { "Error: WorkCalendar 'Night shift' does not exist in the IFC file" }, Messages(Schedule(model, calendar: "Night shift")));
            // The model has no schedule yet, so Task fails on the schedule name before it looks at
            // the elements.
            Assert.Equal(new[] { "Error: WorkSchedule 'Structure' does not exist in the IFC file" }, Messages(Tasks(model, Tree(L("a"), L("b")))));
            // A schedule in a plan that declares no calendar of its own: Tasks finds none.
            model = Model(Schedule(Model(Plan(model, name: "Demolition")), "Demolition"));
            // The calendar of the first plan is not used for a schedule in another plan.
            Assert.Equal(new[] { "Error: Could not find associated WorkCalendar" }, Messages(Tasks(model, Tree(L("a"), L("b")))));
        }

        [Fact]
        public void TasksCheckTheirListsAndStatuses()
        {
            var model = House(dir);
            // Three branches against two names; the next line has one status against two names.
            Assert.Equal(new[] { "Error: All required inputs must have the same number of items" }, Messages(Tasks(model, Tree(L("a", "b", "c")))));
            Assert.Equal(new[] { "Error: All required inputs must have the same number of items" }, Messages(Tasks(model, Tree(L("a"), L("b")), ("Status", L("STARTED")))));
            // An optional list must be empty or as long as the required lists, so one item against
            // two is refused.
            Assert.Equal(new[] { "Error: Optional inputs must either be empty or have the same number of items as required inputs" },
                Messages(Tasks(model, Tree(L("a"), L("b")), ("Actual Start", L("2025-01-06T08:00:00")))));
            // Statuses are limited to the three listed values.
            Assert.Equal(new[] { "Error: Invalid status value(s). Valid options are: NOTSTARTED, STARTED, COMPLETED" },
                Messages(Tasks(model, Tree(L("a"), L("b")), ("Status", L("DONE", "STARTED")))));
        }

        [Fact]
        public void BillOfQuantitiesNeedsAnExistingFolderAndQuantities()
        {
            var model = House(dir);
            string missing = Path.Combine(dir, "missing");
            // The folder path is reported with a trailing backslash added.
            Assert.Equal(new[] { $"Error: The directory path does not exist: {missing}\\" }, Messages(Run("BillOfQuantities", ("IfcBIM", model), ("FilePath", missing))));
            var c = Run("BillOfQuantities", ("IfcBIM", model), ("FilePath", dir));
            // The model has no elements with quantities, so the run only warns.
            Assert.Equal(new[] { "Warning: No elements with quantities found in the IFC model" }, Messages(c));
            // No CSV is written under the default name BillOfQuantities.csv, which is used when no
            // FileName is given.
            Assert.False(File.Exists(Path.Combine(dir, "BillOfQuantities.csv")));
        }
    }
}
