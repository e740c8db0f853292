using System;
using System.Windows.Forms;

namespace GarlaTia.DevicePlugIn
{
	public partial class PluginCulture
	{
		/// <summary>
		/// Traduce i controlli di un form e quelli che contengono, con la chiave "NomeForm.NomeControllo";
		/// i controlli senza traduzione mantengono il loro testo
		/// </summary>
		/// <param name="form">Il form che contiene i controlli</param>
		/// <param name="controls">I controlli da tradurre</param>
		public static void TranslateControls( Form form, Control.ControlCollection controls )
		{
			foreach( Control ctrl in controls )
			{
				ctrl.Text = GetString( form.Name + "." + ctrl.Name, ctrl.Text );
				TranslateControls( form, ctrl.Controls );
			}
		}
	}
}
