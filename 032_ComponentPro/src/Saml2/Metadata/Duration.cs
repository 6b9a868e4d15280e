using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
	
	// Summary:
	//     Represents the XML "duration" data type.
	//
	// Remarks:
	//     This class is introduced because the built-in duration type of .NET is “limited”
	//     to not allow "optional" and "variable" calendar (i.e. dates because month durations
	//     can be ambiguous). The XML "duration" data value is define in W3C XML Schema specification.
	public class Duration
	{
		private int _days;

		private int _hours;

		private int _minutes;

		private int _months;

		private bool _negative;

		private decimal _seconds;

		private int _years;

		// Summary:
		//     The default constructor of Duration class.
		public Duration()
		{
		}

		// Summary:
		//     The constructor of Duration class with a "duration" string value or a property
		//     value string defined in the metadata specification.
		//
		// Parameters:
		//   duration:
		//     The duration string value.
		//
		// Exceptions:
		//   System.ArgumentException:
		//     The duration string is invalid.
		//
		// Remarks:
		//     The XML "duration" is defined in W3C XML Schema specification. The SAML 2.0 metadata
		//     also uses "duration" value as defined in SAML 2.0 metadata specification.
		public Duration(string duration)
		{
			if (string.IsNullOrEmpty(duration))
			{
				throw new ArgumentException($"Parameter '{"duration"}' cannot be empty.", "duration");
			}
			int i = 0;
			// A leading '-' is consumed first so that the 'P' check looks at the next character.
			// For example, "-P1D" gives a negative one-day duration.
			if (duration[i] == '-')
			{
				_negative = true;
				i++;
			}
			// A string without the 'P' designator throws ArgumentException. Errors inside the try
			// below surface as SamlException instead.
			if (duration[i] != 'P')
			{
				throw new ArgumentException("Duration string is invalid.", "duration");
			}
			try
			{
				// The date and time parts are split at 'T' because 'M' means months before the T
				// and minutes after it. For example, "P1MT2M" gives 1 month and 2 minutes.
				string[] array = duration.Split('T');
				// Each field is found by a digit run followed by its designator letter. A missing
				// field stays at 0.
				Match match = new Regex("[0-9]+(?=Y)").Match(array[0]);
				if (match.Success)
				{
					// int.Parse overflows on values above int.MaxValue. That exception is wrapped
					// by the catch below.
					_years = int.Parse(match.Value);
				}
				match = new Regex("[0-9]+(?=M)").Match(array[0]);
				if (match.Success)
				{
					_months = int.Parse(match.Value);
				}
				Regex regex = new Regex("[0-9]+(?=D)");
				match = regex.Match(array[0]);
				if (match.Success)
				{
					_days = int.Parse(match.Value);
				}
				if (array.Length > 1)
				{
					regex = new Regex("[0-9]+(?=H)");
					match = regex.Match(array[1]);
					if (match.Success)
					{
						_hours = int.Parse(match.Value);
					}
					regex = new Regex("[0-9]+(?=M)");
					match = regex.Match(array[1]);
					if (match.Success)
					{
						_minutes = int.Parse(match.Value);
					}
					match = new Regex("[0-9\\.]+(?=S)").Match(array[1]);
					if (match.Success)
					{
						string value = match.Value;
						// Both '.' and ',' are rewritten to the current culture's decimal
						// separator, because decimal.Parse below uses the current culture. For
						// example, "1.5S" parses as 1.5 under a culture that uses ','.
						value = value.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
						value = value.Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
						_seconds = decimal.Parse(value);
					}
				}
			}
			catch (Exception innerException)
			{
				// All parse failures, including overflow, are reported under one SAML status, and
				// the original exception is kept as the inner exception.
				throw new SamlException(innerException, SamlExceptionStatus.FailedToConvertTextToDuration);
			}
		}

		// Summary:
		//     The constructor of Duration class with a list of properties of the duration
		//     value.
		//
		// Parameters:
		//   negative:
		//     True if the duration is negative; false otherwise.
		//
		//   years:
		//     The years value of the duration.
		//
		//   months:
		//     The months value of the duration.
		//
		//   days:
		//     The days value of the duration.
		//
		//   hours:
		//     The hours value of the duration.
		//
		//   minutes:
		//     The minutes value of the duration.
		//
		//   seconds:
		//     The seconds value of the duration.
		//
		// Remarks:
		//     The XML "duration" is defined in W3C XML Schema specification. The SAML 2.0
		//     metadata also uses "duration" value as defined in SAML 2.0 metadata specification.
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

		

		// Summary:
		//     Converts the value of this instance to a string representation value of "duration"
		//     as defined in W3C's XML specification of "duration".
		//
		// Returns:
		//     A System.String that contains the unambiguous representation for this instance.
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
			// A "T" is written when any time field is set, or when years, months and hours are all
			// zero.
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
			// Seconds are written when they are non-zero, or when years, months and hours are all
			// zero. For example, an all-zero duration prints "PT0S". Seconds are formatted with
			// the invariant culture.
			if (_seconds != decimal.Zero || (_years == 0 && _months == 0 && _hours == 0))
			{
				stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}S", _seconds);
			}
			return stringBuilder.ToString();
		}

		// Summary:
		//     Gets or sets the days attribute of the duration.
		public int Days
		{
			get
			{
				return _days;
			}
			set
			{
				_days = value;
			}
		}

		// Summary:
		//     Gets or sets the hours attribute of the duration.
		public int Hours
		{
			get
			{
				return _hours;
			}
			set
			{
				_hours = value;
			}
		}

		// Summary:
		//     Gets or sets the minutes attribute of the duration.
		public int Minutes
		{
			get
			{
				return _minutes;
			}
			set
			{
				_minutes = value;
			}
		}

		// Summary:
		//     Gets or sets the months attribute of the duration.
		public int Months
		{
			get
			{
				return _months;
			}
			set
			{
				_months = value;
			}
		}

		// Summary:
		//     Gets or sets the duration is negative.
		public bool Negative
		{
			get
			{
				return _negative;
			}
			set
			{
				_negative = value;
			}
		}

		// Summary:
		//     Gets or sets the seconds attribute of the duration.
		public decimal Seconds
		{
			get
			{
				return _seconds;
			}
			set
			{
				_seconds = value;
			}
		}

		// Summary:
		//     Gets or sets the years attribute of the duration.
		public int Years
		{
			get
			{
				return _years;
			}
			set
			{
				_years = value;
			}
		}
	}
}
