/*
 * Drives a TestCalendar the way a user would and checks three things: the events it logs, its
 * SelectedDate, and pixel counts in bitmaps of what it paints. Each test starts from the
 * CalendarTest fixture, so cell positions and dates rest on December 2026 under en-US, with
 * columns Sunday to Saturday: row 0 runs from 29 November to 5 December, row 1 from the 6th to the
 * 12th, row 2 from the 13th to the 19th and row 3 from the 20th to the 26th. CultureTests builds
 * the control under fr-FR instead and compares its header, pixel by pixel, with one drawn by hand
 * in the same font.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Valsatia.Forms;
using Xunit;
using static TestCalendar;

public class CalendarTests : CalendarTest
{
	/// <summary>
	/// The colour of a special day once its weekday is disabled, checked at the end of
	/// SpecialDaysAreRedAndMutedWhereGreyed.
	/// </summary>
	static readonly Color MutedRed = Color.FromArgb(200, 114, 114);

	[Fact]
	public void PicksADayUnlessCancelledOrGreyed()
	{
		// Day(0, 3) is Sunday 20 December, so weekDay is 0, and DayClicked comes before
		// SelectedChanged.
		Calendar.ClickAt(Day(0, 3));
		Assert.Equal(new[] { "DayClicked 20/12/2026 0", "SelectedChanged" }, Calendar.Log);
		Assert.Equal(new DateTime(2026, 12, 20), Calendar.SelectedDate);

		// Setting CancelEventAction inside DayClicked keeps the selection off the clicked Thursday
		// 17th; this handler stays attached for the rest of the test.
		Calendar.DayClicked += (day, month, year, weekDay) => Calendar.CancelEventAction = true;
		Calendar.ClickAt(Day(4, 2));
		Assert.Equal(new DateTime(2026, 12, 20), Calendar.SelectedDate);

		Calendar.Log.Clear();
		// A click on Monday 21st in a disabled column raises no event at all, not even DayClicked.
		Calendar.MondayEnabled = false;
		Calendar.ClickAt(Day(1, 3));
		Assert.Empty(Calendar.Log);
	}

	[Fact]
	public void DoubleClickReportsTheDay()
	{
		// OnDoubleClick carries no coordinates, so the day comes from the cursor position that
		// DoubleClickAt sets: Thursday 17th, weekDay 4. No SelectedChanged follows.
		Calendar.DoubleClickAt(Day(4, 2));
		Assert.Equal(new[] { "DayDoubleClicked 17/12/2026 4" }, Calendar.Log);
	}

	[Fact]
	public void MonthArrowsCarryTheDayClampedToTheMonthsEnd()
	{
		// 31 December goes to 31 January, then to 28 February because 2027 is not a leap year, and
		// back to 28 January: the clamped day is kept, not the 31st.
		Calendar.SelectedDate = new DateTime(2026, 12, 31);
		Calendar.ClickAt(RightArrow);
		Assert.Equal(new DateTime(2027, 1, 31), Calendar.SelectedDate);
		Calendar.ClickAt(RightArrow);
		Assert.Equal(new DateTime(2027, 2, 28), Calendar.SelectedDate);
		Calendar.ClickAt(LeftArrow);
		Assert.Equal(new DateTime(2027, 1, 28), Calendar.SelectedDate);
		// Four: the SelectedDate set above plus the three arrow clicks, since the fixture cleared
		// the log.
		Assert.Equal(4, Calendar.Log.FindAll(e => e == "SelectedChanged").Count);
	}

	[Fact]
	public void YearArrowsAndYearTextStepTheYear()
	{
		// The area of the year spin arrows just right of the year text, with no black in it until
		// the pointer hovers over the year.
		Rectangle arrows = new Rectangle(96, 3, 5, 11);
		using (Bitmap shot = Calendar.Shot())
			Assert.Equal(0, Pixels(shot, arrows, Color.Black));
		Calendar.HoverAt(YearText);
		using (Bitmap shot = Calendar.Shot())
			Assert.True(Pixels(shot, arrows, Color.Black) > 10);

		Calendar.ClickAt(YearUp);
		Assert.Equal(2027, Calendar.SelectedDate.Year);
		Calendar.ClickAt(YearDown);
		Assert.Equal(2026, Calendar.SelectedDate.Year);
		// Left and right clicks on the year text step the year up and down like the arrows, and
		// only these two clicks raise YearFieldClicked.
		Calendar.ClickAt(YearText);
		Assert.Equal(2027, Calendar.SelectedDate.Year);
		Calendar.ClickAt(YearText, MouseButtons.Right);
		Assert.Equal(2026, Calendar.SelectedDate.Year);
		Assert.Equal(2, Calendar.Log.FindAll(e => e == "YearFieldClicked").Count);

		// Cancelling in YearFieldClicked leaves the year as it is.
		Calendar.YearFieldClicked += (s, e) => Calendar.CancelEventAction = true;
		Calendar.ClickAt(YearText);
		Assert.Equal(2026, Calendar.SelectedDate.Year);

		// With HideYearArrows the arrows stay undrawn even while hovering, and a click where the
		// up arrow would be does not change the year.
		Calendar.HideYearArrows = true;
		Calendar.HoverAt(YearText);
		Calendar.ClickAt(YearUp);
		Assert.Equal(2026, Calendar.SelectedDate.Year);
		using (Bitmap shot = Calendar.Shot())
			Assert.Equal(0, Pixels(shot, arrows, Color.Black));
	}

	[Fact]
	public void AdjacentMonthDaysAreGreyAndSelectTheirRealDate()
	{
		// 29 November lies in an adjacent month, and with the defaults it is neither drawn nor
		// clickable.
		Calendar.ClickAt(Day(0, 0));
		Assert.Empty(Calendar.Log);
		Assert.Equal(0, Calendar.DayPixels(0, 0, Gray));

		Calendar.DrawOutOfBounds = true;
		Assert.True(Calendar.DayPixels(0, 0, Gray) > 0);
		// A day that is drawn but not clickable still logs nothing.
		Calendar.ClickableOutOfBounds = false;
		Calendar.ClickAt(Day(0, 0));
		Assert.Empty(Calendar.Log);

		Calendar.ClickableOutOfBounds = true;
		Calendar.DoubleClickAt(Day(0, 0));
		Calendar.ClickAt(Day(0, 0));
		// The real date is reported with weekDay 0, and selecting it switches the view to
		// November, which the row-5 click below relies on.
		Assert.Equal(new[] { "DayDoubleClicked 29/11/2026 0", "DayClicked 29/11/2026 0", "SelectedChanged" }, Calendar.Log);
		Assert.Equal(new DateTime(2026, 11, 29), Calendar.SelectedDate);

		// November 2026 starts on a Sunday, so row 5 begins with 6 December.
		Calendar.ClickAt(Day(0, 5));
		Assert.Equal(new DateTime(2026, 12, 6), Calendar.SelectedDate);
	}

	[Fact]
	public void SelectedDateShowsItsMonthAndIgnoresDatesOutOfBounds()
	{
		// Selecting a date in another month shows that month. The RoyalBlue selection highlight
		// fills most of the 18 by 18 cell of Friday 5th.
		Calendar.SelectedDate = new DateTime(2027, 3, 5);
		Assert.Equal(new DateTime(2027, 3, 5), Calendar.SelectedDate);
		Assert.Equal(new[] { "SelectedChanged" }, Calendar.Log);
		// March 2027 starts on a Monday.
		Assert.True(Calendar.DayPixels(5, 0, Color.RoyalBlue) > 100);

		// A date past the enabled maximum is ignored outright: the old selection stays and no
		// SelectedChanged is raised, unlike switching a bound on, which pulls the selection in.
		Calendar.MaxDate = new DateTime(2027, 3, 10);
		Calendar.UseMaxDate = true;
		Calendar.Log.Clear();
		Calendar.SelectedDate = new DateTime(2027, 3, 20);
		Assert.Equal(new DateTime(2027, 3, 5), Calendar.SelectedDate);
		Assert.Empty(Calendar.Log);
	}

	[Fact]
	public void BoundsGreyDaysStopArrowsAndPullTheSelectionIn()
	{
		// The area of the next-month arrow, drawn in black while a later month is allowed.
		Rectangle rightArrow = new Rectangle(124, 3, 9, 9);
		using (Bitmap shot = Calendar.Shot())
			Assert.True(Pixels(shot, rightArrow, Color.Black) > 0);
		Calendar.MinDate = new DateTime(2026, 12, 10);
		Calendar.MaxDate = new DateTime(2026, 12, 20);
		// The 5th is set while the bounds are still off, so it is accepted; switching UseMinDate
		// on then moves the selection up to the 10th.
		Calendar.SelectedDate = new DateTime(2026, 12, 5);
		Calendar.UseMinDate = true;
		Calendar.UseMaxDate = true;
		Assert.Equal(new DateTime(2026, 12, 10), Calendar.SelectedDate);
		// Tuesday 8th, before the minimum, and Monday 21st, after the maximum, are drawn grey, and
		// the right arrow disappears because January lies past the maximum.
		Assert.True(Calendar.DayPixels(2, 1, Gray) > 0);
		Assert.True(Calendar.DayPixels(1, 3, Gray) > 0);
		using (Bitmap shot = Calendar.Shot())
			Assert.Equal(0, Pixels(shot, rightArrow, Color.Black));

		Calendar.Log.Clear();
		// Clicks on greyed days, on both month arrows and on the year arrow all do nothing, since
		// both neighbouring months and the next year lie outside the bounds.
		Calendar.ClickAt(Day(2, 1));
		Calendar.ClickAt(Day(1, 3));
		Calendar.ClickAt(LeftArrow);
		Calendar.ClickAt(RightArrow);
		Calendar.ClickAt(YearUp);
		Assert.Empty(Calendar.Log);
		Assert.Equal(new DateTime(2026, 12, 10), Calendar.SelectedDate);

		Calendar.UseMinDate = false;
		// With the maximum before the shown month, the right-arrow click logs nothing and the
		// selection ends on 1 December.
		Calendar.MaxDate = new DateTime(2026, 10, 5);
		Calendar.ClickAt(RightArrow);
		Assert.Empty(Calendar.Log);
		Assert.Equal(new DateTime(2026, 12, 1), Calendar.SelectedDate);
	}

	[Fact]
	public void DisabledWeekdaysAreGreyAndLoseTheSelection()
	{
		// Saturday 19th is drawn grey, with no black text, and ignores clicks.
		Calendar.SaturdayEnabled = false;
		Assert.True(Calendar.DayPixels(6, 2, Gray) > 0);
		Assert.Equal(0, Calendar.DayPixels(6, 2, Color.Black));
		Calendar.ClickAt(Day(6, 2));
		Assert.Empty(Calendar.Log);

		// Selecting the disabled Saturday lands on Sunday 20th instead.
		Calendar.SelectedDate = new DateTime(2026, 12, 19);
		Assert.Equal(new DateTime(2026, 12, 20), Calendar.SelectedDate);
	}

	[Fact]
	public void SpecialDaysAreRedAndMutedWhereGreyed()
	{
		// Arguments run day, month, year. Year 0 makes the 25 December entry hold in every year,
		// while the dated 14 December holds only in 2026. So in 2026 Monday 14th and Friday 25th
		// are red and Tuesday 15th is not.
		Calendar.SpecialDays.Add(null, new DateTime(2026, 12, 14));
		Calendar.SpecialDays.Add(null, 25, 12, 0);
		Assert.True(Calendar.DayPixels(1, 2, Color.Red) > 0);
		Assert.True(Calendar.DayPixels(5, 3, Color.Red) > 0);
		Assert.Equal(0, Calendar.DayPixels(2, 2, Color.Red));

		// December 2028 starts on a Friday: the 25th is in row 4, the 14th in row 2.
		Calendar.SelectedDate = new DateTime(2028, 12, 1);
		// In 2028 Monday 25th is red and Thursday 14th is not.
		Assert.True(Calendar.DayPixels(1, 4, Color.Red) > 0);
		Assert.Equal(0, Calendar.DayPixels(4, 2, Color.Red));

		Calendar.SelectedDate = new DateTime(2026, 12, 13);
		// SaturdaySpecial turns the whole Saturday column red, here the 5th; disabling Saturday
		// then turns that red into MutedRed.
		Calendar.SaturdaySpecial = true;
		Assert.True(Calendar.DayPixels(6, 0, Color.Red) > 0);
		Calendar.SaturdayEnabled = false;
		Assert.Equal(0, Calendar.DayPixels(6, 0, Color.Red));
		Assert.True(Calendar.DayPixels(6, 0, MutedRed) > 0);
	}

	[Fact]
	public void MarkedDaysAreUnderlinedOrBold()
	{
		// A 17 by 2 strip near the bottom of the cell of Tuesday 15th, at x = 2 * 17 + 8 = 42 and
		// y = 32 + 2 * 18 + 14 = 82. Taken before marking, regular is the amount of black text
		// that the bold style must exceed.
		Rectangle underMark = new Rectangle(2 * 17 + 8, 32 + 2 * 18 + 14, 17, 2);
		int regular = Calendar.DayPixels(2, 2, Color.Black);
		Calendar.MarkedDays.Add(null, new DateTime(2026, 12, 15));
		using (Bitmap shot = Calendar.Shot())
			Assert.True(Pixels(shot, underMark, Color.Red) > 10);

		// Bold drops the red underline and thickens the day's black digits instead.
		Calendar.MarkStyle = MarkedDaysStyle.Bold;
		using (Bitmap shot = Calendar.Shot())
			Assert.Equal(0, Pixels(shot, underMark, Color.Red));
		Assert.True(Calendar.DayPixels(2, 2, Color.Black) > regular);
	}

	[Fact]
	public void FrameAndBackColor()
	{
		// Corner pixel (0, 0) is the ControlDark frame, while (3, 25) and (60, 135) inside show
		// the default white background.
		using (Bitmap shot = Calendar.Shot())
		{
			Assert.Equal(SystemColors.ControlDark.ToArgb(), shot.GetPixel(0, 0).ToArgb());
			Assert.Equal(Color.White.ToArgb(), shot.GetPixel(3, 25).ToArgb());
			Assert.Equal(Color.White.ToArgb(), shot.GetPixel(60, 135).ToArgb());
		}
		// Without the frame and with UseBackColor, the same inner pixels take BackColor.
		Calendar.DrawFrame = false;
		Calendar.UseBackColor = true;
		Calendar.BackColor = Color.LightYellow;
		using (Bitmap shot = Calendar.Shot())
		{
			Assert.NotEqual(SystemColors.ControlDark.ToArgb(), shot.GetPixel(0, 0).ToArgb());
			Assert.Equal(Color.LightYellow.ToArgb(), shot.GetPixel(3, 25).ToArgb());
			Assert.Equal(Color.LightYellow.ToArgb(), shot.GetPixel(60, 135).ToArgb());
		}
	}

	[Fact]
	public void DateDictionaryKeepsOneValueADateAndRepaints()
	{
		// These are the calendar's own MarkedDays, so their changes should repaint the control.
		DateDictionary days = Calendar.MarkedDays;
		int changed = 0, invalidated = 0;
		days.Changed += (s, e) => changed++;
		Calendar.Invalidated += (s, e) => invalidated++;

		days.Add("first", new DateTime(2026, 12, 15));
		// A second value for the same date is dropped: the first stays, and neither Changed nor a
		// repaint follows.
		days.Add("second", 15, 12, 2026);
		Assert.Equal("first", days.Item(15, 12, 2026));
		Assert.Null(days.Item(new DateTime(2026, 12, 16)));
		Assert.Equal(1, changed);
		Assert.Equal(1, invalidated);

		// Removing a date that holds nothing raises no Changed; removing 15 December raises one,
		// with one repaint each time.
		days.Remove(16, 12, 2026);
		days.Remove(new DateTime(2026, 12, 15));
		Assert.Null(days.Item(15, 12, 2026));
		Assert.Equal(2, changed);
		Assert.Equal(2, invalidated);
	}
}

public class CultureTests : CalendarTest
{
	/// <summary>
	/// The fixture sets fr-FR only while constructing the control, so the French drawing checked
	/// below comes from the culture current at construction.
	/// </summary>
	public CultureTests() : base("fr-FR") { }

	[Fact]
	public void ShowsTheMonthInTheCulturesNamesAndWeekOrder()
	{
		// Before the fixture selects 13 December 2026, the control starts on today's date.
		Assert.Equal(DateTime.Today, StartDate);
		// March 2026 starts on a Sunday, the last column of a week from Monday: six rows.
		Calendar.SelectedDate = new DateTime(2026, 3, 31);
		// 31 March is a Tuesday, in column 1 of row 5.
		Assert.True(Calendar.DayPixels(1, 5, Color.RoyalBlue) > 100);

		using (Bitmap shot = Calendar.Shot())
		using (Bitmap expected = new Bitmap(136, 144))
		using (Graphics g = Graphics.FromImage(expected))
		using (StringFormat centred = new StringFormat())
		using (Brush gray = new SolidBrush(Gray))
		{
			// The expected header has a white ground and a Control-coloured title band. The month
			// and year appear in French, centred on x 68, and the gray Monday-first weekday
			// initials are centred in 17-pixel columns from x 8.
			g.TextRenderingHint = TextRenderingHint.AntiAlias;
			g.Clear(Color.White);
			g.FillRectangle(SystemBrushes.Control, 2, 2, 133, 16);
			string title = "mars 2026";
			g.DrawString(title, Calendar.Font, Brushes.Black, 68 - g.MeasureString(title, Calendar.Font).Width / 2, 4);
			centred.Alignment = StringAlignment.Center;
			for (int i = 0; i < 7; i++)
				g.DrawString("lmmjvsd".Substring(i, 1), Calendar.Font, gray, new RectangleF(i * 17 + 8, 19, 17, 15), centred);

			// The area from x 12 to 119 and y 2 to 29 leaves out both month arrows, and every
			// pixel in it must match exactly.
			Rectangle header = new Rectangle(12, 2, 108, 28);
			Assert.Equal(header.Width * header.Height, Same(shot, expected, header));
			Assert.Equal(SystemColors.ControlDark.ToArgb(), shot.GetPixel(0, 0).ToArgb());
		}
	}

	/// <summary>
	/// Counts the pixels of r whose ARGB values are equal in both bitmaps, with no tolerance,
	/// unlike Pixels.
	/// </summary>
	static int Same(Bitmap a, Bitmap b, Rectangle r)
	{
		int n = 0;
		for (int y = r.Top; y < r.Bottom; y++)
			for (int x = r.Left; x < r.Right; x++)
				if (a.GetPixel(x, y).ToArgb() == b.GetPixel(x, y).ToArgb())
					n++;
		return n;
	}
}
