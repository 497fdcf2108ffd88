// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 ProcessExtension (work plans, work schedules, work calendars and tasks).
using Xbim.Common;
using Xbim.Ifc4x3.ActorResource;
using Xbim.Ifc4x3.DateTimeResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.ProcessExtension
{
    public enum IfcWorkPlanTypeEnum { ACTUAL, BASELINE, PLANNED, USERDEFINED, NOTDEFINED }

    public enum IfcWorkScheduleTypeEnum { ACTUAL, BASELINE, PLANNED, USERDEFINED, NOTDEFINED }

    public enum IfcWorkCalendarTypeEnum { FIRSTSHIFT, SECONDSHIFT, THIRDSHIFT, USERDEFINED, NOTDEFINED }

    public enum IfcTaskTypeEnum
    {
        ADJUSTMENT, ATTENDANCE, CALIBRATION, CONSTRUCTION, DEMOLITION, DISMANTLE, DISPOSAL, EMERGENCY, INSPECTION, INSTALLATION,
        LOGISTIC, MAINTENANCE, MOVE, OPERATION, REMOVAL, RENOVATION, SAFETY, SHUTDOWN, STARTUP, TESTING, TROUBLESHOOTING,
        USERDEFINED, NOTDEFINED
    }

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

    public class IfcWorkPlan : IfcWorkControl
    {
        public IfcWorkPlanTypeEnum? PredefinedType { get; set; }
    }

    public class IfcWorkSchedule : IfcWorkControl
    {
        public IfcWorkScheduleTypeEnum? PredefinedType { get; set; }
    }

    public class IfcWorkCalendar : IfcControl
    {
        public IOptionalItemSet<IfcWorkTime> WorkingTimes { get; } = new ItemSet<IfcWorkTime>();
        public IOptionalItemSet<IfcWorkTime> ExceptionTimes { get; } = new ItemSet<IfcWorkTime>();
        public IfcWorkCalendarTypeEnum? PredefinedType { get; set; }
    }

    public class IfcTask : IfcProcess
    {
        public IfcLabel? Status { get; set; }
        public IfcLabel? WorkMethod { get; set; }
        public IfcBoolean IsMilestone { get; set; }
        public IfcInteger? Priority { get; set; }
        public IfcTaskTime TaskTime { get; set; }
        public IfcTaskTypeEnum? PredefinedType { get; set; }
    }
}
