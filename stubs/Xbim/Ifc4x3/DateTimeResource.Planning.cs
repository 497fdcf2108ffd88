// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 DateTimeResource, the date, date-time and duration types and the
// scheduling times (of a task, of a work calendar) the Planning components make.
// Value types follow the pattern at the top of MeasureResource.cs; they hold the ISO 8601 text as it is given.
using Xbim.Common;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.DateTimeResource
{
    public enum IfcDataOriginEnum { MEASURED, PREDICTED, SIMULATED, USERDEFINED, NOTDEFINED }

    public enum IfcTaskDurationEnum { ELAPSEDTIME, WORKTIME, NOTDEFINED }

    /// <summary>A date, YYYY-MM-DD.</summary>
    public readonly struct IfcDate : IfcSimpleValue
    {
        public string Value { get; }
        object IExpressValueType.Value => Value;
        public IfcDate(string value) { Value = value; }
        public static implicit operator IfcDate(string value) => new IfcDate(value);
        public static implicit operator string(IfcDate v) => v.Value;
        public override bool Equals(object o) => o is IfcDate v ? v.Value == Value : o is string s && s == Value;
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        public override string ToString() => Value ?? "";
    }

    /// <summary>A date and time, YYYY-MM-DDThh:mm:ss.</summary>
    public readonly struct IfcDateTime : IfcSimpleValue
    {
        public string Value { get; }
        object IExpressValueType.Value => Value;
        public IfcDateTime(string value) { Value = value; }
        public static implicit operator IfcDateTime(string value) => new IfcDateTime(value);
        public static implicit operator string(IfcDateTime v) => v.Value;
        public override bool Equals(object o) => o is IfcDateTime v ? v.Value == Value : o is string s && s == Value;
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        public override string ToString() => Value ?? "";
    }

    /// <summary>A duration, PnYnMnDTnHnMnS.</summary>
    public readonly struct IfcDuration : IfcSimpleValue
    {
        public string Value { get; }
        object IExpressValueType.Value => Value;
        public IfcDuration(string value) { Value = value; }
        public static implicit operator IfcDuration(string value) => new IfcDuration(value);
        public static implicit operator string(IfcDuration v) => v.Value;
        public override bool Equals(object o) => o is IfcDuration v ? v.Value == Value : o is string s && s == Value;
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        public override string ToString() => Value ?? "";
    }

    /// <summary>Type of IfcWorkTime.RecurrencePattern; its attributes are not written yet: nobody sets them.</summary>
    public class IfcRecurrencePattern : PersistEntity { }

    public abstract class IfcSchedulingTime : PersistEntity
    {
        public IfcLabel? Name { get; set; }
        public IfcDataOriginEnum? DataOrigin { get; set; }
        public IfcLabel? UserDefinedDataOrigin { get; set; }
    }

    public class IfcWorkTime : IfcSchedulingTime
    {
        public IfcRecurrencePattern RecurrencePattern { get; set; }
        public IfcDate? StartDate { get; set; }
        public IfcDate? FinishDate { get; set; }
    }

    /// <summary>The times of a task.</summary>
    public class IfcTaskTime : IfcSchedulingTime
    {
        public IfcTaskDurationEnum? DurationType { get; set; }
        public IfcDuration? ScheduleDuration { get; set; }
        public IfcDateTime? ScheduleStart { get; set; }
        public IfcDateTime? ScheduleFinish { get; set; }
        public IfcDateTime? EarlyStart { get; set; }
        public IfcDateTime? EarlyFinish { get; set; }
        public IfcDateTime? LateStart { get; set; }
        public IfcDateTime? LateFinish { get; set; }
        public IfcDuration? FreeFloat { get; set; }
        public IfcDuration? TotalFloat { get; set; }
        public IfcBoolean? IsCritical { get; set; }
        public IfcDateTime? StatusTime { get; set; }
        public IfcDuration? ActualDuration { get; set; }
        public IfcDateTime? ActualStart { get; set; }
        public IfcDateTime? ActualFinish { get; set; }
        public IfcDuration? RemainingTime { get; set; }
        public IfcPositiveRatioMeasure? Completion { get; set; }
    }
}
