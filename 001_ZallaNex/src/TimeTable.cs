/*
 * Holds one time table: an ID plus 16 parallel intervals, where index i of From, To and DayMask
 * together describe interval i. It also turns an interval's day mask into readable text.
 */
using System;

namespace ZallaNex
{
    /// <summary>
    /// TimeTable
    /// </summary>
    public class TimeTable
    {
        /// <summary>
        /// Sizes all three arrays, so valid interval indexes run from 0 to 15.
        /// </summary>
        public const int NUM_TT_INTERVAL    = 16;

        public UInt16       ID;
        public TimeSpan[]   From;
        public TimeSpan[]   To;
        public byte[]       DayMask;

        public TimeTable()
        {
            From    = new TimeSpan[NUM_TT_INTERVAL];
            To      = new TimeSpan[NUM_TT_INTERVAL];
            DayMask = new byte[NUM_TT_INTERVAL];
        }
        
        /// <summary>
        /// Bits 0 to 6 map to Sunday through Saturday and bit 7 to Festivity, joined with " | ". A
        /// mask of 0x22 gives "Monday | Friday", and 0 gives an empty string. An interval outside 0
        /// to 15 throws IndexOutOfRangeException.
        /// </summary>
        public string DayMaskAsString(int interval)
        {
            string strMask = "";
            if( (DayMask[interval] & 0x01) > 0 ) strMask = strMask + (strMask != "" ? " | " : "" ) + "Sunday";
            if( (DayMask[interval] & 0x02) > 0 ) strMask = strMask + (strMask != "" ? " | " : "" ) + "Monday";
            if( (DayMask[interval] & 0x04) > 0 ) strMask = strMask + (strMask != "" ? " | " : "" ) + "Tuesday";
            if( (DayMask[interval] & 0x08) > 0 ) strMask = strMask + (strMask != "" ? " | " : "" ) + "Wednesday";
            if( (DayMask[interval] & 0x10) > 0 ) strMask = strMask + (strMask != "" ? " | " : "" ) + "Thursday";
            if( (DayMask[interval] & 0x20) > 0 ) strMask = strMask + (strMask != "" ? " | " : "" ) + "Friday";
            if( (DayMask[interval] & 0x40) > 0 ) strMask = strMask + (strMask != "" ? " | " : "" ) + "Saturday";
            if( (DayMask[interval] & 0x80) > 0 ) strMask = strMask + (strMask != "" ? " | " : "" ) + "Festivity";

            return strMask;
        }
    }
}
