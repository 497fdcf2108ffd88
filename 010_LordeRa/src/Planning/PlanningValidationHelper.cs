/*
 * Checks planning text inputs before any IFC file is touched, and supplies the current time in the
 * same text form. Each Validate method returns false with a message naming the field instead of
 * throwing, so callers can report it as a runtime error.
 */
using System;
using System.Globalization;
using Xbim.Common;

namespace Planning
{
    public static class PlanningValidationHelper
    {
        /// <summary>
        /// Used only in the error message; parsing itself follows XmlConvert's duration grammar.
        /// </summary>
        private const string ISO_DURATION_FORMAT = "PnYnMnDTnHnMnS";
        private const string ISO_DATETIME_FORMAT = "yyyy-MM-ddTHH:mm:ss";

        public static bool ValidateDuration(string duration, out string errorMessage)
        {
            errorMessage = null;

            if (string.IsNullOrWhiteSpace(duration))
            {
                errorMessage = "Duration cannot be empty";
                return false;
            }

            try
            {
                // Accepts forms such as P1DT2H or PT30M; the parsed TimeSpan is discarded, since
                // only success matters.
                System.Xml.XmlConvert.ToTimeSpan(duration);
                return true;
            }
            catch (FormatException)
            {
                errorMessage = $"Duration '{duration}' is not in the ISO 8601 format {ISO_DURATION_FORMAT}";
                return false;
            }
        }

        public static bool ValidateDateTime(string datetime, string fieldName, out string errorMessage)
        {
            errorMessage = null;

            if (string.IsNullOrWhiteSpace(datetime))
            {
                errorMessage = $"{fieldName} cannot be empty";
                return false;
            }

            // This is an exact, invariant-culture match, so two-digit fields and a literal T are
            // required. A date without its time part, or one with a zone suffix, fails, and a
            // passing value is always 19 characters.
            if (!DateTime.TryParseExact(datetime, ISO_DATETIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
            {
                errorMessage = $"{fieldName} '{datetime}' is not in the ISO 8601 format {ISO_DATETIME_FORMAT}";
                return false;
            }

            return true;
        }

        public static string GetCurrentDateTimeISO()
        {
            // Local time, written without any offset.
            return DateTime.Now.ToString(ISO_DATETIME_FORMAT, CultureInfo.InvariantCulture);
        }
    }
}
