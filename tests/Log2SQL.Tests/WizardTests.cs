/*
 * Drives a two-page Wizard on a shown Form by clicking its buttons, found by Name. Showing the
 * form loads the wizard, which shows page 0 with Back off. Next then shows page 1 and reads
 * Finish, and Back returns to page 0.
 */
using System.Windows.Forms;
using Gui.Wizard;
using Xunit;

namespace Log2SQL.Tests
{
    public class WizardTests
    {
        [Fact]
        public void NextAndBackMoveBetweenPages()
        {
            Form form = new Form();
            Wizard wizard = new Wizard();
            WizardPage[] pages = { new WizardPage(), new WizardPage() };
            wizard.Pages.AddRange(pages);
            wizard.Controls.AddRange(pages);
            form.Controls.Add(wizard);
            form.Show();
            Button next = (Button)wizard.Controls.Find("buttonNext", true)[0];
            Button back = (Button)wizard.Controls.Find("buttonBack", true)[0];

            Assert.True(pages[0].Visible);
            Assert.False(back.Enabled);
            next.PerformClick();
            Assert.True(pages[1].Visible);
            Assert.False(pages[0].Visible);
            Assert.Equal("Finish", next.Text);
            back.PerformClick();
            Assert.True(pages[0].Visible);
            Assert.False(back.Enabled);
            form.Close();
        }
    }
}
