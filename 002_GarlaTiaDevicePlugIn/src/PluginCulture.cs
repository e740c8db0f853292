using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;

namespace GarlaTia.DevicePlugIn
{
	#region Classe PluginCulture
	/// <summary>
	/// Classe per la gestione delle risorse del plugin.
	/// </summary>
	public partial class PluginCulture
	{
		#region Costanti
		/// <summary>
		/// Base name of the embedded string resources. If it does not match the resource name in
		/// the assembly, every lookup throws and GetString returns the caller's default.
		/// </summary>
		private const string LANGUAGE_RESOURCES = "GarlaTia.DevicePlugIn.LanguageRes.Strings";

		/// <summary>
		/// Codes accepted by SetLanguage; any other value selects Italian.
		/// </summary>
		public const int IT = 0;
		public const int EN = 1;
		public const int DE = 2;
		#endregion

		#region Statici
		private static ResourceManager m_rm;
		private static System.Collections.Generic.Dictionary<String, String[]> m_texts = new System.Collections.Generic.Dictionary<String, String[]>( );
		#endregion

		#region Metodi Statici Pubblici
		/// <summary>
		/// Inizializza il manager delle risorse per la traduzione.
		/// Può essere chiamato più volte purchè dopo ogni modifica ad un parametro di traduzione (lingua, implementazione sostituita, ecc...)
		/// </summary>
		public static void Initialize( )
		{
			// Until this runs, m_rm is null, the lookup throws, and GetString always returns the
			// default string.
			m_rm = new ResourceManager( LANGUAGE_RESOURCES, Assembly.GetExecutingAssembly( ) );
		}

		/// <summary>
		/// Imposta la lingua corrente. Senza reinizializzare il gestore delle risorse e' inefficace.
		/// </summary>
		/// <param name="lang_id">Codice numerico di uno dei linguaggi supportati.</param>
		public static void SetLanguage( int lang_id )
		{
			// Changes only the calling thread's UI culture. ResourceManager.GetString without a
			// culture argument reads CurrentUICulture, so lookups from other threads keep their
			// own language.
			switch( lang_id )
			{
			case IT:
				Thread.CurrentThread.CurrentUICulture = new CultureInfo( "it" );
				break;
			case EN:
				Thread.CurrentThread.CurrentUICulture = new CultureInfo( "en" );
				break;
			case DE:
				Thread.CurrentThread.CurrentUICulture = new CultureInfo( "de" );
				break;
			default:
				Thread.CurrentThread.CurrentUICulture = new CultureInfo( "it" );
				break;
			}
		}

		/// <summary>
		/// Restituisce la stringa tradotta dalla risorsa corrispondente a 'key'
		/// Se la chiave non viene trovata la def_str verra' restituita
		/// </summary>
		/// <param name="key">Chiave all'interno del file di risorse</param>
		/// <param name="def_str">La stringa da restituire nel caso non venga trovata la chiave.</param>
		/// <returns>La stringa relativa alla chiave, se viene trovata, altrimenti 'def_str'</returns>
		public static String GetString( String key, String def_str )
		{
			lock( m_texts )
			{
				// A caller that hands back the text last returned for the key (a control translated
				// again) gets the lookup with the text it gave before, so that a language without the
				// entry shows the code's own text again.
				String[] texts;
				if( !m_texts.TryGetValue( key, out texts ) )
				{
					m_texts[ key ] = texts = new String[ 2 ];
				}
				if( def_str != texts[ 1 ] )
				{
					texts[ 0 ] = def_str;
				}
				return texts[ 1 ] = Lookup( key, texts[ 0 ] );
			}
		}

		private static String Lookup( String key, String def_str )
		{
			String str;

			try
			{
				// A missing entry and an empty entry both count as untranslated, so an empty
				// resource value never blanks a caption.
				if( ( str = m_rm.GetString( key ) ) == null || str == "" )
				{
					throw new MissingManifestResourceException( key );
				}

				return str;
			}
			catch( Exception )
			{
				try
				{
					// The "Shared" entry is tried when the first lookup throws or finds no
					// value. The first token is replaced: "FMain.btnOk" becomes
					// "Shared.btnOk" and "FMain.menu.item" becomes "Shared.menu.item". A key
					// without a dot gets no fallback.
					String[] tokens = key.Split( '.' );
					if( tokens.Length > 1 )
					{
						key = "Shared";
						for( int i = 1; i < tokens.Length; i++ )
						{
							key += ( "." + tokens[ i ] );
						}

						if( ( str = m_rm.GetString( key ) ) != null && str != "" )
						{
							return str;
						}
					}

					return def_str;
				}
				catch( Exception )
				{
					return def_str;
				}
			}
		}

		/// <summary>
		/// Traduce il testo di un controllo; questo verifica se esiste una traduzione nel tipo di risorsa associata con
		/// il nome del form nel quale risiede il controllo e una chiave nella forma 
		/// "NomeForm.NomeControllo", se esiste effettua la traduzione
		/// </summary>
		/// <param name="ctrl">Il controllo da traducere</param>
		public static void Translate( Control ctrl )
		{
			try
			{
				// TopLevelControl is null for a control not yet placed on a form. The resulting
				// exception is swallowed and the text is left unchanged.
				ctrl.Text = GetString( ctrl.TopLevelControl.Name + "." + ctrl.Name, ctrl.Text );
			}
			catch( Exception )
			{
			}
		}

		/// <summary>
		/// Traduce il testo di un form e chiama la Translate(...) per i singoli controlli
		/// </summary>
		/// <param name="form">Il form da traduire</param>
		public static void Translate( Form form )
		{
			form.Text = GetString( form.Name + "." + form.Name, form.Text );
			TranslateControls( form, form.Controls );
		}

		/// <summary>
		/// Traduce un menù contestuale; per ogni voce di menù effettua la ricerca del rispettivo valore in maniera analoga alla Translate(...)
		/// </summary>
		/// <param name="form">Il form contenente il controllo</param>
		/// <param name="menu">Il menù da tradurre, può essere nullo ma genererà degli errori non gestiti</param>
		public static void TranslateMenu( Form form, ContextMenuStrip menu )
		{
			// Every item, including separators and other item types, is looked up by name.
			foreach( ToolStripItem mi in menu.Items )
			{
				mi.Text = GetString( form.Name + "." + menu.Name + "." + mi.Name, mi.Text );
			}
		}

		/// <summary>
		/// Traduce un ribbon control; per ogni voce di menù effettua la ricerca del rispettivo valore in maniera analoga alla Translate(...)
		/// </summary>
		/// <param name="form">Il form contenente il controllo</param>
		/// <param name="menu">Il ribbon control da tradurre, può essere nullo ma genererà degli errori non gestiti</param>
		public static void TranslateMenu( Form form, RibbonControl menu )
		{
			// Items, pages and groups all use the prefix "Form.Ribbon.", so their names must not
			// overlap.
			foreach( BarItem bi in menu.Items )
			{
				bi.Caption = GetString( form.Name + "." + menu.Name + "." + bi.Name, bi.Caption );
			}

			foreach( RibbonPage rp in menu.Pages )
			{
				rp.Text = GetString( form.Name + "." + menu.Name + "." + rp.Name, rp.Text );

				foreach( RibbonPageGroup rpg in rp.Groups )
				{
					rpg.Text = GetString( form.Name + "." + menu.Name + "." + rpg.Name, rpg.Text );
				}
			}
		}

		/// <summary>
		/// Traduce un barmanger; per ogni voce di menù effettua la ricerca del rispettivo valore in maniera analoga alla Translate(...)
		/// </summary>
		/// <param name="form">Il form contenente il controllo</param>
		/// <param name="bar">Il barmanger da tradurre, può essere nullo ma genererà degli errori non gestiti</param>
		public static void TranslateMenu( Form form, BarManager bar )
		{
			foreach( BarItem bi in bar.Items )
			{
				// Unlike the other menus, this key leaves out the manager's name: "Form.Item".
				bi.Caption = GetString( form.Name + "." + bi.Name, bi.Caption );
			}
		}

		/// <summary>
		/// Traduce una grid view; per ogni voce di colonna effettua la ricerca del rispettivo valore in maniera analoga alla Translate(...)
		/// </summary>
		/// <param name="form">Il form contenente il controllo</param>
		/// <param name="grid">Il controllo da tradurre, può essere nullo ma genererà degli errori non gestiti</param>
		public static void TranslateGridView( Form form, GridView grid )
		{
			foreach( GridColumn gc in grid.Columns )
			{
				// The key uses the column's FieldName, not its Name.
				gc.Caption = GetString( form.Name + "." + grid.Name + "." + gc.FieldName, gc.Caption );
			}
		}

		/// <summary>
		/// Traduce una vertical grid control; per ogni voce di riga effettua la ricerca del rispettivo valore in maniera analoga alla Translate(...)
		/// </summary>
		/// <param name="form">Il form contenente il controllo</param>
		/// <param name="grid">Il controllo da tradurre, può essere nullo ma genererà degli errori non gestiti</param>
		public static void TranslateVGridControl( Form form, VGridControl grid )
		{
			TranslateVGridRows( form, grid, grid.Rows );
		}

		/// <summary>
		/// Traduce le righe di una vertical grid control; per ogni voce di riga effettua la ricerca del 
		/// rispettivo valore in maniera analoga alla Translate(...)
		/// </summary>
		/// <param name="form">Il form contenente il controllo</param>
		/// <param name="grid">Il controllo da tradurre, può essere nullo ma genererà degli errori non gestiti</param>
		/// <param name="rows">Le righe da tradurre</param>
		public static void TranslateVGridRows( Form form, VGridControl grid, VGridRows rows )
		{
			// Child rows are translated recursively with the same "Form.Grid.Row" key, so row
			// names must be unique across all levels.
			foreach( BaseRow row in rows )
			{
				row.Properties.Caption = GetString( form.Name + "." + grid.Name + "." + row.Name, row.Properties.Caption );
				if( row.HasChildren )
				{
					TranslateVGridRows( form, grid, row.ChildRows );
				}
			}
		}

		/// <summary>
		/// Traduce una repository item combo box; per ogni voce di item della combo effettua la ricerca del rispettivo valore in maniera analoga alla Translate(...)
		/// </summary>
		/// <param name="form">Il form contenente il controllo</param>
		/// <param name="ri">Il repository item da tradurre, può essere nullo ma genererà degli errori non gestiti</param>
		public static void TranslateRepositoryItemComboBox( Form form, DevExpress.XtraEditors.Repository.RepositoryItemComboBox ri )
		{
			String RRIName = ri.Name;

			int ind;
			// The name is cut at the first underscore so that suffixed copies share entries:
			// "riMode_2" becomes "riMode". Items are keyed by position, e.g. "FMain.riMode.[0]",
			// and each one is replaced by a string.
			if( ( ind = RRIName.IndexOf( '_' ) ) >= 0 )
			{
				RRIName = RRIName.Remove( ind );
			}

			for( int i = 0; i < ri.Items.Count; i++ )
			{
				ri.Items[ i ] = GetString( String.Format( "{0}.{1}.[{2}]", form.Name, RRIName, i ), ri.Items[ i ].ToString( ) );
			}
		}
		#endregion

	}
	#endregion
}
