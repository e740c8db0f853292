/*
 * Represents an object status report as a 6-byte network variable: a 16-bit object id sent high
 * byte first, three bytes of one-bit status flags and a final reserved byte. Each boolean field
 * maps to a single bit, most significant bit first within its byte. Serialize and Deserialize
 * apply the same bit table in opposite directions, so moving a flag to another bit means editing
 * both methods together. The properties are plain accessors, and nothing reaches the buffer until
 * Serialize is called.
 */
using System;

namespace ZallaNex.Lonworks
{
    public class SNVT_obj_status : NetworkVariable
    {
        /// <summary>
        /// Two bytes of object id, three flag bytes and one reserved byte.
        /// </summary>
        private const int SNVT_LEN = 6;

        /// <summary>
        /// The object id is sent as bytes 0 and 1, high byte first.
        /// </summary>
        private UInt16 m_object_id;
        /// <summary>
        /// These eight flags occupy byte 2, from bit 0x80 (InvalidId) down to 0x01
        /// (FeedbackFailure).
        /// </summary>
        private Boolean m_invalid_id;
        private Boolean m_invalid_request;
        private Boolean m_disabled;
        private Boolean m_out_of_limits;
        private Boolean m_open_circuit;
        private Boolean m_out_of_service;
        private Boolean m_mechanical_fault;
        private Boolean m_feedback_failure;
        /// <summary>
        /// These eight flags occupy byte 3, from 0x80 (OverRange) down to 0x01 (LockedOut).
        /// </summary>
        private Boolean m_over_range;
        private Boolean m_under_range;
        private Boolean m_electrical_fault;
        private Boolean m_unable_to_measure;
        private Boolean m_comm_failure;
        private Boolean m_fail_self_test;
        private Boolean m_self_test_in_progress;
        private Boolean m_locked_out;
        /// <summary>
        /// These eight booleans occupy byte 4, from 0x80 (ManualControl) down to 0x01 (Reserved1).
        /// </summary>
        private Boolean m_manual_control;
        private Boolean m_in_alarm;
        private Boolean m_in_override;
        private Boolean m_report_mask;
        private Boolean m_programming_mode;
        private Boolean m_programming_fail;
        private Boolean m_alarm_notify_disabled;
        private Boolean m_reserved1;
        /// <summary>
        /// Copied whole as byte 5, with no bit interpretation.
        /// </summary>
        private byte m_reserved2;

        /// <summary>
        /// Plain accessors with no validation, so any combination of flags may be set.
        /// </summary>
        public UInt16 ObjectId
        {
            get { return m_object_id; }
            set { m_object_id = value; }
        }
        public Boolean InvalidId
        {
            get { return m_invalid_id; }
            set { m_invalid_id = value; }
        }
        public Boolean InvalidRequest
        {
            get { return m_invalid_request; }
            set { m_invalid_request = value; }
        }
        public Boolean Disabled
        {
            get { return m_disabled; }
            set { m_disabled = value; }
        }
        public Boolean OutOfLimits
        {
            get { return m_out_of_limits; }
            set { m_out_of_limits = value; }
        }
        public Boolean OpenCircuit
        {
            get { return m_open_circuit; }
            set { m_open_circuit = value; }
        }
        public Boolean OutOfService
        {
            get { return m_out_of_service; }
            set { m_out_of_service = value; }
        }
        public Boolean MechanicalFault
        {
            get { return m_mechanical_fault; }
            set { m_mechanical_fault = value; }
        }
        public Boolean FeedbackFailure
        {
            get { return m_feedback_failure; }
            set { m_feedback_failure = value; }
        }
        public Boolean OverRange
        {
            get { return m_over_range; }
            set { m_over_range = value; }
        }
        public Boolean UnderRange
        {
            get { return m_under_range; }
            set { m_under_range = value; }
        }
        public Boolean ElectricalFault
        {
            get { return m_electrical_fault; }
            set { m_electrical_fault = value; }
        }
        public Boolean UnableToMeasure
        {
            get { return m_unable_to_measure; }
            set { m_unable_to_measure = value; }
        }
        public Boolean CommFailure
        {
            get { return m_comm_failure; }
            set { m_comm_failure = value; }
        }
        public Boolean FailSelfTest
        {
            get { return m_fail_self_test; }
            set { m_fail_self_test = value; }
        }
        public Boolean SelfTestInProgress
        {
            get { return m_self_test_in_progress; }
            set { m_self_test_in_progress = value; }
        }
        public Boolean LockedOut
        {
            get { return m_locked_out; }
            set { m_locked_out = value; }
        }
        public Boolean ManualControl
        {
            get { return m_manual_control; }
            set { m_manual_control = value; }
        }
        public Boolean InAlarm
        {
            get { return m_in_alarm; }
            set { m_in_alarm = value; }
        }
        public Boolean InOverride
        {
            get { return m_in_override; }
            set { m_in_override = value; }
        }
        public Boolean ReportMask
        {
            get { return m_report_mask; }
            set { m_report_mask = value; }
        }
        public Boolean ProgrammingMode
        {
            get { return m_programming_mode; }
            set { m_programming_mode = value; }
        }
        public Boolean ProgrammingFail
        {
            get { return m_programming_fail; }
            set { m_programming_fail = value; }
        }
        public Boolean AlarmNotifyDisabled
        {
            get { return m_alarm_notify_disabled; }
            set { m_alarm_notify_disabled = value; }
        }
        public Boolean Reserved1
        {
            get { return m_reserved1; }
            set { m_reserved1 = value; }
        }
        public byte Reserved2
        {
            get { return m_reserved2; }
            set { m_reserved2 = value; }
        }

        /// <summary>
        /// Starts with every flag clear and the id at 0, so an immediate Serialize yields six zero
        /// bytes.
        /// </summary>
        public SNVT_obj_status(int index, int offset, Object obj, Direction dir, String name)
        {
            Initialize(index, offset, dir, SnvtType.SNVT_OBJ_STATUS, SNVT_LEN, obj, name);
            m_object_id = 0;
            m_invalid_id = false;
            m_invalid_request = false;
            m_disabled = false;
            m_out_of_limits = false;
            m_open_circuit = false;
            m_out_of_service = false;
            m_mechanical_fault = false;
            m_feedback_failure = false;
            m_over_range = false;
            m_under_range = false;
            m_electrical_fault = false;
            m_unable_to_measure = false;
            m_comm_failure = false;
            m_fail_self_test = false;
            m_self_test_in_progress = false;
            m_locked_out = false;
            m_manual_control = false;
            m_in_alarm = false;
            m_in_override = false;
            m_report_mask = false;
            m_programming_mode = false;
            m_programming_fail = false;
            m_alarm_notify_disabled = false;
            m_reserved1 = false;
            m_reserved2 = 0x00;
        }
        /// <summary>
        /// Builds the six bytes in the inherited ba_value buffer and returns that same buffer
        /// rather than a fresh array.
        /// </summary>
        public override byte[] Serialize()
        {
            // The object id goes high byte first; for example, id 0x0102 gives 0x01 then 0x02.
            ba_value[0] = (byte)(m_object_id >> 8 & 0xFF);
            ba_value[1] = (byte)(m_object_id & 0xFF);
            // Each flag byte is cleared before bits are ORed in, because the buffer still holds
            // the previously serialized or received values. With InvalidId and FeedbackFailure
            // set, byte 2 becomes 0x80 | 0x01 = 0x81.
            ba_value[2] = 0x00;
            if (m_invalid_id) ba_value[2] |= 0x80;
            if (m_invalid_request) ba_value[2] |= 0x40;
            if (m_disabled) ba_value[2] |= 0x20;
            if (m_out_of_limits) ba_value[2] |= 0x10;
            if (m_open_circuit) ba_value[2] |= 0x08;
            if (m_out_of_service) ba_value[2] |= 0x04;
            if (m_mechanical_fault) ba_value[2] |= 0x02;
            if (m_feedback_failure) ba_value[2] |= 0x01;
            // Byte 3 follows the same pattern: OverRange plus LockedOut gives 0x81, and
            // CommFailure alone gives 0x08.
            ba_value[3] = 0x00;
            if (m_over_range) ba_value[3] |= 0x80;
            if (m_under_range) ba_value[3] |= 0x40;
            if (m_electrical_fault) ba_value[3] |= 0x20;
            if (m_unable_to_measure) ba_value[3] |= 0x10;
            if (m_comm_failure) ba_value[3] |= 0x08;
            if (m_fail_self_test) ba_value[3] |= 0x04;
            if (m_self_test_in_progress) ba_value[3] |= 0x02;
            if (m_locked_out) ba_value[3] |= 0x01;
            // Byte 4 follows the same pattern: InAlarm plus ProgrammingMode gives 0x40 | 0x08 =
            // 0x48.
            ba_value[4] = 0x00;
            if (m_manual_control) ba_value[4] |= 0x80;
            if (m_in_alarm) ba_value[4] |= 0x40;
            if (m_in_override) ba_value[4] |= 0x20;
            if (m_report_mask) ba_value[4] |= 0x10;
            if (m_programming_mode) ba_value[4] |= 0x08;
            if (m_programming_fail) ba_value[4] |= 0x04;
            if (m_alarm_notify_disabled) ba_value[4] |= 0x02;
            if (m_reserved1) ba_value[4] |= 0x01;
            // The reserved byte passes through unchanged.
            ba_value[5] = m_reserved2;

            return ba_value;
        }
        /// <summary>
        /// Decodes the layout written by Serialize, with each bit in the same position, so flags
        /// set before Serialize come back in the same fields.
        /// </summary>
        public override Boolean Deserialize(byte[] buf, int len)
        {
            // On a failed base check, every field keeps its previous value.
            if (!base.Deserialize(buf, len))
                return false;
            // The object id is taken from buf, high byte first, so 0x01, 0x02 gives 258.
            m_object_id = (ushort)(buf[0] * 256 + buf[1]);
            // The flag bytes are read from the inherited ba_value buffer rather than from buf, so
            // they reflect whatever base.Deserialize left there. Convert.ToBoolean turns any
            // nonzero masked value into true.
            m_invalid_id = Convert.ToBoolean(ba_value[2] & 0x80);
            m_invalid_request = Convert.ToBoolean(ba_value[2] & 0x40);
            m_disabled = Convert.ToBoolean(ba_value[2] & 0x20);
            m_out_of_limits = Convert.ToBoolean(ba_value[2] & 0x10);
            m_open_circuit = Convert.ToBoolean(ba_value[2] & 0x08);
            m_out_of_service = Convert.ToBoolean(ba_value[2] & 0x04);
            m_mechanical_fault = Convert.ToBoolean(ba_value[2] & 0x02);
            m_feedback_failure = Convert.ToBoolean(ba_value[2] & 0x01);
            // Byte 3 flags: for example, 0x81 sets OverRange and LockedOut and clears the other
            // six.
            m_over_range = Convert.ToBoolean(ba_value[3] & 0x80);
            m_under_range = Convert.ToBoolean(ba_value[3] & 0x40);
            m_electrical_fault = Convert.ToBoolean(ba_value[3] & 0x20);
            m_unable_to_measure = Convert.ToBoolean(ba_value[3] & 0x10);
            m_comm_failure = Convert.ToBoolean(ba_value[3] & 0x08);
            m_fail_self_test = Convert.ToBoolean(ba_value[3] & 0x04);
            m_self_test_in_progress = Convert.ToBoolean(ba_value[3] & 0x02);
            m_locked_out = Convert.ToBoolean(ba_value[3] & 0x01);
            // Byte 4 flags: for example, 0x48 sets InAlarm and ProgrammingMode only.
            m_manual_control = Convert.ToBoolean(ba_value[4] & 0x80);
            m_in_alarm = Convert.ToBoolean(ba_value[4] & 0x40);
            m_in_override = Convert.ToBoolean(ba_value[4] & 0x20);
            m_report_mask = Convert.ToBoolean(ba_value[4] & 0x10);
            m_programming_mode = Convert.ToBoolean(ba_value[4] & 0x08);
            m_programming_fail = Convert.ToBoolean(ba_value[4] & 0x04);
            m_alarm_notify_disabled = Convert.ToBoolean(ba_value[4] & 0x02);
            m_reserved1 = Convert.ToBoolean(ba_value[4] & 0x01);
            // The reserved byte is kept as is, so a later Serialize returns it unchanged.
            m_reserved2 = ba_value[5];

            return true;
        }
    }
}
