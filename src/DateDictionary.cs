/*
 * Stores one object per calendar date in a hashtable keyed by a single integer, and raises Changed
 * only when an add or remove actually alters the contents.
 */
using System;
using System.Collections;

namespace Valsatia.Forms
{
	public class DateDictionary
	{
        /// <summary>
        /// Keys are year*10000 + month*100 + day, so 7 March 2024 becomes 20240307.
        /// </summary>
        internal Hashtable m_Hashtable;

        #region Events
        public event EventHandler Changed;
        #endregion

		public DateDictionary()
		{
			m_Hashtable = new Hashtable();
		}

        public void Add(object data, DateTime day)
        {
            Add(data, day.Day, day.Month, day.Year);
        }

		public void Add(object data, int day, int month, int year)
		{
			// A date that is already present keeps its first object; the new one is dropped and no
			// event fires.
			if (!m_Hashtable.ContainsKey(year * 10000 + month * 100 + day))
			{
				m_Hashtable.Add(year * 10000 + month * 100 + day, data);

				if (Changed != null)
					Changed(this, EventArgs.Empty);
			}
		}

        public object Item(DateTime day)
        {
            return Item(day.Day, day.Month, day.Year);
        }

        public object Item(int day, int month, int year)
        {
            if (m_Hashtable.ContainsKey(year * 10000 + month * 100 + day))
                return m_Hashtable[year * 10000 + month * 100 + day];
            // A date that is not stored gives null rather than throwing.
            return null;
        }

        public void Remove(DateTime day)
        {
            Remove(day.Day, day.Month, day.Year);
        }

        public void Remove(int day, int month, int year)
		{
			if (m_Hashtable.ContainsKey(year * 10000 + month * 100 + day))
			{
				m_Hashtable.Remove(year * 10000 + month * 100 + day);

				if (Changed != null)
					Changed(this, EventArgs.Empty);
			}
		}
	}
}
