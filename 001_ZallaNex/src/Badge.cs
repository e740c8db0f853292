/*
 * Holds one badge's access record and answers three checks: whether a reader's bit is set in
 * ReaderMask, whether now lies between ValidFrom and ValidTo inclusive, and whether bit 0 of
 * Options is set.
 */
using System;
using System.Data.SQLite;

namespace ZallaNex
{
    public class Badge
    {
        public ulong    BadgeNr;
        public uint     PinNr;
        public ushort   ReaderMask;
        public ushort   Options;
        public byte     AccessLevel;
        public DateTime ValidFrom;
        public DateTime ValidTo;
        public ushort[] TimeTableID;
        public ushort[] ExceptionID;

        const ushort VALIDATION_MASK = 0x0001;

        public Badge()
        {
            TimeTableID = new ushort[16];
            ExceptionID = new ushort[16];
        }

        public bool CheckReaderMask(int reader)
        {
            // Reader is a zero-based bit index: reader 3 tests bit 0x0008, and indexes 16 to 31
            // fall outside the ushort mask and give false.
            return Convert.ToBoolean(ReaderMask & (1 << reader));
        }

        public bool VerifyDateTimeValidity()
        {
            if (DateTime.Now < ValidFrom)
            {
                return false;
            }
            if (DateTime.Now > ValidTo)
            {
                return false;
            }
            return true;
        }

        public bool IsValidationBadge()
        {
            return Convert.ToBoolean(Options & VALIDATION_MASK);
        }
    }
}
