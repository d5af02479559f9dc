/*
 * Static helpers for the mobile screens that turn backend values into display data.
 * GetWebPointValue turns a web point and its settings into display text, picking a branch from the
 * point's Type. GetHoursMinutesSeconds and GetTimeAgo render durations and elapsed time.
 * IncrementDateTime and DecrementDateTime move a quick-graph date by one step of a numbered span.
 * The class holds no state, so the methods can be called in any order.
 */
using LANVINOR.Backend.Objects.WebPoints;
using LANVINOR.Backend.Objects.WebQuickGraphs;
using System;

namespace LANVINOR.Mobile
{
    public static class GlobalHelperMethods
    {
		/// <summary>
		/// The text comes back through the out parameter rather than a return value. Each branch
		/// casts both arguments with as to the subclasses matching Type, so callers must pass a
		/// point and settings of that kind; otherwise the cast gives null.
		/// </summary>
		public static void GetWebPointValue(WebPoint webPoint, WebPointSettings settings, out string value)
		{
			// This default stays for any Type without a case below, and for String,
			// IntegerImageList and StringImageList points whose Value is null.
			value = "--";
			switch (webPoint.Type)
			{
				case Backend.enWebPointType.String:
					{
						var p = webPoint as StringWebPoint;
						var s = settings as StringWebPointSettings;
						if (p.Value != null)
							value = p.Value;
						break;
					}
				case Backend.enWebPointType.IntegerImageList:
					{
						var p = webPoint as IntegerImageListWebPoint;
						var s = settings as IntegerImageListWebPointSettings;
						if (p.Value != null)
							value = p.Value;
						break;
					}
				case Backend.enWebPointType.StringImageList:
					{
						var p = webPoint as StringImageListWebPoint;
						var s = settings as StringImageListWebPointSettings;
						if (p.Value != null)
							value = p.Value;
						break;
					}
				case Backend.enWebPointType.Float:
					{
						var p = webPoint as FloatWebPoint;
						var s = settings as FloatWebPointSettings;
						if (p.Value != null)
							value = p.Value.ToString();
						else
							value = "--";
						// Units are appended with no separator, even after the placeholder: Value
						// 21.5 with Units "V" gives "21.5V", and a null Value gives "--V".
						value = value + ((s.HasUnits) ? s.Units : "");
						break;
					}
				case Backend.enWebPointType.Integer:
					{
						var p = webPoint as IntegerWebPoint;
						var s = settings as IntegerWebPointSettings;
						if (p.Value != null)
							value = p.Value.ToString();
						else
							value = "--"; 
						value = value + ((s.HasUnits) ? s.Units : "");
						break;
					}
				case Backend.enWebPointType.IntegerList:
					{
						var p = webPoint as IntegerListWebPoint;
						var s = settings as IntegerListWebPointSettings;
						if (p.Value != null)
							value = p.Value;
						else
							value = "--";
						value = value + ((s.HasUnits) ? s.Units : "");
						break;
					}
				case Backend.enWebPointType.IntegerTimer:
					{
						var p = webPoint as IntegerTimerWebPoint;
						var s = settings as IntegerTimerWebPointSettings;
						var h = "";
						var m = "";
						var sec = "";
						var mil = "";
						// Each enabled part becomes its number plus a suffix, or "00" plus the
						// suffix when the point has no value for it; disabled parts stay empty
						// strings.
						if (s.UseHours)
						{
							if (p.Hours != null)
							{
								h = p.Hours.Value.ToString() + "hrs";
							}
							else
							{
								h = "00" + "hrs";
							}
						}
						if (s.UseMinutes)
						{
							if (p.Minutes != null)
							{
								m = p.Minutes.Value.ToString() + "mins";
							}
							else
							{
								m = "00" + "mins";
							}
						}
						if (s.UseSeconds)
						{
							if (p.Seconds != null)
							{
								sec = p.Seconds.Value.ToString() + "secs";
							}
							else
							{
								sec = "00" + "secs";
							}
						}
						if (s.UseMilliseconds)
						{
							if (p.Milliseconds != null)
							{
								mil = p.Milliseconds.Value.ToString() + "ms";
							}
							else
							{
								mil = "00" + "ms";
							}
						}
						// The four parts are joined by single spaces even when empty: minutes 5
						// and seconds 30 with hours and milliseconds off give " 5mins 30secs ".
						// This branch never leaves the "--" placeholder.
						value = string.Format("{0} {1} {2} {3}", h, m, sec, mil);
						break;
					}
				case Backend.enWebPointType.Boolean:
					{
						var p = webPoint as BooleanWebPoint;
						var s = settings as BooleanWebPointSettings;
						if (p.Value != null)
							value = p.Value;
						else
							value = "--";
						value = value + ((s.HasUnits) ? s.Units : "");
						break;
					}
				case Backend.enWebPointType.DateString:
					{
						var p = webPoint as DateStringWebPoint;
						var s = settings as DateStringWebPointSettings;
						if (p.FormattedValue != null)
							value = p.FormattedValue;
						else
							value = "--";
						value = value + ((s.HasUnits) ? s.Units : "");
						break;
					}
				case Backend.enWebPointType.TimeString:
					{
						var p = webPoint as TimeStringWebPoint;
						var s = settings as TimeStringWebPointSettings;
						if (p.FormattedValue != null)
							value = p.FormattedValue;
						else
							value = "--";
						value = value + ((s.HasUnits) ? s.Units : "");
						break;
					}
				case Backend.enWebPointType.SetButton:
					{
						var p = webPoint as SetButtonWebPoint;
						var s = settings as SetButtonWebPointSettings;
						if (p.Value != null)
							value = p.Value;
						else
							value = "--";
						value = value + ((s.HasUnits) ? s.Units : "");
						break;
					}
				case Backend.enWebPointType.ResetButton:
					{
						var p = webPoint as ResetButtonWebPoint;
						var s = settings as ResetButtonWebPointSettings;
						if (p.Value != null)
							value = p.Value;
						else
							value = "--";
						value = value + ((s.HasUnits) ? s.Units : "");
						break;
					}
				case Backend.enWebPointType.IntegerButton:
					{
						var p = webPoint as IntegerButtonWebPoint;
						var s = settings as IntegerButtonWebPointSettings;
						// Here the text comes from the settings' HTMLContent, not from the point,
						// so p is not read in this branch.
						if (s.HTMLContent != null)
							value = s.HTMLContent;
						else
							value = "--";
						value = value + ((s.HasUnits) ? s.Units : "");
						break;
					}
				case Backend.enWebPointType.FloatBarGraph:
					{
						var s = settings as FloatBarGraphWebPointSettings;
						var p = webPoint as FloatBarGraphWebPoint;
						// Bar graphs fall back to "0" instead of "--" and append no units.
						if (p.Value != null)
						{
							value = p.Value.Value.ToString();
						}
						else
							value = "0";
						break;
					}
				case Backend.enWebPointType.IntegerBarGraph:
					{
						var s = settings as IntegerBarGraphWebPointSettings;
						var p = webPoint as IntegerBarGraphWebPoint;
						if (p.Value != null)
							value = p.Value.Value.ToString();
						else
							value = "0";
						break;
					}
			}


		}

		/// <summary>
		/// Splits a millisecond count into clock parts with integer division and remainder, and
		/// whole days are dropped. For 90061001 ms: milli 1, seconds 90061 % 60 = 1, minutes 1501 %
		/// 60 = 1, hours 25 % 24 = 1. A negative input gives negative parts, since the C# remainder
		/// keeps the dividend's sign.
		/// </summary>
		public static void GetHoursMinutesSeconds(long milliseconds, out int hours, out int minutes, out int seconds, out int milli)
		{
			milli = (int)(milliseconds % 1000L);
			seconds = (int)(milliseconds / 1000L) % 60;
			minutes = (int)((milliseconds / (1000L * 60L)) % 60L);
			hours = (int)((milliseconds / (1000L * 60L * 60L)) % 24L); //will roll back to 0 after hours is 23
		}

		/// <summary>
		/// Builds relative-time text from the gap between oldDate and the local clock. The
		/// thresholds are tried in ascending order and the first match wins, so each bucket only
		/// sees spans at or above the previous limit.
		/// </summary>
		public static string GetTimeAgo(DateTime oldDate)
		{
			var dateNow = DateTime.Now;
			// The span is taken as its length, so a date slightly in the future (clock skew) falls
			// into an "ago" bucket with positive counts, as the thresholds below test.
			var span = new TimeSpan(dateNow.Ticks - oldDate.Ticks).Duration();
			var seconds = span.TotalSeconds;

			if (seconds < 60)
			{
				return span.Seconds != 1 ? span.Seconds + " seconds ago" : "1 second ago";
			}
			if (seconds < 120)
			{
				return "1 minute ago";
			}
			// Under an hour, the Minutes component equals the whole minute count: 2699 s gives "44
			// minutes ago".
			if (seconds < 2700) // 45 * 60
			{
				return span.Minutes + " minutes ago";
			}
			// Spans from 45 up to 90 minutes round to one hour: 3000 s gives "1 hour ago".
			if (seconds < 5400) // 90 * 60
			{
				return "1 hour ago";
			}
			if (seconds < 86400)
			{ // 24 * 60 * 60
				// 7200 s has Hours 2, giving "2 hours ago".
				return span.Hours + " hours ago";
			}
			//// 48 * 60 * 60
			if (seconds < 172800)
			{
				// Spans from 24 to 48 hours have Days equal to 1 here.
				return span.Days + " day ago";
			}
			//// 30 * 24 * 60 * 60
			if (seconds < 2592000)
			{
				return span.Days + " days ago";
			}
			//// 12 * 30 * days = whole year
			if (seconds < 31104000)
			{
				// Months are floored 30-day blocks: 30 days gives 1 and 359 days gives 11.
				var months = Convert.ToInt32(Math.Floor((double)span.Days / 30));
				return months > 1 ? months + " months ago" : "1 month ago";
			}

			// Years are floored 365-day blocks, so 360 to 729 days give 0 or 1 and both print "1
			// year ago"; 800 days gives "2 years ago".
			var years = Convert.ToInt32(Math.Floor((double)span.Days / 365));
			return years > 1 ? years + " years ago" : "1 year ago";

		}

		/// <summary>
		/// Moves the end of a quick-graph window forward by one step of spanType (1 to 6) for the
		/// graph's type. Any other spanType or graph type returns newEnd unchanged. Line graphs
		/// step by 1 hour, 12 hours, 1 day, 1 week, 1 month or 1 year.
		/// </summary>
		public static DateTime IncrementDateTime(DateTime newEnd, int spanType, WebQuickGraphSettings settings)
		{
			switch (settings.Type)
			{
				case Backend.enWebQuickGraphType.Line:
					{
						switch (spanType)
						{
							case 1:
								newEnd = newEnd.AddHours(1);
								break;
							case 2:
								newEnd = newEnd.AddHours(12);
								break;
							case 3:
								newEnd = newEnd.AddDays(1);
								break;
							case 4:
								newEnd = newEnd.AddDays(7);
								break;
							case 5:
								// AddMonths and AddYears clamp to the last valid day, so a month
								// step from the 31st can land on the 30th or earlier.
								newEnd = newEnd.AddMonths(1);
								break;
							case 6:
								newEnd = newEnd.AddYears(1);
								break;
						}
						break;
					}
				// Column graphs snap the result to a boundary after stepping: to the hour for
				// span 1, to midnight for spans 2 to 5, and to the first of the month for span 6.
				case Backend.enWebQuickGraphType.Column:
					{
						switch (spanType)
						{
							case 1:
								newEnd = newEnd.AddDays(1);
								// Rebuilding through the constructor drops minutes, seconds and
								// milliseconds and gives DateTimeKind.Unspecified. For Column
								// graphs span 1 steps a whole day, so 14:37 becomes 14:00 on the
								// next day.
								newEnd = new DateTime(newEnd.Year, newEnd.Month, newEnd.Day, newEnd.Hour, 0, 0);
								break;
							case 2:
								newEnd = newEnd.AddDays(7);
								newEnd = new DateTime(newEnd.Year, newEnd.Month, newEnd.Day, 0, 0, 0);
								break;
							case 3:
								newEnd = newEnd.AddDays(14);
								newEnd = new DateTime(newEnd.Year, newEnd.Month, newEnd.Day, 0, 0, 0);
								break;
							case 4:
								newEnd = newEnd.AddMonths(1);
								newEnd = new DateTime(newEnd.Year, newEnd.Month, newEnd.Day, 0, 0, 0);
								break;
							case 5:
								newEnd = newEnd.AddMonths(2);
								newEnd = new DateTime(newEnd.Year, newEnd.Month, newEnd.Day, 0, 0, 0);
								break;
							case 6:
								newEnd = newEnd.AddYears(1);
								// Span 6 moves a year and also resets to midnight on the first of
								// that month.
								newEnd = new DateTime(newEnd.Year, newEnd.Month, 1, 0, 0, 0);
								break;
						}
						break;
					}
			}

			return newEnd;
		}

		/// <summary>
		/// Mirrors IncrementDateTime with every step negated, Column snapping included, so keep the
		/// two tables aligned when changing either. Because of month clamping, a forward and then
		/// backward month step from the 31st can end on an earlier day than it started.
		/// </summary>
		public static DateTime DecrementDateTime(DateTime newStart, int spanType, WebQuickGraphSettings settings)
		{
			switch (settings.Type)
			{
				case Backend.enWebQuickGraphType.Line:
					{
						switch (spanType)
						{
							case 1:
								newStart = newStart.AddHours(-1);
								break;
							case 2:
								newStart = newStart.AddHours(-12);
								break;
							case 3:
								newStart = newStart.AddDays(-1);
								break;
							case 4:
								newStart = newStart.AddDays(-7);
								break;
							case 5:
								newStart = newStart.AddMonths(-1);
								break;
							case 6:
								newStart = newStart.AddYears(-1);
								break;
						}
						break;
					}
				case Backend.enWebQuickGraphType.Column:
					{
						switch (spanType)
						{
							case 1:
								newStart = newStart.AddDays(-1);
								// Stepping back also keeps the hour: 14:37 minus span 1 gives
								// 14:00 on the previous day.
								newStart = new DateTime(newStart.Year, newStart.Month, newStart.Day, newStart.Hour, 0, 0);
								break;
							case 2:
								newStart = newStart.AddDays(-7);
								newStart = new DateTime(newStart.Year, newStart.Month, newStart.Day, 0, 0, 0);
								break;
							case 3:
								newStart = newStart.AddDays(-14);
								newStart = new DateTime(newStart.Year, newStart.Month, newStart.Day, 0, 0, 0);
								break;
							case 4:
								// The day of month is kept after clamping, and only the time is
								// cleared to midnight.
								newStart = newStart.AddMonths(-1);
								newStart = new DateTime(newStart.Year, newStart.Month, newStart.Day, 0, 0, 0);
								break;
							case 5:
								newStart = newStart.AddMonths(-2);
								newStart = new DateTime(newStart.Year, newStart.Month, newStart.Day, 0, 0, 0);
								break;
							case 6:
								newStart = newStart.AddYears(-1);
								newStart = new DateTime(newStart.Year, newStart.Month, 1, 0, 0, 0);
								break;
						}
						break;
					}
			}

			return newStart;
		}
	}
}
