using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using IfcBIMmodel;
using MatchFEM.Example;
using Xbim.Ifc;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.ProcessExtension;
using Xunit;
using static MatchFEM.Tests.Plugin;

namespace MatchFEM.Tests
{
    public class PlanningTests
    {
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "matchfem-planning-" + Guid.NewGuid().ToString("N"))).FullName;

        private IfcBIM Building() => Model(Run("Building", ("ProjectName", "Riverside"), ("Building", "Control house"),
            ("Storeys", new List<string> { "Ground,0.00", "First,3.50" }), ("FileName", "house"), ("FilePath", dir), ("Editor", "Ada, Lovelace, MatchFEM")));

        private static GH_Component Plan(IfcBIM model, string duration = "P6M", string start = "2025-01-06T08:00:00") =>
            Run("PlanningComponent", ("IfcBIM", model), ("Name", "Construction"), ("Description", "Building works"), ("Purpose", "Build the control house"),
                ("Duration", duration), ("Start", start), ("Finish", "2025-07-04T18:00:00"));

        private static GH_Component Calendar(IfcBIM model, string plan = "Construction", string finish = "2025-07-04T18:00:00") =>
            Run("WorkCalendar", ("IfcBIM", model), ("WorkPlan", plan), ("Name", "Site hours"), ("Description", "Weekdays"),
                ("Start", "2025-01-06T08:00:00"), ("Finish", finish));

        private static GH_Component Schedule(IfcBIM model, string plan = "Construction", string calendar = "Site hours", string duration = "P3M") =>
            Run("WorkSchedule", ("IfcBIM", model), ("WorkPlan", plan), ("WorkCalendar", calendar), ("Name", "Structure"), ("Description", "Frame works"),
                ("Purpose", "Raise the frame"), ("Duration", duration), ("Start", "2025-01-06T08:00:00"), ("Finish", "2025-04-04T18:00:00"));

        private static IfcBIM Model(GH_Component c) => (IfcBIM)Host.Value(c, "IfcBIM");

        [Fact]
        public void WorkPlanIsDeclaredInTheProject()
        {
            var c = Plan(Building());
            Assert.Empty(Messages(c));
            Assert.Equal("Construction", Text(c, "Work Plan"));
            using (var m = IfcStore.Open(Model(c).Path))
            {
                var plan = m.Instances.FirstOrDefault<IfcWorkPlan>();
                Assert.Equal(("Construction", "Building works", "Build the control house"), ((string)plan.Name, (string)plan.Description, (string)plan.Purpose));
                Assert.Equal(("P6M", "2025-01-06T08:00:00", "2025-07-04T18:00:00"), ((string)plan.Duration, (string)plan.StartTime, (string)plan.FinishTime));
                Assert.True(DateTime.Now - DateTime.Parse(plan.CreationDate) < TimeSpan.FromMinutes(5));
                var declares = m.Instances.FirstOrDefault<IfcRelDeclares>(r => r.Name == "Construction");
                Assert.Same(m.Instances.FirstOrDefault<IfcProject>(), declares.RelatingContext);
                Assert.Same(plan, declares.RelatedDefinitions.Single());
            }
        }

        [Fact]
        public void WorkCalendarWithItsWorkTimeIsDeclaredBesideThePlan()
        {
            var c = Calendar(Model(Plan(Building())));
            Assert.Empty(Messages(c));
            Assert.Equal("Site hours", Text(c, "Work Calendar"));
            using (var m = IfcStore.Open(Model(c).Path))
            {
                var calendar = m.Instances.FirstOrDefault<Xbim.Ifc4x3.ProcessExtension.IfcWorkCalendar>();
                Assert.Equal(("Site hours", "Weekdays"), ((string)calendar.Name, (string)calendar.Description));
                var time = calendar.WorkingTimes.Single();
                Assert.Equal(("2025-01-06T08:00:00", "2025-07-04T18:00:00"), ((string)time.StartDate, (string)time.FinishDate));
                Assert.Equal(new object[] { m.Instances.FirstOrDefault<IfcWorkPlan>(), calendar },
                    m.Instances.FirstOrDefault<IfcRelDeclares>(r => r.Name == "Construction").RelatedDefinitions);
            }
        }

        [Fact]
        public void WorkScheduleIsAggregatedInThePlan()
        {
            var c = Schedule(Model(Calendar(Model(Plan(Building())))));
            Assert.Empty(Messages(c));
            Assert.Equal("Structure", Text(c, "Work Schedule"));
            using (var m = IfcStore.Open(Model(c).Path))
            {
                var schedule = m.Instances.FirstOrDefault<Xbim.Ifc4x3.ProcessExtension.IfcWorkSchedule>();
                Assert.Equal(("Structure", "Frame works", "Raise the frame"), ((string)schedule.Name, (string)schedule.Description, (string)schedule.Purpose));
                Assert.Equal(("P3M", "2025-01-06T08:00:00", "2025-04-04T18:00:00"), ((string)schedule.Duration, (string)schedule.StartTime, (string)schedule.FinishTime));
                var plan = m.Instances.FirstOrDefault<IfcWorkPlan>();
                var parts = m.Instances.FirstOrDefault<IfcRelAggregates>(r => r.Name == "Structure");
                Assert.Equal((plan, schedule), (parts.RelatingObject, parts.RelatedObjects.Single()));
                Assert.Same(schedule, m.Instances.FirstOrDefault<IfcRelDeclares>(r => r.Name == "Construction").RelatedDefinitions[2]);
            }
        }

        [Fact]
        public void PlanCalendarAndScheduleRefuseBadDurationsAndDates()
        {
            var model = Building();
            Assert.Equal(new[] { "Error: Duration '6 months' is not in the ISO 8601 format PnYnMnDTnHnMnS" }, Messages(Plan(model, "6 months")));
            Assert.Equal(new[] { "Error: Duration cannot be empty" }, Messages(Plan(model, " ")));
            Assert.Equal(new[] { "Error: Start time '06/01/2025' is not in the ISO 8601 format yyyy-MM-ddTHH:mm:ss" }, Messages(Plan(model, start: "06/01/2025")));
            Assert.Equal(new[] { "Error: Finish date '2025-07-04' is not in the ISO 8601 format yyyy-MM-ddTHH:mm:ss" }, Messages(Calendar(model, finish: "2025-07-04")));
            Assert.Equal(new[] { "Error: Duration 'P3X' is not in the ISO 8601 format PnYnMnDTnHnMnS" }, Messages(Schedule(model, duration: "P3X")));
            using (var m = IfcStore.Open(model.Path)) Assert.Null(m.Instances.FirstOrDefault<IfcWorkPlan>());
        }

        [Fact]
        public void CalendarAndScheduleNeedAnExistingPlanAndCalendar()
        {
            var model = Model(Calendar(Model(Plan(Building()))));
            Assert.Equal(new[] { "Error: WorkPlan 'Demolition' does not exist in the IFC file" }, Messages(Calendar(model, "Demolition")));
            Assert.Equal(new[] { "Error: WorkPlan 'Demolition' does not exist in the IFC file" }, Messages(Schedule(model, "Demolition")));
            Assert.Equal(new[] { "Error: WorkCalendar 'Night shift' does not exist in the IFC file" }, Messages(Schedule(model, calendar: "Night shift")));
        }
    }
}
