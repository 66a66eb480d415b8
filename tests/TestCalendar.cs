using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Valsatia.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The control on a shown form, clicked the way a user clicks it and painted into a bitmap.
public class TestCalendar : CalendarControl
{
	public readonly List<string> Log = new List<string>();

	public TestCalendar()
	{
		DayClicked += (day, month, year, weekDay) => Log.Add("DayClicked " + day + "/" + month + "/" + year + " " + weekDay);
		DayDoubleClicked += (day, month, year, weekDay) => Log.Add("DayDoubleClicked " + day + "/" + month + "/" + year + " " + weekDay);
		SelectedChanged += (s, e) => Log.Add("SelectedChanged");
		YearFieldClicked += (s, e) => Log.Add("YearFieldClicked");
	}

	public static readonly Point LeftArrow = new Point(5, 7), RightArrow = new Point(128, 7);
	public static readonly Point YearUp = new Point(95, 5), YearDown = new Point(95, 11), YearText = new Point(80, 8);

	public static Point Day(int column, int row)
	{
		return new Point(14 + column * 17, 40 + row * 18);
	}

	public void ClickAt(Point p, MouseButtons button = MouseButtons.Left)
	{
		Cursor.Position = PointToScreen(p);
		OnMouseDown(new MouseEventArgs(button, 1, p.X, p.Y, 0));
		OnClick(EventArgs.Empty);
	}

	public void DoubleClickAt(Point p)
	{
		Cursor.Position = PointToScreen(p);
		OnDoubleClick(EventArgs.Empty);
	}

	public void HoverAt(Point p)
	{
		OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
	}

	public Bitmap Shot()
	{
		Bitmap b = new Bitmap(Width, Height);
		DrawToBitmap(b, new Rectangle(0, 0, Width, Height));
		return b;
	}

	// Counts the pixels of r in colour c, give or take the few steps that antialiased text
	// leaves on its fully covered pixels.
	public static int Pixels(Bitmap b, Rectangle r, Color c)
	{
		int n = 0;
		for (int y = r.Top; y < r.Bottom; y++)
			for (int x = r.Left; x < r.Right; x++)
			{
				Color p = b.GetPixel(x, y);
				if (Math.Abs(p.R - c.R) <= 8 && Math.Abs(p.G - c.G) <= 8 && Math.Abs(p.B - c.B) <= 8)
					n++;
			}
		return n;
	}

	public int DayPixels(int column, int row, Color c)
	{
		using (Bitmap b = Shot())
			return Pixels(b, new Rectangle(7 + column * 17, 32 + row * 18, 18, 18), c);
	}
}

// Each test starts on a form hosting a control made under en-US (week from Sunday), showing
// December 2026 with the 13th selected: row 0 holds 29, 30 November, then 1 to 5 December.
public abstract class CalendarTest : IDisposable
{
	protected readonly Form Form = new Form();
	protected readonly TestCalendar Calendar;
	protected readonly DateTime StartDate;
	protected static readonly Color Gray = Color.FromKnownColor(KnownColor.GrayText);

	protected CalendarTest() : this("en-US") { }

	protected CalendarTest(string culture)
	{
		CultureInfo old = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
		try { Calendar = new TestCalendar(); }
		finally { Thread.CurrentThread.CurrentCulture = old; }
		Form.Controls.Add(Calendar);
		Form.Show();
		Application.DoEvents();
		StartDate = Calendar.SelectedDate;
		Calendar.SelectedDate = new DateTime(2026, 12, 13);
		Calendar.Log.Clear();
	}

	public void Dispose()
	{
		Form.Dispose();
	}
}
