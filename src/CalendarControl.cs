/*
 * Draws a one-month date picker by hand with GDI+. The picker is a grid of 42 day cells under a
 * title band that holds the month, the year and the arrows. Recalculate rebuilds the grid for
 * m_Month/m_Year and then calls RecalculateBounds, which greys out arrows and moves the selection
 * off days that are out of range or on disabled weekdays; each setter that changes the month, year
 * or limits goes through it before repainting. Paint draws the header and the body into off-screen
 * bitmaps and copies them, and m_InvalidateHint lets a repaint skip one half. Mouse handlers map
 * pixels to cells and raise DayClicked, DayDoubleClicked or YearFieldClicked, honour
 * CancelEventAction if a handler set it, then change the selection and raise SelectedChanged.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace Valsatia.Forms
{
	[ToolboxBitmapAttribute(typeof(resfinder), "Valsatia.Forms.Calendar.bmp")]
	public class CalendarControl : System.Windows.Forms.UserControl
	{
		#region Member variables
		/// <summary>
		/// Width of one day column in pixels; the hit tests also use it as the height of the title
		/// band.
		/// </summary>
		private const int ITEM_WIDTH = 17;
		/// <summary>
		/// Right edge, in pixels from m_XOffset, of the clickable day area; PointToSlot ignores
		/// clicks at or past it.
		/// </summary>
		private const int MAX_ITEMZONE = 121;
		/// <summary>
		/// Height of the header bitmap: the title band plus the row of weekday initials.
		/// </summary>
		private const int HEADER_HEIGHT = 31;
		/// <summary>
		/// Indexed by weekday, 0 being Sunday (see SundayEnabled). Disabled weekdays are greyed and
		/// can't be clicked or selected.
		/// </summary>
		private bool[] m_DayEnabled = new bool[7];
		private bool[] m_DaySpecial = new bool[7];
		private bool m_UseBackColor;
		private bool m_UseFrame;
		private bool m_DrawYearArrows;
		private bool m_HideYearArrows;
		private bool m_ClickableOutOfBoundsDays;
		private int m_XOffset;
		private int m_YOffset;
		/// <summary>
		/// One entry per grid cell, six rows of seven. A positive entry is a day of the current
		/// month; a negative entry is a day of the previous or next month, stored negated.
		/// </summary>
		private int[] m_Slots = new int[42];
		private int m_FirstDayOfWeek;
		private int m_Month;
		private int m_Year;
		/// <summary>
		/// 1-based index into m_Slots, so the selected day is m_Slots[m_SelectedSlot-1].
		/// </summary>
		private int m_SelectedSlot;
		private MarkedDaysStyle m_MarkedDaysStyle;
		/// <summary>
		/// Only ever compared with 0 and 2 in IsSpecialDay, which decides whether weekday-special
		/// flags count.
		/// </summary>
		private int m_SpecialDaysStyle;
		private string[] m_MonthNames = new string[12];
		private string[] m_DayNames = new string[7];
		private bool m_DrawOutOfBoundsDays;
		private bool m_AntiAlias;
		/// <summary>
		/// Active lower bound, held as an object so it can be null while UseMinDate is off;
		/// m_ExternalMinDate keeps the configured value either way.
		/// </summary>
		private object m_MinDate;
		private object m_MaxDate;
		private bool m_UseMinDate;
		private bool m_UseMaxDate;
		private DateTime m_ExternalMinDate;
		private DateTime m_ExternalMaxDate;
		private DateDictionary m_MarkedDays;
		private DateDictionary m_SpecialDays;
		private bool m_LeftArrowDisabled;
		private bool m_RightArrowDisabled;
		private bool m_DownArrowDisabled;
		private bool m_UpArrowDisabled;
		/// <summary>
		/// Set by event handlers through CancelEventAction to stop the default action after
		/// DayClicked or YearFieldClicked; MouseDown clears it before each click.
		/// </summary>
		private bool m_CancelEventAction;
		/// <summary>
		/// Pixel widths measured in DrawHeader; the mouse handlers use them to find where the year
		/// text begins in the title.
		/// </summary>
		private int m_MonthNameWidth;
		private int m_MonthNameAndYearWidth;
		/// <summary>
		/// 0 repaints everything, 1 only the header, 2 only the body; Paint sets it back to 0.
		/// </summary>
		private int m_InvalidateHint;
		/// <summary>
		/// Set to 133 by Draw at every paint, and read by the drawing code and the click hit test.
		/// </summary>
		private int m_ClientAreaWidth;
		/// <summary>
		/// Row height and the gap below it; PointToSlot adds one more pixel, giving a row pitch of
		/// 15+2+1 = 18, which matches DrawBody's stripe spacing.
		/// </summary>
		private int m_ItemHeight;
		private int m_ItemGap;

		private System.ComponentModel.Container components = null;
		#endregion

		#region Events and Delegates
		/// <summary>
		/// Raised when the selection moves to another cell, or when the month or year changes
		/// through a click or a setter.
		/// </summary>
		public event EventHandler SelectedChanged;
		public event EventHandler YearFieldClicked;
		public event DayClickDelegate DayDoubleClicked;
		public event DayClickDelegate DayClicked;
		#endregion

		#region Constructor
		/// <summary>
		/// Sets defaults, takes month and day names from the current culture, and selects today.
		/// </summary>
		public CalendarControl()
		{
			// When the check fails a message box is shown, but construction still goes on.
			bool ok = DLLGlobal.CheckDemo();
			if ( !ok ) 
			{
				MessageBox.Show( "The demo license for the CalendarControl component has expired. Please go to www.valsatia.com to obtain a full license.");
			}


			// With UserPaint and AllPaintingInWmPaint, all drawing happens in
			// CalendarControl_Paint plus the OnPaintBackground override below.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true); 
			this.SetStyle(ControlStyles.UserPaint, true); 
			this.SetStyle(ControlStyles.FixedWidth, true); 
			this.SetStyle(ControlStyles.FixedHeight, true); 
			InitializeComponent();

			m_XOffset = 0;
			m_YOffset = 0;

			m_FirstDayOfWeek = 0;
			m_MarkedDaysStyle = MarkedDaysStyle.RedUnderMark;
			m_SpecialDaysStyle = 0;
			m_UseFrame = true;
			m_UseBackColor = false;
			m_DrawOutOfBoundsDays = false;
			m_DrawYearArrows = false;
			m_HideYearArrows = false;
			m_AntiAlias = true;
			m_InvalidateHint = 0;
			m_ItemHeight = 15;
			m_ItemGap = 2;
			
			m_ClickableOutOfBoundsDays = true;

			base.BackColor = Color.GhostWhite;

			for(int i=0; i < 7; i++) 
			{
				m_DayEnabled[i] = true;
				m_DaySpecial[i] = false;
			}

			for(int i=0; i < 42; i++) {
				m_Slots[i] = 0;
			}

			m_SelectedSlot    = 0;
			m_MinDate         = null;
			m_MaxDate         = null;

			// Any change to either date collection repaints the control through
			// DateDictionary_Changed.
			m_MarkedDays  = new DateDictionary();
			m_SpecialDays = new DateDictionary();
			m_MarkedDays.Changed  += new EventHandler(DateDictionary_Changed);
			m_SpecialDays.Changed += new EventHandler(DateDictionary_Changed);
			
			DateTimeFormatInfo culture = CultureInfo.CurrentCulture.DateTimeFormat;
			for(int i=0; i < 12; i++)
				m_MonthNames[i] = culture.AbbreviatedMonthNames[i];

			// Each weekday header is the first character of the culture's abbreviated name.
			for(int i=0; i < 7; i++)
				m_DayNames[i]   = culture.AbbreviatedDayNames[i].Substring(0,1);

			// The culture's first weekday becomes the 0-based column offset used for m_DayEnabled
			// and m_DayNames.
			m_FirstDayOfWeek = Utilities.DayOfWeekToNumber(culture.FirstDayOfWeek) - 1;

			DateTime dt = DateTime.Now;
			m_Month = dt.Month;
			m_Year = dt.Year;

			m_UseMinDate = false;
			m_UseMaxDate = false;

			// Must run after m_Month/m_Year are set; it fills m_Slots and picks the slot holding
			// today's day.
			Recalculate(dt.Day);

			// Default limits are today at midnight and ten days later, stored but not active until
			// UseMinDate/UseMaxDate is turned on.
			m_ExternalMinDate = new DateTime(dt.Year, dt.Month, dt.Day);
			dt = dt.AddDays(10);
			m_ExternalMaxDate = new DateTime(dt.Year, dt.Month, dt.Day);
		}
		#endregion

		#region Cleanup of resources
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Initialize Component
		private void InitializeComponent()
		{
			this.Name = "CalendarControl";
			this.Size = new System.Drawing.Size(136, 144);
			this.Click += new EventHandler(CalendarControl_Click);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.CalendarControl_Paint);
			this.DoubleClick += new EventHandler(CalendarControl_DoubleClick);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CalendarControl_MouseMove);
			this.MouseLeave += new EventHandler(this.CalendarControl_MouseLeave);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CalendarControl_MouseDown);
		}
		#endregion

		#region Recalculate
		/// <summary>
		/// Rebuilds m_Slots for m_Month/m_Year and selects the cell for selectedDay, then calls
		/// RecalculateBounds to fix arrows and selection. A selectedDay past the month's end
		/// selects the last day.
		/// </summary>
		private void Recalculate(int selectedDay)
		{
			DateTime dt;
			DateTime dt2;
	
			int iPos = 1;
			dt = new DateTime(m_Year, m_Month, 1);
			dt2 = new DateTime(m_Year, m_Month, 1);

			TimeSpan day = new TimeSpan(1,0,0,0,0);

			// dt2 steps back from the day before the 1st, so the first leading cell gets the last
			// day of the previous month.
			dt2 = dt2.Subtract(day);
			int lastDayOfPrevMonth = dt2.Day;
			// Advances iPos until it equals the column of the month's 1st, measured from
			// m_FirstDayOfWeek. Each cell it passes gets a negated previous-month day, in
			// descending order.
			while ( ((Utilities.DayOfWeekToNumber(dt.DayOfWeek) - m_FirstDayOfWeek + 6 ) % 7)+ 1 != iPos )
			{
				m_Slots[iPos-1] = (dt2.Day) * -1;
				dt2 = dt2.Subtract(day);
				iPos++;
			} 

			// Rewrites the leading cells in ascending order. Example: the 1st falls in column 3
			// and the previous month has 31 days. The loop above wrote -31,-30; now slot[1] =
			// -(31-1+1) = -31 and slot[0] = -(31-2+1) = -30, giving -30,-31.
			for(int i = iPos -1; i >= 1; i-- ) {
				m_Slots[i-1] = (lastDayOfPrevMonth - (iPos-i) + 1) * -1;
			}

			while (dt.Month == m_Month)
			{
				m_Slots[iPos-1] = dt.Day;
				if (dt.Day == selectedDay)
					m_SelectedSlot = iPos;
				iPos++;
				dt = dt.AddDays(1);
			}

			// Clamps a day that doesn't exist in this month. Example: selectedDay 31 moving into a
			// 28-day February selects slot iPos-1, which holds the 28th.
			if (selectedDay > m_Slots[iPos - 2])
				m_SelectedSlot = iPos - 1;

			// Fills the remaining cells with next month's days 1, 2, 3... negated. Only .Day of dt
			// is used.
			if (iPos < 43)
			{
				dt = new DateTime(dt.Year, m_Month, 1);
				dt = dt.AddMonths(1);
				while (iPos < 43)
				{
					m_Slots[iPos-1] = (dt.Day) * -1;
					dt = dt.AddDays(1);
					iPos++;
				}
			}

			RecalculateBounds();
		}
		#endregion

		#region RecalculateBounds
		/// <summary>
		/// Decides which of the four arrows are disabled against the active limits, then walks the
		/// selection onto an allowed day of the current month.
		/// </summary>
		private void RecalculateBounds()
		{
			DateTime dt;
			TimeSpan one = new TimeSpan(1,0,0,0,0);

			// Month-back arrow: disabled when the previous month's last day is already below the
			// minimum.
			dt = new DateTime(m_Year, m_Month, 1);
			dt = dt.Subtract(one);
			m_LeftArrowDisabled = Utilities.IsLessThanDate(dt.Year, dt.Month, dt.Day, m_MinDate);

			// Year-back arrow checks the last day of the same month one year earlier. Example: May
			// 2024 gives new DateTime(2023, 6, 1) minus one day = 31 May 2023.
			if (m_Month - 11 >= 1)
				dt = new DateTime(m_Year, m_Month - 11, 1);
			else
				dt = new DateTime(m_Year - 1, m_Month + 1, 1);
			dt = dt.Subtract(one);
			m_DownArrowDisabled = Utilities.IsLessThanDate(dt.Year, dt.Month, dt.Day, m_MinDate);

			// Month-forward arrow: disabled when the 1st of the next month is above the maximum.
			dt = new DateTime(m_Year, m_Month, 1);
			dt = dt.AddMonths(1);
			m_RightArrowDisabled = Utilities.IsGreaterThanDate(dt.Year, dt.Month, dt.Day, m_MaxDate);

			// Year-forward arrow: disabled when the 1st of this month next year is above the
			// maximum.
			dt = new DateTime(m_Year, m_Month, 1);
			dt = dt.AddMonths(12);
			m_UpArrowDisabled = Utilities.IsGreaterThanDate(dt.Year, dt.Month, dt.Day, m_MaxDate);


			// The walks run only when some weekday is enabled; with none, the selection stays
			// where Recalculate put it.
			if (
				m_DayEnabled[0] ||
				m_DayEnabled[1] ||
				m_DayEnabled[2] ||
				m_DayEnabled[3] ||
				m_DayEnabled[4] ||
				m_DayEnabled[5] ||
				m_DayEnabled[6] )
			{
				// First steps forward past days below the minimum, disabled weekdays and leading
				// previous-month cells. It stops at slot 41 if it runs out.
				while ( (
							Utilities.IsLessThanDate(m_Year,m_Month,m_Slots[m_SelectedSlot-1], m_MinDate) ||
							!m_DayEnabled[((m_SelectedSlot + m_FirstDayOfWeek - 1) % 7)]
						) || 
						(m_Slots[m_SelectedSlot-1] < 0)
					)
				{
					m_SelectedSlot++;
					if (m_SelectedSlot>41)
					{
						m_SelectedSlot=41;
						break;
					}
				}

				// Then steps back past days beyond the maximum, disabled weekdays and trailing
				// next-month slots. This also undoes a forward walk that ran into the next month.
				// When it runs out of slots, the selection rests on the month's first day.
				while ( (
					Utilities.IsGreaterThanDate(m_Year,m_Month,m_Slots[m_SelectedSlot-1], m_MaxDate) ||
					!m_DayEnabled[((m_SelectedSlot + m_FirstDayOfWeek - 1) % 7)]
					) || 
					(m_Slots[m_SelectedSlot-1] < 0)
				)
				{
					m_SelectedSlot--;
					if (m_SelectedSlot<1)
					{
						m_SelectedSlot=1;
						while (m_Slots[m_SelectedSlot-1] < 0)
							m_SelectedSlot++;
						break;
					}
				}
			}
		}
		#endregion

		#region DrawMonthArrows
		/// <summary>
		/// Draws the left and right month arrows pixel by pixel, in grey when disabled; the right
		/// one is placed from m_ClientAreaWidth.
		/// </summary>
		private void DrawMonthArrows(Graphics g)
		{
			Pen leftPen;
			Pen rightPen;

			if (m_LeftArrowDisabled)
				leftPen = new Pen(Color.FromKnownColor(KnownColor.GrayText));
			else 
				leftPen = new Pen(Color.Black);
			
			g.DrawLine(leftPen, 7, 4, 8, 4);
			g.DrawLine(leftPen, 5, 5, 8, 5);
			g.DrawLine(leftPen, 4, 6, 8, 6);
			g.DrawLine(leftPen, 2, 7, 8, 7);
			g.DrawLine(leftPen, 4, 8, 8, 8);
			g.DrawLine(leftPen, 5, 9, 8, 9);
			g.DrawLine(leftPen, 7, 10, 8, 10);
			
			Brush leftBrush;
			if (m_LeftArrowDisabled)
				leftBrush = new SolidBrush(Color.FromKnownColor(KnownColor.GrayText));
			else 
				leftBrush = new SolidBrush(Color.FromArgb(99, 99, 99));
			g.FillRectangle(leftBrush, 3, 6, 1, 1);
			g.FillRectangle(leftBrush, 3, 8, 1, 1);

			if (m_RightArrowDisabled)
				rightPen = new Pen(Color.FromKnownColor(KnownColor.GrayText));
			else 
				rightPen = new Pen(Color.Black);
	
			g.DrawLine(rightPen, m_ClientAreaWidth - 8, 4, m_ClientAreaWidth - 7, 4);
			g.DrawLine(rightPen, m_ClientAreaWidth - 8, 5, m_ClientAreaWidth - 5, 5);
			g.DrawLine(rightPen, m_ClientAreaWidth - 8, 6, m_ClientAreaWidth - 4, 6);
			g.DrawLine(rightPen, m_ClientAreaWidth - 8, 7, m_ClientAreaWidth - 2, 7);
			g.DrawLine(rightPen, m_ClientAreaWidth - 8, 8, m_ClientAreaWidth - 4, 8);
			g.DrawLine(rightPen, m_ClientAreaWidth - 8, 9, m_ClientAreaWidth - 5, 9);
			g.DrawLine(rightPen, m_ClientAreaWidth - 8, 10, m_ClientAreaWidth - 7, 10);
			
			Brush rightBrush;
			if (m_RightArrowDisabled)
				rightBrush = new SolidBrush(Color.FromKnownColor(KnownColor.GrayText));
			else 
				rightBrush = new SolidBrush(Color.FromArgb(99, 99, 99));
			g.FillRectangle(rightBrush, 130, 6, 1, 1);
			g.FillRectangle(rightBrush, 130, 8, 1, 1);
			
			// Three shades of grey are drawn at the arrow tips for a smoothed edge.
			Brush ab = new SolidBrush(Color.FromArgb(133, 133, 133)); //Dark
			g.FillRectangle(ab, 6, 4, 1, 1);
			g.FillRectangle(ab, 6, 10, 1, 1);
			g.FillRectangle(ab, m_ClientAreaWidth - 8, 3, 1, 1);
			g.FillRectangle(ab, m_ClientAreaWidth - 8, 11, 1, 1);
			ab.Dispose();

			ab = new SolidBrush(Color.FromArgb(174, 174, 174)); //Less Dark
			g.FillRectangle(ab, 8, 3, 1, 1);
			g.FillRectangle(ab, 8, 11, 1, 1);
			g.FillRectangle(ab, m_ClientAreaWidth - 6, 4, 1, 1);
			g.FillRectangle(ab, m_ClientAreaWidth - 6, 10, 1, 1);
			ab.Dispose();

			ab = new SolidBrush(Color.FromArgb(193, 193, 193)); //Lite
			g.FillRectangle(ab, 4, 5, 1, 1);
			g.FillRectangle(ab, 4, 9, 1, 1);
			g.FillRectangle(ab, m_ClientAreaWidth - 4, 5, 1, 1);
			g.FillRectangle(ab, m_ClientAreaWidth - 4, 9, 1, 1);
			ab.Dispose();
			leftPen.Dispose();
			rightPen.Dispose();
			leftBrush.Dispose();
			rightBrush.Dispose();
		}
		#endregion

		#region DrawYearArrows
		/// <summary>
		/// Draws the small up/down year arrows at a fixed x of 92 in the title band; only shown
		/// while the pointer hovers over the year (see MouseMove).
		/// </summary>
		private void DrawYearArrows(Graphics g, int leftTweak, int topTweak)
		{
			const int x = 92;
			Pen upPen;
			Pen downPen;
			Brush upBrush;
			Brush downBrush;
			
			if (m_UpArrowDisabled)
			{
				upPen = new Pen(Color.FromKnownColor(KnownColor.GrayText));
				upBrush = new SolidBrush(Color.FromKnownColor(KnownColor.GrayText));
			}
			else 
			{
				upPen = new Pen(Color.Black);
				upBrush = new SolidBrush(Color.Black);
			}

			g.FillRectangle(upBrush, 5 + x, 3, 1, 1);
			g.DrawLine(upPen, 4 + x, 4, 6 + x, 4);
			g.DrawLine(upPen, 4 + x, 5, 6 + x, 5);
			g.DrawLine(upPen, 3 + x, 6, 7 + x, 6);
			

			if (m_DownArrowDisabled)
			{
				downPen = new Pen(Color.FromKnownColor(KnownColor.GrayText));
				downBrush = new SolidBrush(Color.FromKnownColor(KnownColor.GrayText));
			}
			else 
			{
				downPen = new Pen(Color.Black);
				downBrush = new SolidBrush(Color.Black);
			}

			g.DrawLine(downPen, 3 + x, 9, 7 + x, 9);
			g.DrawLine(downPen, 4 + x, 10, 6 + x, 10);
			g.DrawLine(downPen, 4 + x, 11, 6 + x, 11);
			g.FillRectangle(downBrush, 5 + x, 12, 1, 1);
			
			Brush ab;
			ab = new SolidBrush(Color.FromArgb(128, 128, 128));
			g.FillRectangle(ab, 2 + x, 6, 1, 1);
			g.FillRectangle(ab, 8 + x, 6, 1, 1);
			g.FillRectangle(ab, 3 + x, 5, 1, 1);
			g.FillRectangle(ab, 7 + x, 5, 1, 1);
			g.FillRectangle(ab, 2 + x, 9, 1, 1);
			g.FillRectangle(ab, 8 + x, 9, 1, 1);
			g.FillRectangle(ab, 3 + x, 10, 1, 1);
			g.FillRectangle(ab, 7 + x, 10, 1, 1);

			upPen.Dispose();
			downPen.Dispose();
			upBrush.Dispose();
			downBrush.Dispose();
			ab.Dispose();
		}
		#endregion

		#region DrawHeader
		/// <summary>
		/// Renders the title band, arrows, month/year text and weekday initials into an off-screen
		/// bitmap, then copies it to the control at the offset plus one pixel.
		/// </summary>
		private void DrawHeader(Graphics parent)
		{
			Bitmap b = new Bitmap(m_ClientAreaWidth, HEADER_HEIGHT);
			Graphics g = Graphics.FromImage(b);

			if (m_AntiAlias)
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

			Color c;
			if (m_UseBackColor)
				c = BackColor;
			else
				c = Color.White;
			g.Clear(c);

			Pen p = new Pen(c);
			Brush titleBandBrush = new SolidBrush(Color.FromKnownColor(KnownColor.Control));
			Brush dayNameBandBrush = new SolidBrush(c);
			// The framed and unframed layouts differ by a pixel or two in where the bands start
			// and end.
			if (m_UseFrame)
			{
				g.DrawLine(p, 0, 0, 134, 0);
				g.DrawLine(p, 0, 0, 0, 16);
				g.DrawLine(p, 134, 0, 134, 16);

				g.FillRectangle(titleBandBrush, 1, 1, m_ClientAreaWidth, 16);
				g.FillRectangle(dayNameBandBrush, 3, 18, m_ClientAreaWidth, 14);
			}
			else
			{
				g.DrawLine(p, 0, 0, m_ClientAreaWidth - 1, 0);
				g.DrawLine(p, 0, 0, 0, 16);
				g.DrawLine(p, m_ClientAreaWidth - 1, 0, m_ClientAreaWidth - 1, 16);

				g.FillRectangle(titleBandBrush, 1, 1, m_ClientAreaWidth - 2, 16);
				g.FillRectangle(dayNameBandBrush, 0, ITEM_WIDTH, m_ClientAreaWidth, 14);
			}
			
			DrawMonthArrows(g);

			Pen linePen = new Pen(Color.Black);
			g.DrawLine(linePen, 2, 30, 131, 30);

			Brush titleBrush = new SolidBrush(Color.Black);
			Brush dayNameBrush = new SolidBrush(Color.FromKnownColor(KnownColor.GrayText));

			string s = m_MonthNames[m_Month-1] + " " + m_Year.ToString();

			SizeF sizef;
			// These widths are saved for the hover and click hit tests on the year field, so the
			// header must be painted before those tests give sensible results.
			sizef       = g.MeasureString(m_MonthNames[m_Month-1], Font);
			m_MonthNameWidth = (int)sizef.Width;
			sizef       = g.MeasureString(s, Font);
			m_MonthNameAndYearWidth = (int)sizef.Width;
			// Centres the title: half of (width + 1) minus half the text width.
			g.DrawString(s, Font, titleBrush, (m_ClientAreaWidth + 1) / 2 - sizef.Width / 2, 3);

			if (m_DrawYearArrows)
				DrawYearArrows(g, 0, 0);

			StringFormat format = new StringFormat();

			for (int i=1; i <= 7; i++)
			{
				// Column i shows weekday (i + first weekday - 1) % 7, the same mapping DrawSlot
				// uses.
				s = m_DayNames[(i + m_FirstDayOfWeek - 1) % 7];
			
				RectangleF rf;
				rf = new RectangleF((i - 1) * ITEM_WIDTH + 7, 18, ITEM_WIDTH, m_ItemHeight);
				format.Alignment = StringAlignment.Center;
				
				g.DrawString(s, Font, dayNameBrush, rf, format);
			}

			format.Dispose();

			titleBrush.Dispose();
			dayNameBrush.Dispose();

			parent.DrawImage(b, (float)m_XOffset + 1, (float)m_YOffset + 1, new System.Drawing.Rectangle(0, 0, m_ClientAreaWidth, HEADER_HEIGHT), GraphicsUnit.Pixel);

			titleBandBrush.Dispose();
			dayNameBandBrush.Dispose();
			p.Dispose();
			linePen.Dispose();
			b.Dispose();
			g.Dispose();
		}
		#endregion
		
	
		#region Draw Calendar Body

		#region SpecialDays helper function
		/// <summary>
		/// A day is special when its exact date or its yearly key is in SpecialDays, or when its
		/// weekday is flagged special and the style is 0 or 2.
		/// </summary>
		private bool IsSpecialDay(int weekDayNo, int year, int month, int day)
		{
			// Dates are packed as yyyymmdd integers. Example: 15 March 2024 gives 20240315, and
			// its yearly entry, stored with year 0, is 315.
			int dateKey      = year * 10000 + month * 100 + day;
			int yearlyRepeat = 0 * 10000 + month * 100 + day;
			return
				(
				m_SpecialDays.m_Hashtable.ContainsKey(dateKey) ||
				m_SpecialDays.m_Hashtable.ContainsKey(yearlyRepeat) ||
				(
				m_DaySpecial[weekDayNo] &&
				(
				m_SpecialDaysStyle == 0 || 
				m_SpecialDaysStyle == 2
				)
				)
				);
		}

		/// <summary>
		/// Same exact-date and yearly-key lookup as IsSpecialDay, against MarkedDays and without a
		/// weekday rule.
		/// </summary>
		private bool IsMarkedDay(int year, int month, int day)
		{
			int dateKey      = year * 10000 + month * 100 + day;
			int yearlyRepeat = 0 * 10000 + month * 100 + day;
			return
				m_MarkedDays.m_Hashtable.ContainsKey(dateKey) ||
				m_MarkedDays.m_Hashtable.ContainsKey(yearlyRepeat);
		}
		#endregion

		#region DrawSlot
		/// <summary>
		/// Draws the cell at column itemX and row itemY, both 1-based: a selection ellipse, a
		/// coloured day number, and an optional red underline for marked days.
		/// </summary>
		private void DrawSlot(Graphics g, int offsetX, int stripeY, int itemX, int itemY)
		{
			// Example: row 3, column 4 is slot 2*7+4 = 18.
			int slotNo = (itemY - 1) * 7 + itemX; 
			int day = m_Slots[slotNo-1];
			int weekDayNo = (itemX + m_FirstDayOfWeek - 1) % 7;

			int realMonth = m_Month;
			int year = m_Year;

			RectangleF rf = new RectangleF((itemX - 1) * ITEM_WIDTH + 7 + offsetX,
				stripeY + 2,
				ITEM_WIDTH, m_ItemHeight);
			Color fontColor;

			if (m_SelectedSlot == slotNo)
			{
				RectangleF selectRect = new RectangleF(
					rf.Left - 1,
					rf.Top - 1,
					rf.Width + 1,
					rf.Height);
				Brush selectionBrush = new System.Drawing.SolidBrush(Color.RoyalBlue);
				g.FillEllipse(selectionBrush, selectRect);
				selectionBrush.Dispose();
				fontColor = Color.White;
			}
			else
				fontColor = Color.Black;

			Brush textBrush;

			if (day < 0)
			{
				day *= -1;

				// Negative cells after slot 21 can only be trailing next-month days, since leading
				// days fill at most the first row; the month and year are adjusted to match.
				if (slotNo > 21)
					realMonth = m_Month + 1;
				else
					realMonth = m_Month - 1;
				if (realMonth < 1)
				{
					realMonth = 12;
					year--;
				}
				else if (realMonth > 12)
				{
					realMonth = 1;
					year++;
				}

				if (IsSpecialDay(weekDayNo, year, realMonth, day))
					textBrush = new SolidBrush(Color.FromArgb(200, 114, 114));
				else
					textBrush = new SolidBrush(Color.FromKnownColor(KnownColor.GrayText));

				// Out-of-month days are skipped entirely unless DrawOutOfBounds is on; the brush
				// made just above is disposed first.
				if (!m_DrawOutOfBoundsDays)
				{
					textBrush.Dispose();
					return;
				}
			}
			else
			{
				// Days outside the limits or on a disabled weekday are greyed, or drawn in a muted
				// red if special. Allowed special days are bright red.
				if (Utilities.IsLessThanDate(m_Year, m_Month, day, m_MinDate) ||
					Utilities.IsGreaterThanDate(m_Year, m_Month, day, m_MaxDate) ||
					!m_DayEnabled[weekDayNo])
				{
					if (IsSpecialDay(weekDayNo, year, realMonth, day))
						textBrush = new SolidBrush(Color.FromArgb(200, 114, 114));
					else
						textBrush = new SolidBrush(Color.FromKnownColor(KnownColor.GrayText));
				}
				else
				{
					if (IsSpecialDay(weekDayNo, year, realMonth, day))
						textBrush = new SolidBrush(Color.Red);
					else
						textBrush = new SolidBrush(fontColor);
				}
			}

			bool isMarkedDay = IsMarkedDay(year, realMonth, day);
			System.Drawing.Font font;
			// RedUnderMark underlines marked days in red; any other style draws them bold instead.
			if (isMarkedDay && m_MarkedDaysStyle != MarkedDaysStyle.RedUnderMark)
			{
				font = new System.Drawing.Font(Font, FontStyle.Bold);
			}
			else
			{
				font = new System.Drawing.Font(Font, FontStyle.Regular);
			}

			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			g.DrawString(day.ToString(), font, textBrush, rf, format);

			format.Dispose();
			font.Dispose();
			
			// The underline is two short red lines just under the number, the lower one a pixel
			// wider.
			if (isMarkedDay)
			{
				if (m_MarkedDaysStyle == MarkedDaysStyle.RedUnderMark)
				{
					Pen p = new Pen(Color.Red);
					g.DrawLine(p, (itemX - 1) * ITEM_WIDTH + 8 + offsetX + 1, stripeY+14, (itemX - 1) * ITEM_WIDTH + 6 + offsetX + ITEM_WIDTH - 1, stripeY + 14);
					g.DrawLine(p, (itemX - 1) * ITEM_WIDTH + 8 + offsetX  , stripeY+15, (itemX - 1) * ITEM_WIDTH + 6 + offsetX + ITEM_WIDTH  , stripeY + 15);

					p.Dispose();
				}
			}

			textBrush.Dispose();

		}
		#endregion

		#region DrawStripe
		/// <summary>
		/// Draws the seven cells of one body row.
		/// </summary>
		private void DrawStripe(Graphics g, int x, int y, int barNo)
		{

			for (int i=1; i <= 7; i++)
				DrawSlot(g, x, y, i, barNo);

		}
		#endregion

		#region DrawBody
		/// <summary>
		/// Renders the six rows into a bitmap 18 pixels apart and copies it under the header, at y
		/// 32 with a frame or 31 without.
		/// </summary>
		private void DrawBody(Graphics parent)
		{

			int height;
			if (m_UseFrame)
				height = 110;
			else
				height = 111;
			Bitmap b = new Bitmap(m_ClientAreaWidth, height);
			Graphics g = Graphics.FromImage(b);
			g.Clear(Color.White);

			if (m_AntiAlias)
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			
			Brush ba;
			if (m_UseBackColor)
				ba = new SolidBrush(BackColor);
			else
				ba = new SolidBrush(Color.White);
	
			g.FillRectangle(ba, 0, 0, m_ClientAreaWidth, height);

			DrawStripe(g, 0, 0, 1);
			DrawStripe(g, 0, 18, 2);
			DrawStripe(g, 0, 36, 3);
			DrawStripe(g, 0, 54, 4);
			DrawStripe(g, 0, 72, 5);
			DrawStripe(g, 0, 90, 6);

			if (m_UseFrame)
				parent.DrawImage(b, (float)m_XOffset + 1, 32, new Rectangle(0, 0, m_ClientAreaWidth, height), GraphicsUnit.Pixel);
			else
				parent.DrawImage(b, (float)m_XOffset + 1, 31, new Rectangle(0, 0, m_ClientAreaWidth, height), GraphicsUnit.Pixel);

			ba.Dispose();
			b.Dispose();
			g.Dispose();
		}
		#endregion
		#endregion
	
		#region Paint routines

		#region Draw
		/// <summary>
		/// Fixes the drawing width, then draws the halves that m_InvalidateHint doesn't exclude.
		/// </summary>
		private void Draw(Graphics g)
		{
			m_ClientAreaWidth = 133;
			// Header
			if (m_InvalidateHint != 2) {
				DrawHeader(g);
			}

			// Body
			if (m_InvalidateHint != 1) {
				DrawBody(g);
			}
		}
		#endregion


		#region OnPaintBackground
		/// <summary>
		/// Fills with the Control colour only the area right of and below the calendar's fixed
		/// size. The base method isn't called, so the calendar area itself is left for Paint to
		/// cover.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			Brush b = new SolidBrush(System.Drawing.Color.FromKnownColor(KnownColor.Control));
			int width  = m_UseFrame ? 136 : 133;
			int height = m_UseFrame ? 144 : 141;
			if (Width  > width ) pevent.Graphics.FillRectangle(b, width + 1  , 0,           Width  - (width + 1 ), Height + 1             );
			if (Height > height) pevent.Graphics.FillRectangle(b, 0          , height + 1 , Width  + 1         , Height - (height + 1));
			b.Dispose();
		}
		#endregion

		#region CalendarControl_Paint
		/// <summary>
		/// The frame is drawn only on full repaints, because a partial repaint leaves it as it was.
		/// Resetting the hint last makes the next plain Invalidate redraw everything.
		/// </summary>
		private void CalendarControl_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Draw(g);

			if (m_UseFrame && m_InvalidateHint == 0)
			{
				Pen lightPen = new Pen(System.Drawing.Color.FromKnownColor(KnownColor.ControlLight));
				// Two offset rectangles give a sunken look: dark outer edge, light inner edge,
				// with a few Control-coloured pixels to tidy the corners.
				g.DrawRectangle(lightPen, 1, 1, 135, 143);
				Pen darkPen = new Pen(System.Drawing.Color.FromKnownColor(KnownColor.ControlDark));
				g.DrawRectangle(darkPen, 0, 0, 135, 143);
				lightPen.Dispose();
				darkPen.Dispose();

				Brush b = new System.Drawing.SolidBrush(System.Drawing.Color.FromKnownColor(KnownColor.Control));
				g.FillRectangle(b, 2, 142, 132, 1);
				g.FillRectangle(b, 0, 144, 1, 1);
				g.FillRectangle(b, 136, 0, 1, 1);
				g.FillRectangle(b, 134, 2, 1, 141);
				b.Dispose();
			}
			
			m_InvalidateHint = 0;
		}
		#endregion

		#endregion

		#region ChangeMonth
		/// <summary>
		/// Takes a month that may be 0 or 13 and wraps it into the previous or next year.
		/// Recalculate keeps the selected day number, clamped to the new month's length.
		/// </summary>
		private void ChangeMonth(int newMonth, bool redraw)
		{
			if (newMonth > 12)
			{
				m_Month = 1;
				m_Year++;
			}
			else if (newMonth < 1)
			{
				m_Month = 12;
				m_Year--;
			}
			else
				m_Month = newMonth;
			Recalculate(m_Slots[m_SelectedSlot-1]);
			// Click passes false because it calls Recalculate again with the clicked day and
			// raises the event itself.
			if (redraw)
			{
				Invalidate();
				if (SelectedChanged != null)
					SelectedChanged(this,EventArgs.Empty);
			}
		}
		#endregion

		#region PointToSlot

		#region DayOfWeekFromXSlot
		/// <summary>
		/// xSlot is the 0-based column; the result is the same weekday index DrawSlot gets from
		/// (itemX + first - 1) % 7.
		/// </summary>
		private int DayOfWeekFromXSlot(int xSlot)
		{
			return (xSlot + 1 + m_FirstDayOfWeek - 1) % 7;
		}
		#endregion

		#region XYSlotToAbsoluteSlot
		/// <summary>
		/// Turns a 0-based column and a 1-based row into the 1-based slot number. Example: column
		/// 2, row 3 gives 14 + 3 = 17.
		/// </summary>
		private int XYSlotToAbsoluteSlot(int xSlot, int ySlot)
		{
			return (ySlot - 1) * 7 + (xSlot + 1);
		}
		#endregion

		#region PointToSlot
		/// <summary>
		/// Maps a client point to a cell, leaving all three outputs at -1 when the point is outside
		/// the grid.
		/// </summary>
		private void PointToSlot(int x, int y, ref int xSlot, ref int ySlot, ref int absoluteSlot)
		{
			xSlot = -1;
			ySlot = -1;
			absoluteSlot = -1;

			if ((x >= 6 + m_XOffset) && (x < MAX_ITEMZONE + m_XOffset) && (y >= ITEM_WIDTH + m_YOffset))
			{
				int calc;
				calc = 32 + m_YOffset;
				// Rows start at y 32 and span 17 pixels every 18, so the 1-pixel line between rows
				// counts as a miss.
				for (int i=1; i<=6; i++)
				{
					if ((y >= calc) && (y < calc + m_ItemHeight + m_ItemGap))
					{
						ySlot = i;
						break;
					}
					calc = calc + (m_ItemHeight + m_ItemGap + 1);
				}

				if (ySlot == -1)
					return;

				// Columns are 17 pixels wide from x 6; (120 - 6) / 17 gives at most column 6.
				xSlot = (x - 6 - m_XOffset) / ITEM_WIDTH;
				absoluteSlot = XYSlotToAbsoluteSlot(xSlot, ySlot);
			}
		}
		#endregion
		
		#endregion

		#region Property accessors


		#region Invalidate
		/// <summary>
		/// Records which half Paint may limit itself to; when both or neither are asked for, the
		/// hint is left as it is.
		/// </summary>
		private void Invalidate(bool header, bool body)
		{
			if (header && !body)
				m_InvalidateHint = 1;
			else if (body && !header)
				m_InvalidateHint = 2;
			base.Invalidate();
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// Hides the year arrows once the pointer leaves the control.
		/// </summary>
		private void CalendarControl_MouseLeave(object sender, EventArgs e)
		{
			if (m_DrawYearArrows) 
			{
				m_DrawYearArrows = false;
				Invalidate(true, false);
			}
		}

		/// <summary>
		/// Shows the year arrows while the pointer is in the title band between the end of the
		/// month name and x 102, and hides them elsewhere; it repaints only the header and only
		/// when the state changes.
		/// </summary>
		private void CalendarControl_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Y > m_YOffset + 1 && e.Y < m_YOffset + ITEM_WIDTH  && !m_HideYearArrows)
			{
				if (e.X > m_XOffset + 63 - m_MonthNameAndYearWidth / 2 + m_MonthNameWidth && e.X < m_XOffset + 102) 
				{
					if (!m_DrawYearArrows) 
					{
						m_DrawYearArrows = true;
						Invalidate(true, false);
					}
				}
				else
				{
					if (m_DrawYearArrows) 
					{
						m_DrawYearArrows = false;
						Invalidate(true, false);
					}
				}
			}
			else
			{
				if (m_DrawYearArrows) 
				{
					m_DrawYearArrows = false;
					Invalidate(true, false);
				}
			}
		}

		/// <summary>
		/// Handles the title band: the year arrows, the month arrows and the year text. Day cells
		/// are handled in Click instead.
		/// </summary>
		private void CalendarControl_MouseDown(object sender, MouseEventArgs e)
		{
			// Cleared before any handler can run, so a cancel from an earlier click doesn't carry
			// over.
			m_CancelEventAction = false;

			int x; 
			int y;

			x = e.X;
			y = e.Y;
			if ((y > m_YOffset + 1) && (y < m_YOffset + ITEM_WIDTH))
			{
				if ((x > m_XOffset + 90) && (x < m_XOffset + 100) && !m_HideYearArrows)
				{
					// The upper half of the arrow area, y up to offset + 8, is the up arrow.
					if (y <= m_YOffset + 8)
					{
						if (!m_UpArrowDisabled)
							m_Year++;
						else
							return;
					}
					else
					{
						if (!m_DownArrowDisabled)
							m_Year--;
						else
							return;
					}
					Recalculate(m_Slots[m_SelectedSlot-1]);
					Invalidate();
					if (SelectedChanged != null)
						SelectedChanged(this,EventArgs.Empty);
					return;
				}
				else if (y < m_YOffset + 13)
				{
					if ((x > m_XOffset) && (x < m_XOffset + 10))
					{
						if (!m_LeftArrowDisabled)
							ChangeMonth(m_Month-1, true);
						return;
					}
					else if ((x > m_XOffset + m_ClientAreaWidth - 10) && (x < m_XOffset + m_ClientAreaWidth))
					{
						if (!m_RightArrowDisabled)
							ChangeMonth(m_Month+1, true);
						return;
					}
					else if ((x > m_XOffset + (m_ClientAreaWidth + 1)/2 - m_MonthNameAndYearWidth / 2 + m_MonthNameWidth) && (x < m_XOffset +91))
					{
						if (YearFieldClicked != null)
							YearFieldClicked(this,EventArgs.Empty);

						if (!m_CancelEventAction)
						{
							if (e.Button == MouseButtons.Right)
							{
								if (!m_DownArrowDisabled)
									m_Year--;
								else
									return;
							}
							else
							{
								if (!m_UpArrowDisabled)
									m_Year++;
								else
									return;
							}
							Recalculate(m_Slots[m_SelectedSlot-1]);
							Invalidate();
							if (SelectedChanged != null)
								SelectedChanged(this,EventArgs.Empty);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Raises DayDoubleClicked for the cell under the pointer without changing the selection.
		/// Out-of-month cells need both ClickableOutOfBounds and DrawOutOfBounds, plus an enabled
		/// arrow toward that month.
		/// </summary>
		private void CalendarControl_DoubleClick(object sender, EventArgs e)
		{
			int xSlot = -1;
			int ySlot = -1;
			int absSlot = -1;
			int day;
			int month;
			int year;
			int weekDayNo;
			// The pointer position is read again here because EventArgs carries no coordinates.
			PointToSlot(PointToClient(System.Windows.Forms.Control.MousePosition).X, PointToClient(System.Windows.Forms.Control.MousePosition).Y, ref xSlot, ref ySlot, ref absSlot);

			if ((ySlot == -1) || (xSlot == -1))
				return;

			weekDayNo = DayOfWeekFromXSlot(xSlot);

			if (m_Slots[absSlot-1] > 0)
			{
				if (Utilities.IsLessThanDate(m_Year, m_Month, m_Slots[absSlot-1], m_MinDate) ||
					Utilities.IsGreaterThanDate(m_Year, m_Month, m_Slots[absSlot-1], m_MaxDate) ||
					!m_DayEnabled[weekDayNo])
					return;

				if (DayDoubleClicked != null)
					DayDoubleClicked(m_Slots[absSlot-1], m_Month, m_Year, weekDayNo);
			}
			else
			{
				if (!m_ClickableOutOfBoundsDays || !m_DrawOutOfBoundsDays)
					return;

				day = m_Slots[absSlot-1] * -1;
				year = m_Year;

				if (absSlot > 21)
				{
					if (!m_RightArrowDisabled)
					{
						month = m_Month + 1;
						if (month > 12)
						{
							month = 1;
							year++;
						}
					}
					else
					{
						return;
					}
				}
				else
				{
					if (!m_LeftArrowDisabled)
					{
						month = m_Month - 1;
						if (month < 1)
						{
							month = 12;
							year--;
						}
					}
					else
					{
						return;
					}
				}

				if (DayDoubleClicked != null)
					DayDoubleClicked(day, month, year, weekDayNo);

			}
			

		}

		/// <summary>
		/// A click on an allowed in-month day raises DayClicked and, unless it is cancelled,
		/// selects that cell and repaints only the body. A click on a visible out-of-month day also
		/// switches to that month and selects the day.
		/// </summary>
		private void CalendarControl_Click(object sender, System.EventArgs e)
		{
			int xSlot = -1;
			int ySlot = -1;
			int absSlot = -1;
			int day;
			int month;
			int newMonth;
			int year;
			int weekDayNo;
			PointToSlot(PointToClient(System.Windows.Forms.Control.MousePosition).X, PointToClient(System.Windows.Forms.Control.MousePosition).Y, ref xSlot, ref ySlot, ref absSlot);


			if ((ySlot == -1) || (xSlot == -1))
				return;

			weekDayNo = DayOfWeekFromXSlot(xSlot);

			if (m_Slots[absSlot-1] > 0)
			{
				
				if (Utilities.IsLessThanDate(m_Year, m_Month, m_Slots[absSlot-1], m_MinDate) ||
					Utilities.IsGreaterThanDate(m_Year, m_Month, m_Slots[absSlot-1], m_MaxDate) ||
					!m_DayEnabled[weekDayNo])
					return;

				if (DayClicked != null)
				{
					DayClicked(m_Slots[absSlot-1], m_Month, m_Year, weekDayNo);
					if (m_CancelEventAction)
						return;
				}

				if (absSlot != m_SelectedSlot)
				{
					m_SelectedSlot = absSlot;
					Invalidate(false, true);
					if (SelectedChanged != null)
						SelectedChanged(this,EventArgs.Empty);
				}
			}
			else
			{

				if (!m_ClickableOutOfBoundsDays || !m_DrawOutOfBoundsDays)
					return;

				day = m_Slots[absSlot-1] * -1;
				year = m_Year;

				if (absSlot > 21)
				{
					if (!m_RightArrowDisabled)
					{
						// newMonth keeps the unwrapped value, 0 or 13, for ChangeMonth to wrap;
						// month and year are the wrapped values sent to DayClicked.
						newMonth = month = m_Month + 1;
						if (month > 12)
						{
							month = 1;
							year++;
						}
					}
					else
					{
						return;
					}
				}
				else
				{
					if (!m_LeftArrowDisabled)
					{
						newMonth = month = m_Month - 1;
						if (month < 1)
						{
							month = 12;
							year--;
						}
					}
					else
					{
						return;
					}
				}

				if (DayClicked != null)
				{
					DayClicked(day, month, year, weekDayNo);
					if (m_CancelEventAction)
						return;
				}

				if (absSlot != m_SelectedSlot)
				{
					ChangeMonth(newMonth, false);
					// Recalculates again so the clicked day, not the old day number, becomes the
					// selection.
					Recalculate(day);
					Invalidate();
					if (SelectedChanged != null)
						SelectedChanged(this,EventArgs.Empty);
				}

			}
		}

		#endregion

		#region Properties

		public bool UseMinDate 
		{
			get {return m_UseMinDate;}
			// Turning the bound on first moves the selection up to MinDate, while the old bound is
			// still in place for SelectedDate's range check; only then does the bound become
			// active.
			set 
			{
				if (value)
				{
					if (SelectedDate.CompareTo(MinDate) < 0)
						SelectedDate = MinDate;

					m_MinDate = m_ExternalMinDate;
				}
				else
					m_MinDate = null;
				m_UseMinDate = value;
				Recalculate(m_Slots[m_SelectedSlot-1]);
				Invalidate();
			}
		}

		public bool UseMaxDate 
		{
			get {return m_UseMaxDate;}
			set 
			{
				if (value)
				{
					if (SelectedDate.CompareTo(MaxDate) > 0)
						SelectedDate = MaxDate;

					m_MaxDate = m_ExternalMaxDate;
				}
				else
					m_MaxDate = null;
				m_UseMaxDate = value;
				Recalculate(m_Slots[m_SelectedSlot-1]);
				Invalidate();
			}
		}

		/// <summary>
		/// The value is always stored but applies only while UseMaxDate is on. Recalculate
		/// re-checks the arrows and the selection against it.
		/// </summary>
		public DateTime MaxDate 
		{
			get 
			{
				return m_ExternalMaxDate;
			}
			set 
			{
				m_ExternalMaxDate = value;
				if (m_UseMaxDate)
					m_MaxDate = value;
				Recalculate(m_Slots[m_SelectedSlot-1]);
				Invalidate();
			}
		}

		public DateTime MinDate 
		{
			get 
			{
				return m_ExternalMinDate;
			}
			set 
			{
				m_ExternalMinDate = value;
				if (m_UseMinDate)
					m_MinDate = value;
				Recalculate(m_Slots[m_SelectedSlot-1]);
				Invalidate();
			}
		}
		
		/// <summary>
		/// Recalculates because the arrows and selection depend on the slot contents; this also
		/// repaints the out-of-month cells.
		/// </summary>
		[Description("If set to true then days of next and previous month are shown")]
		[Category("Appearance")]
		public bool DrawOutOfBounds
		{
			get {return m_DrawOutOfBoundsDays;}
			set
			{
				m_DrawOutOfBoundsDays = value;
				Recalculate(m_Slots[m_SelectedSlot-1]);
				Invalidate();
			}
		}

		[Category("Appearance")]
		public bool UseBackColor
		{
			get {return m_UseBackColor;}
			set
			{
				m_UseBackColor = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		public override Color BackColor
		{
			get {return base.BackColor;}
			set
			{
				base.BackColor = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		public bool DrawFrame
		{
			get {return m_UseFrame;}
			set
			{
				m_UseFrame = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		public MarkedDaysStyle MarkStyle
		{
			get {return m_MarkedDaysStyle;}
			set
			{
				m_MarkedDaysStyle = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Has no effect unless DrawOutOfBounds is also on, since both click handlers check both
		/// flags.
		/// </summary>
		[Category("Behavior")]
		public bool ClickableOutOfBounds
		{
			get {return m_ClickableOutOfBoundsDays;}
			set	{m_ClickableOutOfBoundsDays = value;}
		}

		[Category("Appearance")]
		public bool HideYearArrows
		{
			get {return m_HideYearArrows;}
			set
			{
				m_HideYearArrows = value;
				Invalidate();
			}
		}

		[Category("Appearance")]
		public bool AntiAlias
		{
			get {return m_AntiAlias;}
			set
			{
				m_AntiAlias = value;
				Invalidate();
			}
		}

		#region Properties for DateFormatting
		/// <summary>
		/// The weekday setters only repaint. The selection isn't moved off a newly disabled day
		/// until the next Recalculate.
		/// </summary>
		[Category("Special Days")]
		public bool SundayEnabled
		{
			get {return m_DayEnabled[0];}
			set
			{
				m_DayEnabled[0] = value;
				Invalidate();
			}
		}

		[Category("Special Days")]
		public bool MondayEnabled
		{
			get {return m_DayEnabled[1];}
			set
			{
				m_DayEnabled[1] = value;
				Invalidate();
			}
		}

		[Category("Special Days")]
		public bool TuesdayEnabled
		{
			get {return m_DayEnabled[2];}
			set
			{
				m_DayEnabled[2] = value;
				Invalidate();
			}
		}

		[Category("Special Days")]
		public bool WednesdayEnabled
		{
			get {return m_DayEnabled[3];}
			set
			{
				m_DayEnabled[3] = value;
				Invalidate();
			}
		}

		[Category("Special Days")]
		public bool ThursdayEnabled
		{
			get {return m_DayEnabled[4];}
			set
			{
				m_DayEnabled[4] = value;
				Invalidate();
			}
		}

		[Category("Special Days")]
		public bool FridayEnabled
		{
			get {return m_DayEnabled[5];}
			set
			{
				m_DayEnabled[5] = value;
				Invalidate();
			}
		}

		[Category("Special Days")]
		public bool SaturdayEnabled
		{
			get {return m_DayEnabled[6];}
			set
			{
				m_DayEnabled[6] = value;
				Invalidate();
			}
		}

		[Category("Special Days")]
		public bool SundaySpecial
		{
			get {return m_DaySpecial[0];}
			set
			{
				m_DaySpecial[0] = value;
				Invalidate();
			}
		}

		[Category("Special Days")]
		public bool MondaySpecial
		{
			get {return m_DaySpecial[1];}
			set
			{
				m_DaySpecial[1] = value;
				Invalidate();
			}
		}

		[Category("Special Days")]
		public bool TuesdaySpecial
		{
			get {return m_DaySpecial[2];}
			set
			{
				m_DaySpecial[2] = value;
				Invalidate();
			}
		}

		[Category("Special Days")]
		public bool WednesdaySpecial
		{
			get {return m_DaySpecial[3];}
			set
			{
				m_DaySpecial[3] = value;
				Invalidate();
			}
		}

		[Category("Special Days")]
		public bool ThursdaySpecial
		{
			get {return m_DaySpecial[4];}
			set
			{
				m_DaySpecial[4] = value;
				Invalidate();
			}
		}

		[Category("Special Days")]
		public bool FridaySpecial
		{
			get {return m_DaySpecial[5];}
			set
			{
				m_DaySpecial[5] = value;
				Invalidate();
			}
		}

		[Category("Special Days")]
		public bool SaturdaySpecial
		{
			get {return m_DaySpecial[6];}
			set
			{
				m_DaySpecial[6] = value;
				Invalidate();
			}
		}
		#endregion 

		/// <summary>
		/// Rebuilt from the year, the month and the day in the selected cell.
		/// </summary>
		public DateTime SelectedDate
		{
			get
			{
				return new DateTime(m_Year, m_Month, m_Slots[m_SelectedSlot-1]);
			}
			set
			{
				// A date outside the active limits is ignored without an event. Otherwise the view
				// moves to its month, and the selection walk in RecalculateBounds may still move
				// it off a disabled weekday.
				if (Utilities.IsLessThanDate(value.Year, value.Month, value.Day, m_MinDate) ||
					Utilities.IsGreaterThanDate(value.Year, value.Month, value.Day, m_MaxDate))
					return;

				m_Month = value.Month;
				m_Year  = value.Year;
				Recalculate(value.Day);
				Invalidate();
				if (SelectedChanged != null)
					SelectedChanged(this,EventArgs.Empty);
			}
		}

		
		/// <summary>
		/// Event handlers set this to true during DayClicked or YearFieldClicked to stop the
		/// selection or year change that would follow.
		/// </summary>
		[Browsable(false)]
		public bool CancelEventAction
		{
			get {return m_CancelEventAction;}
			set {m_CancelEventAction = value;}

		}

		private void DateDictionary_Changed(object sender, EventArgs e)
		{
			Invalidate();
		}

		[Browsable(false)]
		public DateDictionary SpecialDays
		{
			// Returns the live collection, so changes made through it repaint the control through
			// its Changed event.
			get {return m_SpecialDays;}
		}

		[Browsable(false)]
		public DateDictionary MarkedDays
		{
			get {return m_MarkedDays;}
		}

		#endregion

		#endregion
	}
}
