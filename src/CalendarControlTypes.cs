/*
 * Declares the day-click callback signature and the marked-day display styles.
 */
namespace Valsatia.Forms
{
	public delegate void DayClickDelegate(int day, int month, int year, int weekDay);

	public enum MarkedDaysStyle { RedUnderMark, Bold };
}
