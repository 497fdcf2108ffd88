// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 ProcessExtension (work plans, work schedules, work calendars and tasks).
// The trailing PredefinedType of each (and a calendar's ExceptionTimes) are not written yet: nobody sets them.
using Xbim.Common;
using Xbim.Ifc4x3.ActorResource;
using Xbim.Ifc4x3.DateTimeResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.ProcessExtension
{
    public abstract class IfcWorkControl : IfcControl
    {
        public IfcDateTime CreationDate { get; set; }
        public IOptionalItemSet<IfcPerson> Creators { get; } = new ItemSet<IfcPerson>();
        public IfcLabel? Purpose { get; set; }
        public IfcDuration? Duration { get; set; }
        public IfcDuration? TotalFloat { get; set; }
        public IfcDateTime StartTime { get; set; }
        public IfcDateTime? FinishTime { get; set; }
    }

    public class IfcWorkPlan : IfcWorkControl { }

    public class IfcWorkSchedule : IfcWorkControl { }

    public class IfcWorkCalendar : IfcControl
    {
        public IOptionalItemSet<IfcWorkTime> WorkingTimes { get; } = new ItemSet<IfcWorkTime>();
    }

    public class IfcTask : IfcProcess
    {
        public IfcLabel? Status { get; set; }
        public IfcLabel? WorkMethod { get; set; }
        public IfcBoolean IsMilestone { get; set; }
        public IfcInteger? Priority { get; set; }
        public IfcTaskTime TaskTime { get; set; }
    }
}
