using System.Windows.Forms;
using System.Reflection;

namespace Melmevan.Forms
{
	public abstract class AbstractHelper
	{
		/// <summary>
		/// ControlにHelpIdが設定されているか調べる
		/// </summary>
		public static int FindHelpId(Control control, bool searchUp = true) {
			if (control == null) { return -1; }

			// Walks from the control up through its parents. A null control gives -1; any other
			// control gives 0 when no level has a HelpId property.
			int id = FindFirstUpHelpId(control);
			if (id != -1) { return id; }

			return -1;
		}

		protected static int FindFirstUpHelpId(Control ctrl) {
			// Stops at the first control that has a HelpId property, so a non-int value there ends
			// the search with 0. A property value of -1 is skipped and the search moves up.
			for (Control wkCtrl = ctrl; wkCtrl != null; wkCtrl = wkCtrl.Parent) {
				int id = GetHelpId(wkCtrl);
				if (id != -1) { return id; }
			}
			return 0;
		}

		/// <summary>指定コントロールのHelpIdを取得する</summary>
		public static int GetHelpId(Control wkCtrl) {
			// Looks up the property by name on the control's runtime type. A null control or a
			// missing property gives -1.
			PropertyInfo helpIdProp = wkCtrl?.GetType().GetProperty(HelpIdPropertyName);
			if (helpIdProp == null) {
				return -1;
			}
			object helpIdObj = helpIdProp.GetValue(wkCtrl);
			// A null or non-int value returns 0, which still counts as found upstream.
			if (!(helpIdObj is int)) {
				return 0;
			}
			return (int)helpIdObj;
		}
		public static readonly string HelpIdPropertyName = "HelpId";

		#region ### Properties - Public ###

		public string Filename { get; protected set; }

		#endregion/////////////////////////////////////////////////
		#region ### Constructors ###

		public AbstractHelper(string filename) {
			this.Filename = filename;
		}

		#endregion/////////////////////////////////////////////////
		public abstract void Show(Control control);
	}
}
