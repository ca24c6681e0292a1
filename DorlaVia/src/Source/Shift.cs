/*
 * Describes a work shift by a start-time string, a duration and acceptable early and late margins,
 * plus vacation, added-day, unsafe and selection flags. A copy constructor, a full constructor and
 * a timing-only constructor build it; none of them sets Index, Date, Alternative, Idx or
 * IsSelected.
 */
using System;

namespace DorlaVia.Source
{
    public class Shift
    {
        public bool AddedDay = false;

        /// <summary>
        /// Copies identity, timing, vacation and the Tag reference, but not Index, Date,
        /// Alternative, Idx, Unsafe or IsSelected; AddedDay comes from newday, not from the source
        /// shift.
        /// </summary>
        public Shift(Shift shift, bool newday = false)
        {
            ID = shift.ID;
            Name = shift.Name;
            StartTime = shift.StartTime;
            Duration = shift.Duration;
            BeforeAcceptable = shift.BeforeAcceptable;
            AfterAcceptable = shift.AfterAcceptable;
            Vacation = shift.Vacation;
            Tag = shift.Tag;
            AddedDay = newday;
        }

        public Shift(int id, string name, string st, int wl, int pl, int nl, bool ih, object tag, bool newday = false, bool _unsafe = false)
        {
            ID = id;
            Name = name;
            StartTime = st;
            Duration = wl;
            BeforeAcceptable = pl;
            AfterAcceptable = nl;
            Vacation = ih;
            Tag = tag;
            Unsafe = _unsafe;
            AddedDay = newday;
        }

        /// <summary>
        /// Leaves ID at 0, Name and Tag null and Unsafe false; wl, pl and nl fill Duration,
        /// BeforeAcceptable and AfterAcceptable as in the full constructor.
        /// </summary>
        public Shift(string st, int wl, int pl, int nl, bool ih = false, bool newday = false)
        {
            StartTime = st;
            Duration = wl;
            BeforeAcceptable = pl;
            AfterAcceptable = nl;
            Vacation = ih;
            AddedDay = newday;
        }

        public int Index { get; set; }
        public int ID { get; set; }
        public string Name { get; set; }
        public bool Vacation { get; set; }
        public int Duration { get; set; }       // مدت شیفت
        public int BeforeAcceptable { get; set; } // ورود زودتر قابل قبول
        public int AfterAcceptable { get; set; } // خروج دیرتر قابل قبول
        public string StartTime { get; set; }

        public Nullable<DateTime> Date { get; set; }
        public bool Alternative { get; set; }
        public int Idx { get; set; }
        public bool Unsafe { get; set; }
        public bool IsSelected = false;
        public object Tag = null;
    }
}
