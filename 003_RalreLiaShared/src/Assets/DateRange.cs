/*
 * Closed interval of DateTime values that checks whether a single moment or a whole other range
 * falls inside it, with both endpoints counting as inside.
 */
using System;

namespace RalreLia.Shared.Assets
{
    public class DateRange : IRange<DateTime>
    {
        public DateRange(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; private set; }

        public DateTime End { get; private set; }

        public bool Includes(DateTime value)
        {
            return Start <= value && value <= End;
        }

        public bool Includes(IRange<DateTime> range)
        {
            // This is containment, not overlap: a range extending past either end returns false.
            return Start <= range.Start && range.End <= End;
        }
    }
}
