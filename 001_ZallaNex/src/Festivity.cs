/*
 * Plain data holder for an ID, a From-To date range and a Periodic flag.
 */
using System;
using System.Data.SQLite;

namespace ZallaNex
{
    public class Festivity
    {
        public UInt16 ID;
        public DateTime From;
        public DateTime To;
        public bool Periodic;

        public Festivity() { }
    }
}
