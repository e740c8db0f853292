/*
 * Holds configuration values taken from already parsed data rather than from device bytes, so
 * there is no length or raw buffer. Each class stores name, offset and object id through
 * Initialize, keeps one typed value set by LoadValues, and renders it with PrintFormattedValue.
 * The gate, digital input and digital output classes keep a nested struct whose defaults come from
 * Init in the constructor. LoadValues copies into that struct field by field. Value returns a
 * struct copy that still shares the array references, so element writes through it change the
 * stored configuration.
 */
using System;

namespace ZallaNex.Lonworks
{
	#region Xml Config Params 
	public abstract class XmlCP
	{
		protected string name;
		protected int offset;
		protected int lonmark_object;

		/// <summary>
		/// Same role as LonmarkCP.Initialize but without length or buffer; the (int) cast unboxes
		/// obj and throws if obj is null or not boxed as an int-compatible value.
		/// </summary>
		protected void Initialize(int cp_offset, Object obj, string cp_name)
		{
			name = cp_name;
			offset = cp_offset;
			lonmark_object = (int)obj;
		}
		public string Name { get { return name; } }
		public int CPOffset { get { return offset; } }
		public int LonMarkObj { get { return lonmark_object; } }
		public virtual string PrintFormattedValue() { return ""; }
	}
	#endregion

	#region XmlCP_String
	public class XmlCP_String : XmlCP
	{
		string m_value;
		public XmlCP_String(int offset, Object obj, string name)
		{
			Initialize(offset, obj, name);
			m_value = "";
		}

		public void LoadValues(string value)
		{
			m_value = value;
		}
		public override string PrintFormattedValue()
		{
			// An empty string prints as <empty>; a null passed to LoadValues is not equal to ""
			// and prints as nothing after the equals sign.
			return string.Format("{0} = {1}", name, (m_value == "") ? "<empty>" : m_value);
		}
		public string Value { get { return m_value; } }
	}
	#endregion
	#region XmlCP_SCPTNVLength
	public class XmlCP_NVLength : XmlCP
	{
		uint m_value;
		public XmlCP_NVLength(int offset, Object obj, string name)
		{
			Initialize(offset, obj, name);
			m_value = 0;
		}
		public void LoadValues(uint value)
		{
			m_value = value;
		}
		public override string PrintFormattedValue()
		{
			return string.Format("{0} = {1}", name, m_value);
		}
		public uint Value { get { return m_value; } }
	}
	#endregion
	#region XmlCP_InstallDate
	public class XmlCP_InstallDate : XmlCP
	{
		DateTime m_value;
		public XmlCP_InstallDate(int offset, Object obj, string name)
		{
			Initialize(offset, obj, name);
			// Default that Date_Time returns until LoadValues is called.
			m_value = new DateTime(2002, 1, 1, 0, 0, 0);
		}
		public void LoadValues(DateTime value)
		{
			m_value = value;
		}
		public override string PrintFormattedValue()
		{
			// Fields print day-month-year, then hour:minute:second, with no zero padding, so
			// 9:05:00 prints as 9:5:0.
			return string.Format("{0} = {1}-{2}-{3}  {4}:{5}:{6}", name, m_value.Day, m_value.Month, m_value.Year, m_value.Hour, m_value.Minute, m_value.Second);
		}
		public DateTime Date_Time { get { return m_value; } }
	}
	#endregion
	#region XmlCP_MaxSendTime
	public class XmlCP_MaxSendTime : XmlCP
	{
		uint m_value;
		public XmlCP_MaxSendTime(int offset, Object obj, string name)
		{
			Initialize(offset, obj, name);
			m_value = 0;
		}
		public void LoadValues(uint value)
		{
			m_value = value;
		}
		public override string PrintFormattedValue()
		{
			return string.Format("{0} = {1}", name, m_value);
		}
		public uint Value { get { return m_value; } }
	}
	#endregion

	#region XmlCP_GateConfig
	public class XmlCP_GateConfig : XmlCP
	{
		/// <summary>
		/// Ten 100 ms ticks make one second.
		/// </summary>
		public const uint TICK_100mS = 10;   // 100 ms ticks per second
		ConfigStruct m_value;
		public ConfigStruct Value { get { return m_value; } }

		public XmlCP_GateConfig(int offset, Object obj, string name)
		{
			Initialize(offset, obj, name);
			m_value = new ConfigStruct();
			m_value.Init();
		}
		/// <summary>
		/// Copies into the struct made by Init instead of replacing it, so the two-element arrays
		/// allocated there are kept. value.ReaderFilter and value.ComCtrlReader must each hold at
		/// least two elements or the loop throws IndexOutOfRangeException, and extra elements are
		/// ignored.
		/// </summary>
		public void LoadValues(ConfigStruct value)
		{
			m_value.UseGateFb = value.UseGateFb;
			m_value.BadgePinWaitTime = value.BadgePinWaitTime;
			m_value.ExternalEvent = value.ExternalEvent;
			m_value.CommCtrlTimeout = value.CommCtrlTimeout;
			m_value.ComCtrlSecLock = value.ComCtrlSecLock;
			for (int i = 0; i < 2; i++)
			{
				m_value.ReaderFilter[i] = value.ReaderFilter[i];
				m_value.ComCtrlReader[i] = value.ComCtrlReader[i];
			}
			m_value.NoTransitAlmDuration = value.NoTransitAlmDuration;
			m_value.SilentAlmDuration = value.SilentAlmDuration;
			m_value.PreAlarmOn = value.PreAlarmOn;
			m_value.PreAlarmOff = value.PreAlarmOff;
		}
		/// <summary>
		/// Prints one field per line, array entries by index; unlike the other multi-line printers
		/// here, the last line also ends with the separator.
		/// </summary>
		public override string PrintFormattedValue()
		{
			string result = string.Format("{0} =\n\r", name);
			result += string.Format("  UseGateFb : {0}\n\r", m_value.UseGateFb);
			for (int k = 0; k < 2; k++)
			{
				result += string.Format("  ReaderFilter[{0}] : {1}\n\r", k, m_value.ReaderFilter[k]);
			}
			result += string.Format("  BadgePinWaitTime : {0}\n\r", m_value.BadgePinWaitTime);
			result += string.Format("  ExternalEvent : {0}\n\r", m_value.ExternalEvent.ToString());
			result += string.Format("  CommCtrlTimeout : {0}\n\r", m_value.CommCtrlTimeout);

			for (int k = 0; k < 2; k++)
			{
				result += string.Format("  ComCtrlReader[{0}] : {1}\n\r", k, m_value.ComCtrlReader[k]);
			}
			result += string.Format("  ComCtrlSecLock : {0}\n\r", m_value.ComCtrlSecLock);
			result += string.Format("  NoTransitAlmDuration : {0}\n\r", m_value.NoTransitAlmDuration);
			result += string.Format("  SilentAlmDuration : {0}\n\r", m_value.SilentAlmDuration);
			result += string.Format("  PreAlarmOn : {0}\n\r", m_value.PreAlarmOn);
			result += string.Format("  PreAlarmOff : {0}\n\r", m_value.PreAlarmOff);
			return result;
		}

		public enum ExtEvent
		{
			EXT_EVT_NUL = 0,
			EXT_EVT_MEMORY = 1,
			EXT_EVT_FREE_ACCESS = 2,
			EXT_EVT_TBS_MAP = 3,
			EXT_EVT_IGNORE_GATE_FB = 4
		}

		/// <summary>
		/// Its arrays are references: a default struct has them null, so Init must run before use,
		/// and copies of the struct share the same ReaderFilter and ComCtrlReader arrays.
		/// </summary>
		public struct ConfigStruct
		{
			public bool UseGateFb;
			public uint[] ReaderFilter;
			public uint BadgePinWaitTime;
			public ExtEvent ExternalEvent;
			public uint CommCtrlTimeout;
			public bool[] ComCtrlReader;
			public bool ComCtrlSecLock;
			public uint NoTransitAlmDuration;
			public uint SilentAlmDuration;
			public uint PreAlarmOn;
			public uint PreAlarmOff;
			/// <summary>
			/// Defaults used until LoadValues: feedback off, wait time 50, memory event, both
			/// readers off, alarm durations 30, pre-alarm on and off 10.
			/// </summary>
			public void Init()
			{
				UseGateFb = false;
				ReaderFilter = new uint[2];
				BadgePinWaitTime = 50;
				ExternalEvent = ExtEvent.EXT_EVT_MEMORY;
				CommCtrlTimeout = 0;
				ComCtrlReader = new bool[2];
				ComCtrlSecLock = false;
				NoTransitAlmDuration = 30;
				SilentAlmDuration = 30;
				PreAlarmOn = 10;
				PreAlarmOff = 10;
			}
		}
	}
	#endregion
	#region XmlCP_DIConfig
	public class XmlCP_DIConfig : XmlCP
	{
		/// <summary>
		/// Length of UserOnValue and UserOffValue; Init allocates them with it, and the LoadValues
		/// and PrintFormattedValue loops walk that many entries.
		/// </summary>
		public const int USER_LEN = 4;
		ConfigStruct m_value;
		public ConfigStruct Value { get { return m_value; } }

		public XmlCP_DIConfig(int offset, Object obj, string name)
		{
			Initialize(offset, obj, name);
			m_value = new ConfigStruct();
			m_value.Init();
		}
		/// <summary>
		/// Same rule as the gate config: both user arrays in value need at least USER_LEN elements.
		/// Switch is a struct, so SwitchOnValue and SwitchOffValue are copied by value.
		/// </summary>
		public void LoadValues(ConfigStruct value)
		{
			m_value.Type = value.Type;
			m_value.OnDelay = value.OnDelay;
			m_value.OffDelay = value.OffDelay;
			m_value.SwitchFunction = value.SwitchFunction;
			m_value.SwitchOnValue = value.SwitchOnValue;
			m_value.SwitchOffValue = value.SwitchOffValue;
			m_value.UserFunction = value.UserFunction;
			for (int i = 0; i < USER_LEN; i++)
			{
				m_value.UserOnValue[i] = value.UserOnValue[i];
				m_value.UserOffValue[i] = value.UserOffValue[i];
			}
		}
		public override string PrintFormattedValue()
		{
			string result = string.Format("{0} =\n\r", name);
			result += string.Format("  Type           : {0}\n\r", m_value.Type.ToString());
			result += string.Format("  OnDelay        : {0}\n\r", m_value.OnDelay);
			result += string.Format("  OffDelay       : {0}\n\r", m_value.OffDelay);
			result += string.Format("  SwitchFunction : {0}\n\r", m_value.SwitchFunction);
			result += string.Format("  SwitchOnValue  : {0} {1}\n\r", m_value.SwitchOnValue.state.ToString(), m_value.SwitchOnValue.value);
			result += string.Format("  SwitchOffValue : {0} {1}\n\r", m_value.SwitchOffValue.state.ToString(), m_value.SwitchOffValue.value);
			result += string.Format("  User Function  : {0}\n\r", m_value.UserFunction);
			string temp = "";
			// Each user byte prints as lowercase two-digit hex followed by a space, e.g. 10 and
			// 255 give "0a ff ".
			for (int i = 0; i < USER_LEN; i++) temp += string.Format("{0:x2} ", m_value.UserOnValue[i]);
			result += string.Format("  UserOnValue    : {0}\n\r", temp);
			temp = "";
			for (int i = 0; i < USER_LEN; i++) temp += string.Format("{0:x2} ", m_value.UserOffValue[i]);
			result += string.Format("  UserOffValue   : {0}", temp);
			return result;
		}

		public enum DIType
		{
			DI_NORMALLY_OPEN = 0,
			DI_NORMALLY_CLOSED = 1,
			DI_NUL = 2
		}
		public enum DIFunction
		{
			DI_SWITCH = 0,
			DI_TOGGLE = 1,
			DI_TOGGLE_FB = 2,
			DI_DISABLED = 3
		}
		/// <summary>
		/// Pairs a switch state with a level; Init sets the on value to SW_ON with 100 and the off
		/// value to SW_OFF with 0.
		/// </summary>
		public struct Switch
		{
			public SNVT_switch.SwState state;
			public decimal value;
		}
		public struct ConfigStruct
		{
			public DIType Type;
			public uint OnDelay;
			public uint OffDelay;
			public DIFunction SwitchFunction;
			public Switch SwitchOnValue;
			public Switch SwitchOffValue;
			public DIFunction UserFunction;
			public byte[] UserOnValue;
			public byte[] UserOffValue;
			public void Init()
			{
				Type = DIType.DI_NORMALLY_OPEN;
				OnDelay = 0;
				OffDelay = 0;
				SwitchFunction = DIFunction.DI_SWITCH;
				SwitchOnValue.state = SNVT_switch.SwState.SW_ON;
				SwitchOnValue.value = 100;
				SwitchOffValue.state = SNVT_switch.SwState.SW_OFF;
				SwitchOffValue.value = 0;
				UserFunction = DIFunction.DI_SWITCH;
				UserOnValue = new byte[USER_LEN];
				UserOffValue = new byte[USER_LEN];
			}
		}
	}
	#endregion
	#region XmlCP_DOConfig
	public class XmlCP_DOConfig : XmlCP
	{
		ConfigStruct m_value;
		public ConfigStruct Value { get { return m_value; } }

		public XmlCP_DOConfig(int offset, Object obj, string name)
		{
			Initialize(offset, obj, name);
			m_value = new ConfigStruct();
			m_value.Init();
		}
		/// <summary>
		/// This struct has no arrays, so all five fields are copied directly and no length
		/// precondition applies.
		/// </summary>
		public void LoadValues(ConfigStruct value)
		{
			m_value.DefaultState = value.DefaultState;
			m_value.OnDelay = value.OnDelay;
			m_value.OffDelay = value.OffDelay;
			m_value.ReturnOnDelay = value.ReturnOnDelay;
			m_value.ReturnOffDelay = value.ReturnOffDelay;
		}
		public override string PrintFormattedValue()
		{
			string result = string.Format("{0} =\n\r", name);
			result += string.Format("  Default state   : {0}\n\r", m_value.DefaultState.ToString());
			result += string.Format("  OnDelay         : {0}\n\r", m_value.OnDelay);
			result += string.Format("  OffDelay        : {0}\n\r", m_value.OffDelay);
			result += string.Format("  ReturnOnDelay   : {0}\n\r", m_value.ReturnOnDelay);
			result += string.Format("  ReturnOffDelay  : {0}", m_value.ReturnOffDelay);
			return result;
		}
		public enum DOState
		{
			Off = 0,
			On = 1
		}
		/// <summary>
		/// Init starts with the output off and all four delays at 0.
		/// </summary>
		public struct ConfigStruct
		{
			public DOState DefaultState;
			public uint OnDelay;
			public uint OffDelay;
			public uint ReturnOnDelay;
			public uint ReturnOffDelay;
			public void Init()
			{
				DefaultState = DOState.Off;
				OnDelay = 0;
				OffDelay = 0;
				ReturnOnDelay = 0;
				ReturnOffDelay = 0;
			}
		}
	}
	#endregion
}
