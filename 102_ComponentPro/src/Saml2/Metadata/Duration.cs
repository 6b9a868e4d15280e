using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace ComponentPro.Saml2.Metadata
{
    /// <summary>
    /// Simple class for parsing and manipulating SAML XML Duration datatype.
    /// </summary>    
    public class Duration
    {
        private int _days;
        private int _hours;
        private int _minutes;
        private int _months;
        private bool _negative;
        private decimal _seconds;
        private int _years;
                
        /// <summary>
        /// Create an empty (all values equal to zero) Duration.
        /// </summary>
        public Duration()
        {
        }
        /// <summary>
        /// Parse a string in duration format.
        /// </summary>
        /// <param name="duration">a string in the PnYnMnDTnHnMnS format</param>
        public Duration(string duration)
        {
            // An empty string is rejected here; a string without a leading 'P' (after an optional
            // '-') is rejected below. Either way an ArgumentException is thrown before the try.
            if (string.IsNullOrEmpty(duration))
            {
                throw new ArgumentException(string.Format("Parameter '{0}' cannot be empty.", "duration"), "duration");
            }

            int index = 0;
            if (duration[index] == '-')
            {
                _negative = true; //indicates a negative duration
                index++;
            }

            if (duration[index] != 'P')
            {
                throw new ArgumentException("Duration string is invalid.", "duration");
            }

            try
            {
                // Split on 'T' so the two M searches do not clash: an M before T is months, an M
                // after T is minutes. Example: "P1Y2M3DT4H5M6.5S" gives 1y 2m 3d and 4h 5m 6.5s.
                string[] timeString = duration.Split('T');
                Match match;
                
                //Parse years
                match = new Regex("[0-9]+(?=Y)").Match(timeString[0]);
                if (match.Success)
                {
                    _years = int.Parse(match.Value);
                }

                //Parse months
                match = new Regex("[0-9]+(?=M)").Match(timeString[0]);
                if (match.Success)
                {
                    _months = int.Parse(match.Value);
                }

                //Parse days
                Regex regEx = new Regex("[0-9]+(?=D)");
                match = regEx.Match(timeString[0]);                
                if (match.Success)
                {
                    _days = int.Parse(match.Value);
                }

                if (timeString.Length > 1)
                {
                    //Parse hours
                    regEx = new Regex("[0-9]+(?=H)");
                    match = regEx.Match(timeString[1]);
                    if (match.Success)
                    {
                        _hours = int.Parse(match.Value);
                    }

                    //Parse minutes
                    regEx = new Regex("[0-9]+(?=M)");
                    match = regEx.Match(timeString[1]);
                    if (match.Success)
                    {
                        _minutes = int.Parse(match.Value);
                    }

                    //Parse seconds
                    match = new Regex(@"[0-9\.]+(?=S)").Match(timeString[1]);
                    if (match.Success)
                    {
                        string value = match.Value;
                        value = value.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        value = value.Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        _seconds = decimal.Parse(value);
                    }
                }
            }
            catch (Exception exception)
            {
                throw new Saml.SamlException(exception, Saml.SamlExceptionStatus.FailedToConvertTextToDuration);
            }
        }

        /// <summary>
        /// Create a duration initialized to the given values.
        /// </summary>
        /// <param name="negative">Indicates whether the duration is negative.</param>
        /// <param name="years">Number of years.</param>
        /// <param name="months">Number of months.</param>
        /// <param name="days">Number of days.</param>
        /// <param name="hours">Number of hours.</param>
        /// <param name="minutes">Number of minutes.</param>
        /// <param name="seconds">Number of seconds.</param>
        public Duration(bool negative, int years, int months, int days, int hours, int minutes, decimal seconds)
        {
            _negative = negative;
            _years = years;
            _months = months;
            _days = days;
            _hours = hours;
            _minutes = minutes;
            _seconds = seconds;
        }
        /// <summary>
        /// Fields equal to zero are left out. An all-zero duration still writes "PT0S", since at
        /// least one field must appear. Seconds are written with AppendFormat under the invariant
        /// culture, so the decimal separator is always a point.
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (_negative)
            {
                stringBuilder.Append("-");
            }

            stringBuilder.Append("P");
            if (_years != 0)
            {
                stringBuilder.AppendFormat("{0}Y", _years);
            }

            if (_months != 0)
            {
                stringBuilder.AppendFormat("{0}M", _months);
            }

            if (_days != 0)
            {
                stringBuilder.AppendFormat("{0}D", _days);
            }

            // The T is written when a time part follows, or when the fallback 0S below will be
            // written. Both this test and the seconds test below use the same condition (years,
            // months and hours all zero), so a T is never written without a time field after it.
            if (_hours != 0 || _minutes != 0 || _seconds != decimal.Zero || (_years == 0 && _months == 0 && _hours == 0))
            {
                stringBuilder.Append("T");
            }

            if (_hours != 0)
            {
                stringBuilder.AppendFormat("{0}H", _hours);
            }

            if (_minutes != 0)
            {
                stringBuilder.AppendFormat("{0}M", _minutes);
            }

            if (_seconds != decimal.Zero || (_years == 0 && _months == 0 && _hours == 0))
            {
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}S", _seconds);
            }

            return stringBuilder.ToString();
        }

        #region Properties
        /// <summary>
        /// Gets or sets the number of days.
        /// </summary>
        public int Days
        {
            get { return _days; }
            set { _days = value; }
        }
        /// <summary>
        /// Gets or sets the number of hours.
        /// </summary>
        public int Hours
        {
            get { return _hours; }
            set { _hours = value; }
        }
        /// <summary>
        /// Gets or sets the number of minutes.
        /// </summary>
        public int Minutes
        {
            get { return _minutes; }
            set { _minutes = value; }
        }
        /// <summary>
        /// Gets or sets the number of months.
        /// </summary>
        public int Months
        {
            get { return _months; }
            set { _months = value; }
        }
        /// <summary>
        /// Gets or sets whether the duration is negative.
        /// </summary>
        public bool Negative
        {
            get { return _negative; }
            set { _negative = value; }
        }
        /// <summary>
        /// Gets or sets the number of seconds.
        /// </summary>
        public decimal Seconds
        {
            get { return _seconds; }
            set { _seconds = value; }
        }
        /// <summary>
        /// Gets or sets the number of years.
        /// </summary>
        public int Years
        {
            get { return _years; }
            set { _years = value; }
        }
        #endregion
    }
}
