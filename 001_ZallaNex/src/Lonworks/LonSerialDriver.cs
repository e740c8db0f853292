/*
 * Drives a LonWorks interface attached to a serial port, turning method calls into framed commands
 * and incoming frames into events. Each public command method builds a frame whose first byte is a
 * command code and second byte is the whole frame length, appends it to a shared list under that
 * list's lock, and signals writeEvent. A dedicated write thread drains that list in order and
 * writes each frame to the port. A separate read thread collects bytes, splits them into frames
 * using the length byte, and raises the matching event. Both threads start in the constructor, and
 * Shutdown stops them and closes the port.
 */
using System;
using System.Collections;
using System.IO.Ports;
using System.Threading;
using ZallaNex;

namespace ZallaNex.Lonworks {
    public class LonSerialDriver {
        #region Constants and Enums

        /// <summary>
        /// Module name passed to SysLog.Write with each error the read task logs.
        /// </summary>
        const string MODULE_NAME = "LonDriver";

        /// <summary>
        /// Sizes of the identity fields carried in an ID frame. ReadTask uses them both to size the
        /// arrays handed to LonIdsReceived and to step through the frame, where the fields sit back
        /// to back from offset 4 in the order domain, key, neuron, program.
        /// </summary>
        public const int NEURON_ID_LEN = 6;
        public const int PROGRAM_ID_LEN = 8;
        public const int DOMAIN_ID_LEN = 6;
        public const int AUTH_KEY_LEN = 6;

        /// <summary>
        /// Size of the receive buffer and of the scratch array passed to NV and CP handlers. Every
        /// Read is bounded so total_read never exceeds it, and because a frame's length byte is at
        /// most 255, one whole frame always fits.
        /// </summary>
        const int BUFFER_SIZE = 255;
        /// <summary>
        /// Maximum number of frames waiting in LonCmdList; once it is reached, every enqueue method
        /// returns false instead of growing the list.
        /// </summary>
        const int CMD_LIST_SIZE = 1000;
       

        /// <summary>
        /// Wire values for byte 0 of frames in both directions. The methods below send RESET,
        /// QUERY_ID, QUERY_STATUS, QUERY_NV, POLL_NV, QUERY_CP, SEND_NV, SEND_SERVICE_PIN and
        /// MSG_OUT. ReadTask handles RESET_FB, ID, STATUS, NV_VALUE, CP_VALUE, CP_VALUE_CHANGED and
        /// MSG_IN.
        /// </summary>
        enum CmdCode {
            RESET = 0x00,
            RESET_FB = 0x01,
            QUERY_ID = 0x02,
            ID = 0x03,
            QUERY_STATUS = 0x04,
            STATUS = 0x05,
            QUERY_NV = 0x06,
            QUERY_CP = 0x07,
            SEND_NV = 0x08,
            POLL_NV = 0x09,
            NV_VALUE = 0x0A,
            CP_VALUE = 0x0B,
            CP_VALUE_CHANGED = 0x0C,
            SEND_SERVICE_PIN = 0x0D,
            MSG_IN = 0x0E,
            MSG_OUT = 0x0F
        }
        /// <summary>
        /// Sent as byte 3 of a MSG_OUT frame and read back from byte 3 of MSG_IN by casting, so the
        /// declaration order fixes the wire values 0 to 3.
        /// </summary>
        public enum LonServiceType {
            Ackd,
            UnAckd_Repeated,
            UnAckd,
            Request
        }
        /// <summary>
        /// Cast into byte 7 of a MSG_OUT frame, so DomainBcast goes out as 0 and SubnetNode as 1.
        /// </summary>
        public enum AddrFormat {
            DomainBcast,
            SubnetNode
        }
        #endregion
        #region Structures
        /// <summary>
        /// One queued outgoing frame; Data already holds the complete bytes, header included, which
        /// WriteTask writes unchanged.
        /// </summary>
        struct LonCommand {
            public byte[] Data;
        }
        /// <summary>
        /// Incoming application message built by ReadTask from a MSG_IN frame. Data is a fresh
        /// array sized to the frame's declared payload length, so handlers may keep it.
        /// </summary>
        public struct LonMsgIn {
            public byte[] Data;
            public byte Code;
            public bool Authenticated;
            public LonServiceType Service;
            public byte Domain, Subnet, Node;
        }
        /// <summary>
        /// Outgoing application message that SendMessage packs into a MSG_OUT frame; a null Data
        /// sends a zero-length payload.
        /// </summary>
        public struct LonMsgOut {
            public byte Tag;
            public byte[] Data;
            public byte Code;
            public bool Authenticated, Priority;
            public LonServiceType Service;
            public byte Domain, Subnet, Node;
            public AddrFormat Format;
        }
        #endregion
        #region Events & Delegates
        /// <summary>
        /// Raised on the read thread for each accepted NV_VALUE frame. nv_data is a buffer ReadTask
        /// reuses for every NV and CP frame, so only the first len bytes belong to this update, and
        /// handlers must copy them to keep them.
        /// </summary>
        public delegate void NVUpdateHandler(int nv_index, byte[] nv_data, int len);
        NVUpdateHandler NVUpdateReceived;
        /// <summary>
        /// These accessors combine and remove handlers under a lock on the driver instance.
        /// ReadTask checks the backing field for null and invokes it directly, so every event in
        /// this class is raised on the read thread.
        /// </summary>
        public event NVUpdateHandler OnNVUpdateReceived {
            add {
                lock(this) { this.NVUpdateReceived = (NVUpdateHandler)Delegate.Combine(this.NVUpdateReceived, value); }
            }
            remove {
                lock(this) { this.NVUpdateReceived = (NVUpdateHandler)Delegate.Remove(this.NVUpdateReceived, value); }
            }
        }
        /// <summary>
        /// Same shape as NVUpdateHandler but raised for CP_VALUE frames, and it is handed the same
        /// reused buffer.
        /// </summary>
        public delegate void CPUpdateHandler(int cp_index, byte[] cp_data, int len);
        CPUpdateHandler CPUpdateReceived;
        public event CPUpdateHandler OnCPUpdateReceived {
            add {
                lock(this) { this.CPUpdateReceived = (CPUpdateHandler)Delegate.Combine(this.CPUpdateReceived, value); }
            }
            remove {
                lock(this) { this.CPUpdateReceived = (CPUpdateHandler)Delegate.Remove(this.CPUpdateReceived, value); }
            }
        }
        /// <summary>
        /// Raised with no arguments when a CP_VALUE_CHANGED frame arrives; nothing in that frame
        /// past its header is read.
        /// </summary>
        public delegate void CPModifyHandler();
        CPModifyHandler CPModifyNotification;
        public event CPModifyHandler OnCPModifyNotification {
            add {
                lock(this) { this.CPModifyNotification = (CPModifyHandler)Delegate.Combine(this.CPModifyNotification, value); }
            }
            remove {
                lock(this) { this.CPModifyNotification = (CPModifyHandler)Delegate.Remove(this.CPModifyNotification, value); }
            }
        }

        /// <summary>
        /// Raised for a STATUS frame of at least 5 bytes, with frame bytes 2, 3 and 4 passed in
        /// that order.
        /// </summary>
        public delegate void LonStatusHandler(byte status, byte major_ver, byte minor_ver);
        LonStatusHandler LonStatusReceived;
        public event LonStatusHandler OnLonStatusReceived {
            add {
                lock(this) { this.LonStatusReceived = (LonStatusHandler)Delegate.Combine(this.LonStatusReceived, value); }
            }
            remove {
                lock(this) { this.LonStatusReceived = (LonStatusHandler)Delegate.Remove(this.LonStatusReceived, value); }
            }
        }
        /// <summary>
        /// Raised for an ID frame; each array is newly allocated per frame, so handlers may keep
        /// them.
        /// </summary>
        public delegate void LonIdsHandler(byte[] neuron_id, byte[] program_id, byte[] domain_id, byte[] auth_key, byte subnet, byte node);
        LonIdsHandler LonIdsReceived;
        public event LonIdsHandler OnLonIdsReceived {
            add {
                lock(this) { this.LonIdsReceived = (LonIdsHandler)Delegate.Combine(this.LonIdsReceived, value); }
            }
            remove {
                lock(this) { this.LonIdsReceived = (LonIdsHandler)Delegate.Remove(this.LonIdsReceived, value); }
            }
        }

        /// <summary>
        /// Raised for a RESET_FB frame; queued outgoing frames are left in place.
        /// </summary>
        public delegate void LonResetHandler();
        LonResetHandler LonResetReceived;
        public event LonResetHandler OnLonResetReceived {
            add {
                lock(this) { this.LonResetReceived = (LonResetHandler)Delegate.Combine(this.LonResetReceived, value); }
            }
            remove {
                lock(this) { this.LonResetReceived = (LonResetHandler)Delegate.Remove(this.LonResetReceived, value); }
            }
        }
        /// <summary>
        /// Raised for each MSG_IN frame that passes the length checks, with the decoded LonMsgIn.
        /// </summary>
        public delegate void LonMessageHandler(LonMsgIn msg);
        LonMessageHandler LonMessageReceived;
        public event LonMessageHandler OnLonMessageReceived {
            add {
                lock(this) { this.LonMessageReceived = (LonMessageHandler)Delegate.Combine(this.LonMessageReceived, value); }
            }
            remove {
                lock(this) { this.LonMessageReceived = (LonMessageHandler)Delegate.Remove(this.LonMessageReceived, value); }
            }
        }

        #endregion
        /// <summary>
        /// Pending LonCommand frames in send order. Producers add at the end and WriteTask removes
        /// from index 0, both while holding SyncRoot.
        /// </summary>
        ArrayList LonCmdList;
        SerialPort com;
        /// <summary>
        /// Set only by Shutdown and polled by the two task loops.
        /// </summary>
        bool stopRead, stopWrite;
        /// <summary>
        /// Each task sets its flag as it starts and clears it as it exits. IsRunning and IsShutDown
        /// are built from these flags, so right after construction IsRunning can read false until
        /// both threads have begun.
        /// </summary>
        bool readTaskRunning, writeTaskRunning;
        Thread LonReadTask;
        Thread LonWriteTask;
        /// <summary>
        /// Receive buffer used only by the read task. Any bytes that follow a complete frame are
        /// shifted down to index 0 before they are parsed.
        /// </summary>
        byte[] in_buffer = new byte[BUFFER_SIZE];
        AutoResetEvent writeEvent; // used with WriteTask. Indicates when a new command can be sent and when task should stop
        #region Constructor
        /// <summary>
        /// Opens the port at 115200 baud, 8 data bits, no parity, one stop bit and no handshake
        /// before anything else, so a failure to open throws from the constructor before any thread
        /// starts. Both tasks then start at once, so events can fire before the caller has
        /// subscribed.
        /// </summary>
        public LonSerialDriver(string port) {
            com = new SerialPort(port);
            com.BaudRate = 115200;
            com.Parity = Parity.None;
            com.DataBits = 8;
            com.StopBits = StopBits.One;
            com.Handshake = Handshake.None;
            com.Open();
            com.RtsEnable = true; // Tells LON side that we are ready to receive
            
            // The list must exist before any enqueue method or the write thread can reach it.
            LonCmdList = new ArrayList();
            NVUpdateReceived = null;

            LonReadTask = new Thread(ReadTask);
            readTaskRunning = false;
            stopRead = false;
            LonReadTask.Start();

            // Each driver has its own writeEvent, waited on only by its own write task.
            writeEvent = new AutoResetEvent(false);
            LonWriteTask = new Thread(WriteTask);
            writeTaskRunning = false;
            stopWrite = false;
            LonWriteTask.Start();
        }
#endregion
        #region Public Methods
        /// <summary>
        /// Signals both tasks to stop and closes the port; the read task exits once its blocking Read returns or
        /// throws, so poll IsShutDown to know when both have finished.
        /// </summary>
        public void Shutdown() {
            // Both stop flags are set before writeEvent.Set so the woken write task sees stopWrite
            // and leaves. They are also set before com.Close, so when the pending Read throws,
            // stopRead is already true and the read loop ends. Any exception here is swallowed, so
            // a second call after the write task has disposed writeEvent returns quietly.
            try {
                stopRead = true;
                stopWrite = true;
                writeEvent.Set();
                com.Close();
            } catch {
            }
        }
        /// <summary>
        /// True only once both threads have started and neither has exited.
        /// </summary>
        public bool IsRunning {
            get {
                return readTaskRunning && writeTaskRunning;
            }
        }
        /// <summary>
        /// Also true before either thread has set its flag, so it only means the threads have
        /// finished when read after Shutdown.
        /// </summary>
        public bool IsShutDown {
            get {
                return !readTaskRunning && !writeTaskRunning;
            }
        }
        // * Lon Fieldbus Protocol Methods *
        public bool UpdateNV(int nv_index, byte[] nv_data, int nv_len, bool propagate)
        {
            // Builds a SEND_NV frame: code, total length, NV index, data length, a 1 or 0
            // propagate flag, then nv_len bytes of nv_data. For example, a 3-byte value gives an
            // 8-byte frame with byte 1 set to 8 and byte 3 set to 3. Returns false when the queue
            // already holds CMD_LIST_SIZE frames or when any exception occurs, such as Array.Copy
            // finding fewer than nv_len bytes in nv_data.
            try
            {
                lock (LonCmdList.SyncRoot)
                {
                    // The capacity test and the Add happen under the same lock, so another
                    // producer cannot slip in between them.
                    if (LonCmdList.Count < CMD_LIST_SIZE)
                    {
                        LonCommand cmd = new LonCommand();

                        byte[] buff = new byte[nv_len + 5];
                        buff[0] = (byte)CmdCode.SEND_NV;
                        buff[1] = (byte)(5 + nv_len);
                        buff[2] = (byte)nv_index;
                        buff[3] = (byte)nv_len;
                        buff[4] = (byte)(propagate ? 1 : 0);

                        Array.Copy(nv_data, 0, buff, 5, nv_len);

                        cmd.Data = buff;

                        LonCmdList.Add(cmd);
                        // Signalling after the Add means WriteTask finds this frame when it wakes.
                        // Several signals before it wakes merge into one, which does no harm
                        // because each wakeup empties the whole list.
                        writeEvent.Set();
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        public bool QueryNV(int nv_index, bool poll)
        {
            // Queues a three-byte frame naming the NV: POLL_NV when poll is true, otherwise
            // QUERY_NV. The method returns as soon as the frame is queued and neither waits for
            // nor reads any reply.
            try
            {
                lock (LonCmdList.SyncRoot)
                {
                    if (LonCmdList.Count < CMD_LIST_SIZE)
                    {
                        LonCommand cmd = new LonCommand();

                        byte[] buff = new byte[3];
                        if (poll)
                            buff[0] = (byte)CmdCode.POLL_NV;
                        else
                            buff[0] = (byte)CmdCode.QUERY_NV;
                        buff[1] = 3;
                        buff[2] = (byte)nv_index;

                        cmd.Data = buff;

                        LonCmdList.Add(cmd);
                        writeEvent.Set();
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        public bool QueryCP(int cp_index)
        {
            // Queues a three-byte QUERY_CP frame carrying the CP index. Like the other enqueue
            // methods, it returns false only when the queue is full or an exception is caught.
            try
            {
                lock (LonCmdList.SyncRoot)
                {
                    if (LonCmdList.Count < CMD_LIST_SIZE)
                    {
                        LonCommand cmd = new LonCommand();

                        byte[] buff = new byte[3];
                        buff[0] = (byte)CmdCode.QUERY_CP;
                        buff[1] = 3;
                        buff[2] = (byte)cp_index;

                        cmd.Data = buff;

                        LonCmdList.Add(cmd);
                        writeEvent.Set();
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        public bool Reset()
        {
            // Queues a two-byte RESET frame holding only code and length. It goes behind any
            // frames already queued, not ahead of them.
            try
            {
                lock (LonCmdList.SyncRoot)
                {
                    if (LonCmdList.Count < CMD_LIST_SIZE)
                    {
                        LonCommand cmd = new LonCommand();

                        byte[] buff = new byte[2];
                        buff[0] = (byte)CmdCode.RESET;
                        buff[1] = 2;
                        cmd.Data = buff;

                        LonCmdList.Add(cmd);
                        writeEvent.Set();
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Same two-byte header-only form as Reset, with SEND_SERVICE_PIN as the code.
        /// </summary>
        public bool SendServicePin() {
            try {
                lock (LonCmdList.SyncRoot) {
                    if (LonCmdList.Count < CMD_LIST_SIZE) {
                        LonCommand cmd = new LonCommand();

                        byte[] buff = new byte[2];
                        buff[0] = (byte)CmdCode.SEND_SERVICE_PIN;
                        buff[1] = 2;
                        cmd.Data = buff;

                        LonCmdList.Add(cmd);
                        writeEvent.Set();
                        return true;
                    }
                }
            } catch {
            }
            return false;
        }
        public bool QueryID()
        {
            // Queues a header-only QUERY_ID frame; an ID frame arriving later is decoded by the ID
            // case in ReadTask.
            try
            {
                lock (LonCmdList.SyncRoot)
                {
                    if (LonCmdList.Count < CMD_LIST_SIZE)
                    {
                        LonCommand cmd = new LonCommand();

                        byte[] buff = new byte[2];
                        buff[0] = (byte)CmdCode.QUERY_ID;
                        buff[1] = 2;
                        cmd.Data = buff;

                        LonCmdList.Add(cmd);
                        writeEvent.Set();
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Queues a header-only QUERY_STATUS frame; STATUS frames are decoded in ReadTask.
        /// </summary>
        public bool QueryStatus() {
            try {
                lock (LonCmdList.SyncRoot) {
                    if (LonCmdList.Count < CMD_LIST_SIZE) {
                        LonCommand cmd = new LonCommand();

                        byte[] buff = new byte[2];
                        buff[0] = (byte)CmdCode.QUERY_STATUS;
                        buff[1] = 2;
                        cmd.Data = buff;

                        LonCmdList.Add(cmd);
                        writeEvent.Set();
                        return true;
                    }
                }
            } catch {
            }
            return false;
        }

        public bool SendMessage(LonMsgOut msg) {
            try {
                lock (LonCmdList.SyncRoot) {
                    if (LonCmdList.Count < CMD_LIST_SIZE) {
                        LonCommand cmd = new LonCommand();

                        // A null Data is treated as an empty payload, so the frame is just the
                        // 12-byte header.
                        byte data_len = (byte)(msg.Data != null ? msg.Data.Length : 0);

                        // The header is code, total length, message code, service, authenticated
                        // flag, priority flag, tag, address format, domain, subnet, node and
                        // payload length, followed by the payload. For example, 3 payload bytes
                        // give a 15-byte frame with byte 1 set to 15 and byte 11 set to 3.
                        byte[] buff = new byte[12 + data_len];
                        buff[0] = (byte)CmdCode.MSG_OUT;
                        buff[1] = (byte)(12 + data_len);
                        buff[2] = msg.Code;
                        buff[3] = (byte)msg.Service;
                        buff[4] = (byte)(msg.Authenticated ? 1 : 0);
                        buff[5] = (byte)(msg.Priority ? 1 : 0);
                        buff[6] = msg.Tag;
                        buff[7] = (byte)msg.Format;
                        buff[8] = msg.Domain;
                        buff[9] = msg.Subnet;
                        buff[10] = msg.Node;
                        buff[11] = data_len;
                        for (int i = 0; i < data_len; i++)
                            buff[12 + i] = msg.Data[i];

                        cmd.Data = buff;

                        LonCmdList.Add(cmd);
                        writeEvent.Set();
                        return true;
                    }
                }
            } catch {
            }
            return false;
        }
        #endregion
        #region Private Methods (Tasks)
        /// <summary>
        /// Loops until stopRead, each pass starting a new batch at buffer offset 0. Each pass
        /// blocks in Read, tops up the buffer while more bytes are arriving, then parses as many
        /// complete frames as the batch holds. Any exception is caught, including the one a closed
        /// port raises in a blocking Read. The loop ends only if stopRead is set; otherwise it
        /// starts a fresh batch.
        /// </summary>
        private void ReadTask() {
            // Scratch array handed to NV and CP handlers; allocated once for the thread and
            // overwritten by each such frame.
            byte[] nv_data = new byte[BUFFER_SIZE];
            readTaskRunning = true;
            while (!stopRead) {
                int total_read = 0;
                try {
                    // Blocks until bytes arrive and returns however many are available, up to the
                    // free space.
                    total_read = com.Read(in_buffer, total_read, BUFFER_SIZE - total_read);

                    // It's possible that there are more bytes arriving as we wait so let's just make sure we get it all.
                    if ((total_read > 1) && (in_buffer[1] > total_read)) {
						Thread.Sleep(5);
						while (com.BytesToRead > 0) {
							total_read += com.Read(in_buffer, total_read, BUFFER_SIZE - total_read);
							Thread.Sleep(5);
							if (total_read  >= BUFFER_SIZE)
								break;
						}
                    }

                    // Each pass handles one frame at the front of in_buffer. A frame counts as
                    // complete when at least two bytes are present and its length byte lies
                    // between 2 and total_read. For example, with 12 bytes read and a length byte
                    // of 5, the first 5 bytes are dispatched and 7 remain.
                    while (true) {
                        if ((total_read >= 2) && (in_buffer[1] >= 2) && (in_buffer[1] <= total_read)) // Check for errors
                        {
                            byte length = in_buffer[1];

                            // Bytes 0 and 1 are code and length, so payloads start at offset 2.
                            // The cases that read payload check the length against their own
                            // minimum first and skip the handler when it is too short.
                            switch ((CmdCode)in_buffer[0]) {
                                case CmdCode.RESET_FB: {
                                        if (LonResetReceived != null) {
                                            LonResetReceived();
                                        }
                                        break;
                                    }
                                case CmdCode.NV_VALUE: {
                                        if (NVUpdateReceived != null) {
                                            // Payload is the index at 2, the data length at 3 and
                                            // the data from 4. A frame shorter than 4 bytes, or
                                            // whose data length runs past the frame, is dropped
                                            // without calling the handler.
                                            if (length < 4)
                                                break;
                                            byte nv_index = in_buffer[2];
                                            byte nv_len = in_buffer[3];
                                            if (4 + nv_len > length)
                                                break;
                                            for (int i = 0; i < nv_len; i++)
                                                nv_data[i] = in_buffer[4 + i];

                                            NVUpdateReceived((int)nv_index, nv_data, (int)nv_len);
                                        }
                                        break;
                                    }
                                case CmdCode.CP_VALUE: {
                                        if (CPUpdateReceived != null) {
                                            // Same layout and checks as NV_VALUE, copied into the
                                            // same scratch array.
                                            if (length < 4)
                                                break;
                                            byte cp_index = in_buffer[2];
                                            byte cp_len = in_buffer[3];
                                            if (4 + cp_len > length)
                                                break;
                                            for (int i = 0; i < cp_len; i++)
                                                nv_data[i] = in_buffer[4 + i];

                                            CPUpdateReceived((int)cp_index, nv_data, (int)cp_len);
                                        }
                                        break;
                                    }
                                case CmdCode.CP_VALUE_CHANGED: {
                                        if (CPModifyNotification != null) {
                                            CPModifyNotification();
                                        }
                                        break;
                                    }
                                case CmdCode.ID: {
                                        if (LonIdsReceived != null) {
                                            // Fields sit at fixed offsets: subnet 2, node 3,
                                            // domain 4 to 9, key 10 to 15, neuron 16 to 21,
                                            // program 22 to 29. The frame therefore needs 22 + 8 =
                                            // 30 bytes.
                                            if (length < 22 + PROGRAM_ID_LEN)
                                                break;
                                            byte subnet = in_buffer[2];
                                            byte node = in_buffer[3];

                                            byte[] neuron_id = new byte[NEURON_ID_LEN];
                                            byte[] program_id = new byte[PROGRAM_ID_LEN];
                                            byte[] domain_id = new byte[DOMAIN_ID_LEN];
                                            byte[] auth_key = new byte[AUTH_KEY_LEN];

                                            for (int i = 0; i < DOMAIN_ID_LEN; i++)
                                                domain_id[i] = in_buffer[4 + i];

                                            for (int i = 0; i < AUTH_KEY_LEN; i++)
                                                auth_key[i] = in_buffer[10 + i];

                                            for (int i = 0; i < NEURON_ID_LEN; i++)
                                                neuron_id[i] = in_buffer[16 + i];

                                            for (int i = 0; i < PROGRAM_ID_LEN; i++)
                                                program_id[i] = in_buffer[22 + i];

                                            LonIdsReceived(neuron_id, program_id, domain_id, auth_key, subnet, node);
                                        }
                                        break;
                                    }
                                case CmdCode.STATUS: {
                                        if (LonStatusReceived != null) {
                                            if (length < 5)
                                                break;
                                            LonStatusReceived(in_buffer[2], in_buffer[3], in_buffer[4]);
                                        }
                                        break;
                                    }
                                case CmdCode.MSG_IN: {
                                        if (LonMessageReceived != null) {
                                            // Nine header bytes precede the payload, whose length
                                            // is byte 8, so a 4-byte payload needs a frame of at
                                            // least 13 bytes.
                                            if ((length < 9) || (9 + in_buffer[8] > length))
                                                break;
                                            LonMsgIn msg = new LonMsgIn();
                                            msg.Code = in_buffer[2];
                                            // Byte 3 is cast straight to LonServiceType, so a
                                            // value outside 0 to 3 yields an undeclared enum value
                                            // and raises no error.
                                            msg.Service = (LonServiceType)in_buffer[3];
                                            msg.Authenticated = (in_buffer[4] != 0);
                                            msg.Domain = in_buffer[5];
                                            msg.Subnet = in_buffer[6];
                                            msg.Node = in_buffer[7];
                                            msg.Data = new byte[in_buffer[8]];
                                            for (int i = 0; i < in_buffer[8]; i++)
                                                msg.Data[i] = in_buffer[9 + i];

                                            LonMessageReceived(msg);
                                        }
                                        break;
                                    }
                                default: {
                                        // Unknown codes are logged but still consumed by their
                                        // length byte, so parsing goes on with any frame behind
                                        // them.
                                        OEConsole.WriteLine(string.Format("Lon Driver - Unknow command recived (Cmd Code = {0})", in_buffer[0]));
                                        SysLog.Write(SysLog.LogType.Error, LonSerialDriver.MODULE_NAME, string.Format("Lon Driver - Unknow command recived (Cmd Code = {0})", in_buffer[0]));
                                        break;
                                    }

                            }

                            // Move extra data down
                            if (total_read == length) // If length read is same as length of packet, then no extras
                                break;

                            // Reached only when the batch holds more than this frame. The leftover
                            // total_read - length bytes move to the front so the next pass parses
                            // them from index 0, and the hex dump of them goes to DebugLine.
                            for (int i = 0; i < total_read - length; i++)
                                in_buffer[i] = in_buffer[i + length];
                            total_read -= length;
                            string display_string = "";
                            for (int i = 0; i < total_read; i++)
                                display_string += string.Format("{0:x2} ", in_buffer[i]);

                            OEConsole.DebugLine(string.Format("Lon Driver - More packets : {0}", display_string));
                        }
                        else {
                            // An incomplete frame with buffer space left waits 5 ms and, if bytes
                            // are pending, appends them and re-checks the same frame. For example,
                            // a 20-byte frame with 12 bytes in hand is accepted once 8 more
                            // arrive.
                            if (total_read < BUFFER_SIZE) {
                                Thread.Sleep(5);
                                if (com.BytesToRead > 0) {
                                    total_read += com.Read(in_buffer, total_read, BUFFER_SIZE - total_read);
                                    continue;
                                }
                            }
                            // Reached when no more bytes are pending or the buffer is full. The
                            // partial data is logged and the batch is abandoned, because the next
                            // outer pass restarts at offset 0. A length byte of 0 or 1 never
                            // passes the check, so such data also ends up here.
                            OEConsole.WriteLine(string.Format("Lon Driver - Length error:  Expected = {0}, Received {1}", in_buffer[1], total_read));
                            SysLog.Write(SysLog.LogType.Error, LonSerialDriver.MODULE_NAME, string.Format("Length error. Expected = {0}, Received {1}", in_buffer[1], total_read));
                            string display_string = "";
                            for (int i = 0; i < total_read; i++)
                                display_string += string.Format("{0:x2} ", in_buffer[i]);

                            OEConsole.WriteLine(display_string);
                            break;
                        }
                    }
                }
                catch {
					// Closing the port in Shutdown makes the blocking Read throw. With stopRead
					// set the loop ends; any other error drops the current batch and reading
					// resumes.
					if (stopRead) {
						break;
					}
                }
            }

            // Cleared last, so IsShutDown turns true only after this thread has left its loop.
            readTaskRunning = false;
        }
        /// <summary>
        /// Sleeps on writeEvent and, after each wakeup, sends every queued frame in order before
        /// waiting again. A wakeup with stopWrite set ends both loops, and the task then disposes
        /// writeEvent.
        /// </summary>
        private void WriteTask() {
            writeTaskRunning = true;
            while (!stopWrite) {
                try {
                    while (writeEvent.WaitOne()) {
                        if (stopWrite)
                            break;

                        // Count is read outside the lock, but only this thread removes items, so a
                        // non-zero count still holds once the lock is taken.
                        while (LonCmdList.Count > 0) {
                            LonCommand cmd;
                            // Only the removal is locked; the write and its delays run unlocked,
                            // so producers are not held up while a frame is sent.
                            lock (LonCmdList.SyncRoot) {
                                cmd = (LonCommand)LonCmdList[0];
                                LonCmdList.RemoveAt(0);
                            }

                            // When the port is closed, the frame is still removed but not written.
                            if (com.IsOpen) {
                                // Each frame is bracketed by HW.LON_SetRTS(true) and
                                // HW.LON_SetRTS(false). Between them, HW.LON_GetCTS is polled up
                                // to ten times, 1 ms apart. The frame is written on the first true
                                // result and dropped after the tenth false one.
                                HW.LON_SetRTS(true);
                                int tries = 0;
                                while (true) {
                                    if (HW.LON_GetCTS()) {
                                        com.Write(cmd.Data, 0, cmd.Data.Length);
                                        break;
                                    }

                                    tries++;
                                    if (tries >= 10)
                                        break;
									Thread.Sleep(1);
                                }
                                HW.LON_SetRTS(false);
								// A 25 ms pause follows every frame, whether written or not, so a
								// queue of 40 frames takes at least one second to drain.
								Thread.Sleep(25);
                            }
                        }
                    }
                }
                catch {
					// Exceptions from the write path are swallowed. Unless the task is stopping,
					// it waits for the next signal, and any frames still queued are sent on that
					// wakeup.
					if (stopWrite) {
						break;
					}
                }
            }
            // Disposed once this thread no longer waits on it. A later Set from an enqueue method
            // or Shutdown throws inside their try blocks, so enqueue methods then return false.
            writeEvent.Dispose();
            writeTaskRunning = false;
        }
        #endregion
    }
}
