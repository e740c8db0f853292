/*
 * Holds one controller event: when it happened, who sent it, its code and a fixed nine-byte
 * payload. It also turns the sender and the payload into readable text. Every constructor
 * allocates a buffer MAX_EVENT_DATA long, so DataToString can read Data[0], or a number in bytes
 * 0–7 plus a qualifier at byte 8, without length checks. MakeSender and SenderToString encode and
 * decode the sender byte for gate readers.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZallaNex 
{
    public class Event 
	{
        // Event codes
		public enum EvtCode
        {
            Reset               = 1,
            MemoryFull          = 2,

            TransitDone         = 100,      // Badge Nr (8 bytes) + just = 0/1 
            AccessDenied        = 101,      // Badge Nr (8 bytes) + why
            WrongFacilityCode   = 102,
            NoTransitAlarm      = 103,      // Tipo Auditev/Visual/Silenzioso
            LeftOpenAlarm       = 104,      // Durata apertura
            IntrusionAlarm      = 105,
            DoorClose           = 106,
            GateState           = 107,      // Nuovo stato (Dis/Abi/ACS/Sblocco)
            IDModeModified      = 108,      // Nuova modalita'
            AccessLevelModified = 109,      // Nuovo livello
            RemoteOpenCmd       = 110,      // Socket Nr
            ExternalEvent       = 111,      // Session mngm
            SabotageAlarm       = 112,
            SilentAlarm         = 113,      // Badge Nr
            PinUnknow           = 114,      // Pin
            ExitButtonCmd       = 115,      
            DoorOpen            = 116,
            LONCommStatus       = 117,      // OK/ERROR
            OnOffLine           = 118,      // ON/OFF
            BatteryStatus       = 119,      // OK/LOW/FLAT
            OSDPCommStatus      = 120,      // OK/ERROR
            APERIOCommStatus    = 121,      // OK/ERROR
            TBSCommStatus       = 122,      // OK/ERROR
            FirstAccessEvent    = 123,      // Badge Nr + Unlocked/Locked at begin/end of opening time range
        }


        /// <summary>
        /// Nine bytes fit an 8-byte badge number followed by one qualifier byte, which is the
        /// layout DataToString reads back.
        /// </summary>
        public const int	MAX_EVENT_DATA           =    9;

        public	DateTime			Time;
		public	byte 				Sender;
		public	EvtCode				Code;
		public	byte[]				Data;
        public  bool                OmniGTWNotified;

		public Event() 
		{
			// new DateTime() is DateTime.MinValue, so an event built this way has no real
			// timestamp until Time is set.
			Time    	= new DateTime();
			Data        = new byte[MAX_EVENT_DATA];
            OmniGTWNotified = false;
		}

		/// <summary>
		/// Copies at most nine bytes. A longer array is cut off, and a shorter or null one leaves
		/// the remaining bytes zero.
		/// </summary>
		public Event(byte sender, EvtCode code, byte[] data) 
		{
			Time    	= DateTime.Now;
			Sender  	= sender;
			Code    	= code;
            OmniGTWNotified = false;
	
			Data = new byte[MAX_EVENT_DATA];
			if (data != null) 
			{
				int len = Math.Min(MAX_EVENT_DATA, data.Length);
				for (int i = 0; i < len; ++i)
					Data[i] = data[i];
			}
		}

        /// <summary>
        /// Only Data[0] is set; bytes 1–8 stay zero.
        /// </summary>
        public Event(byte sender, EvtCode code, byte data) 
		{
			Time    	= DateTime.Now;
			Sender  	= sender;
			Code    	= code;
            OmniGTWNotified = false;
			
            Data = new byte[MAX_EVENT_DATA];
			Data[0] = data;
		}

        /// <summary>
        /// BitConverter writes the 64-bit number in the machine's byte order into bytes 0–7,
        /// matching the BitConverter.ToUInt64 reads in DataToString; the qualifier goes into byte
        /// 8.
        /// </summary>
        public Event(byte sender, EvtCode code, UInt64 nr, byte data)
        {
            Time = DateTime.Now;
            Sender = sender;
            Code = code;
            OmniGTWNotified = false;

            Data = new byte[MAX_EVENT_DATA];
            BitConverter.GetBytes(nr).CopyTo(Data, 0);
            Data[8] = data;

        }
        
        /// <summary>
        /// Each gate gets two consecutive ids starting at 129: gate 0 reader 0 is 129, gate 0
        /// reader 1 is 130, and gate 2 reader 1 is 129 + 4 + 1 = 134. The sum is cast to byte with
        /// no range check.
        /// </summary>
        public static byte MakeSender(int gate, int reader)
        {
            return (byte)(129 + (gate*2) + reader);
        }

        public string SenderToString()
        {
            string str;

            // 255 is the ZallaNex itself, 1 to 8 are gates shown zero-based, and 129 to 145 are
            // readers as built by MakeSender; anything else gives an empty string.
            if (Sender == 255)
                str = "ZallaNex";
            else if (Sender <= 8)
                str = String.Format("Gate[{0}]", Sender - 1);
            else if ((Sender >= 129) && (Sender <= 145))
            {
                // Reverses MakeSender: sender 134 gives s = 5, so the gate is 5 / 2 = 2 and the
                // reader is 5 % 2 = 1.
                int s = (Sender - 129);
                int nr = s / 2;
                int reader = ((s % 2) == 1) ? 1 : 0;
                str = String.Format("Gate[{0}], Reader[{1}]", nr, reader);
            }
            else
                str = "";

            return str;
        }
		
		public string DataToString()
		{
			// Any code not listed, such as Reset or the door events, prints "---".
			switch(Code)
			{
                case EvtCode.LONCommStatus:
                case EvtCode.OSDPCommStatus:
                case EvtCode.APERIOCommStatus:
                case EvtCode.TBSCommStatus:
                    // Zero means OK; any non-zero status byte is shown as an error.
                    if (Data[0] != 0)
                        return "Error";
                    else
                        return "OK";

                // Values 0 to 3 name a specific file; any other value is reported as the events
                // file.
                case EvtCode.MemoryFull:
                    if (Data[0] == 0)
                        return "Badge File";
                    else if (Data[0] == 1)
                        return "Timetables File";
                    else if (Data[0] == 2)
                        return "Exceptions File";
                    else if (Data[0] == 3)
                        return "Festivities File";
                    else
                        return "Events File";

				// Badge Nr (8 bytes) + just = 0/1
				case EvtCode.TransitDone:
                    // The badge number is read from bytes 0–7 as packed by the UInt64 constructor,
                    // and Data[8] is printed as a raw number.
                    return String.Format("Badge Nr = {0},  Just = {1}", Convert.ToString(BitConverter.ToUInt64(Data,0)), Data[8]);
					
				// Badge Nr (8 bytes) + Cause
				case EvtCode.AccessDenied:
					// The cause byte is cast to AccessControlTask.DenyCause, so a defined value
					// prints its name and any other prints the number.
					return String.Format("Badge Nr = {0},  Cause = {1}", Convert.ToString(BitConverter.ToUInt64(Data,0)), (AccessControlTask.DenyCause)Data[8]);

                case EvtCode.NoTransitAlarm:
                case EvtCode.SilentAlarm:
                    return String.Format("Badge Nr = {0}", Convert.ToString(BitConverter.ToUInt64(Data, 0)), Data[8]);

                // Pin Nr (4 bytes)
                case EvtCode.PinUnknow:
                    // Only the first four bytes form the pin.
                    return String.Format("Pin Nr = {0}", Convert.ToString(BitConverter.ToUInt32(Data,0)));

				// New stato (Dis/Abi/ACS/Sblocco)
				case EvtCode.GateState:
					return String.Format("{0}", (GateConfig.GateFuntion)Data[0]);

				// New Mode
				case EvtCode.IDModeModified:
					return String.Format("{0}", (GateConfig.IDMode)Data[0]);

				// New level
				case EvtCode.AccessLevelModified:
					return String.Format("{0}", Data[0]);

                case EvtCode.ExternalEvent:
                    if (Data[0] != 0)
                        return "ON";
                    else
                        return "OFF";

                case EvtCode.OnOffLine:
                    if (Data[0] != 0)
                        return "ON-Line";
                    else
                        return "OFF-Line";

                // 0 is flat, 1 is low, and any other value counts as OK.
                case EvtCode.BatteryStatus:
                    if (Data[0] == 0)
                        return "Battery FLAT";
                    else if (Data[0] == 1)
                        return "Battery LOW";
                    else 
                        return "Battery OK";

                case EvtCode.FirstAccessEvent:
                    // Byte 8 equal to zero means Lock; any other value means Unlock.
                    return String.Format("Badge Nr = {0},  Action = {1}", Convert.ToString(BitConverter.ToUInt64(Data, 0)), ((Data[8] == 0) ? "Lock" : "Unlock"));
                
                default:
					return "---";
			}
		}
	}
}
