/*
 * Shows a CalendarControl beside a list box on one window and adds a line to the list for each day
 * click, day double-click, selection change and year-field click the control raises, after marking
 * the day two days ahead and making the day four days ahead special.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Valsatia.Forms;

// A form that hosts one CalendarControl and logs its events.
class ExampleForm : Form
{
	CalendarControl calendar = new CalendarControl();
	ListBox log = new ListBox();

	ExampleForm()
	{
		Text = "CalendarControl example";
		ClientSize = new Size(360, 160);
		calendar.Location = new Point(8, 8);
		log.SetBounds(152, 8, 200, 144);

		calendar.MarkedDays.Add(null, DateTime.Today.AddDays(2));
		calendar.SpecialDays.Add(null, DateTime.Today.AddDays(4));

		calendar.DayClicked += (day, month, year, weekDay) => Log("DayClicked " + day + "/" + month + "/" + year + " weekday " + weekDay);
		calendar.DayDoubleClicked += (day, month, year, weekDay) => Log("DayDoubleClicked " + day + "/" + month + "/" + year);
		calendar.SelectedChanged += (s, e) => Log("SelectedChanged " + calendar.SelectedDate.ToShortDateString());
		calendar.YearFieldClicked += (s, e) => Log("YearFieldClicked");

		Controls.Add(calendar);
		Controls.Add(log);
	}

	void Log(string line)
	{
		log.Items.Add(line);
		// Scrolls so the newest line stays in view.
		log.TopIndex = log.Items.Count - 1;
	}

	[STAThread]
	static void Main()
	{
		Application.Run(new ExampleForm());
	}
}
