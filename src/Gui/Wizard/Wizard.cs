using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Gui.Wizard
{
	/// <summary>
	/// Shows its pages one at a time above Back, Next and Cancel buttons. Each page is both in
	/// Pages and among the wizard's own controls. On the last page Next reads Finish.
	/// </summary>
	public class Wizard : UserControl
	{
		private List<WizardPage> _pages = new List<WizardPage>();

		private int _pageIndex;

		private Button _buttonBack = new Button();

		private Button _buttonNext = new Button();

		/// <summary>
		/// Raised when Cancel is pressed.
		/// </summary>
		public event EventHandler Cancel;

		/// <summary>
		/// Raised when Finish is pressed on the last page.
		/// </summary>
		public event EventHandler Finish;

		public Wizard()
		{
			FlowLayoutPanel panelButtons = new FlowLayoutPanel();
			panelButtons.FlowDirection = FlowDirection.RightToLeft;
			panelButtons.Dock = DockStyle.Bottom;
			panelButtons.Height = 32;
			Button buttonCancel = new Button();
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Text = "Cancel";
			buttonCancel.Click += new EventHandler(buttonCancel_Click);
			_buttonNext.Name = "buttonNext";
			_buttonNext.Click += new EventHandler(buttonNext_Click);
			_buttonBack.Name = "buttonBack";
			_buttonBack.Text = "< Back";
			_buttonBack.Click += new EventHandler(buttonBack_Click);
			panelButtons.Controls.AddRange(new Control[] { buttonCancel, _buttonNext, _buttonBack });
			Controls.Add(panelButtons);
		}

		public List<WizardPage> Pages
		{
			get { return _pages; }
		}

		public bool BackEnabled
		{
			get { return _buttonBack.Enabled; }
			set { _buttonBack.Enabled = value; }
		}

		public bool NextEnabled
		{
			get { return _buttonNext.Enabled; }
			set { _buttonNext.Enabled = value; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (_pages.Count > 0)
			{
				ShowPage(0);
			}
		}

		private void ShowPage(int index)
		{
			_pageIndex = index;
			for (int i = 0; i < _pages.Count; i++)
			{
				_pages[i].Visible = i == index;
			}
			_pages[index].Dock = DockStyle.Fill;
			// the page goes to the front so that it is docked after the buttons and fills the rest
			_pages[index].BringToFront();
			_buttonBack.Enabled = index > 0;
			_buttonNext.Text = index == _pages.Count - 1 ? "Finish" : "Next >";
		}

		private void buttonBack_Click(object sender, EventArgs e)
		{
			ShowPage(_pageIndex - 1);
		}

		private void buttonNext_Click(object sender, EventArgs e)
		{
			if (_pageIndex == _pages.Count - 1)
			{
				if (Finish != null)
				{
					Finish(this, EventArgs.Empty);
				}
			}
			else
			{
				ShowPage(_pageIndex + 1);
				_pages[_pageIndex].OnShowFromNext();
			}
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			if (Cancel != null)
			{
				Cancel(this, EventArgs.Empty);
			}
		}
	}
}
