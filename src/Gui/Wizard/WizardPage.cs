using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Gui.Wizard
{
	/// <summary>
	/// One page of a Wizard.
	/// </summary>
	[Designer(typeof(WizardPageDesigner))]
	public class WizardPage : Panel
	{
		/// <summary>
		/// Raised when Next brings the wizard to this page.
		/// </summary>
		public event EventHandler ShowFromNext;

		internal void OnShowFromNext()
		{
			if (ShowFromNext != null)
			{
				ShowFromNext(this, EventArgs.Empty);
			}
		}
	}
}
