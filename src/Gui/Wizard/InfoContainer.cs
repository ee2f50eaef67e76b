using System.ComponentModel;
using System.Windows.Forms;

namespace Gui.Wizard
{
	/// <summary>
	/// A plain container for the text of a page.
	/// </summary>
	[Designer(typeof(InfoContainerDesigner))]
	public class InfoContainer : Panel
	{
	}
}
