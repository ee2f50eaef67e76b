/*
 * Checks, through a real DesignSurface, what the Gui.Wizard designers do with sited components. A
 * page removed with the Remove Page verb must leave Pages and the wizard's controls and lose its
 * site. A page outside a wizard must be disposed. A sited InfoContainer must not expose
 * BackgroundImage through TypeDescriptor.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Gui.Wizard;
using Xunit;

namespace Log2SQL.Tests
{
    public class DesignerTests
    {
        /// <summary>
        /// Invokes each verb whose text is Remove Page. If there is no such verb, nothing happens
        /// here, and the test's asserts fail instead.
        /// </summary>
        private static void RemovePage(IDesignerHost host, WizardPage page)
        {
            foreach (DesignerVerb verb in host.GetDesigner(page).Verbs)
            {
                if (verb.Text == "Remove Page")
                {
                    verb.Invoke();
                }
            }
        }

        [Fact]
        public void RemovePageTakesThePageOutOfItsWizard()
        {
            IDesignerHost host = (IDesignerHost)new DesignSurface(typeof(Form)).GetService(typeof(IDesignerHost));
            Wizard wizard = (Wizard)host.CreateComponent(typeof(Wizard));
            ((Form)host.RootComponent).Controls.Add(wizard);
            WizardPage page = (WizardPage)host.CreateComponent(typeof(WizardPage));
            wizard.Pages.Add(page);
            // The page goes into both Pages and Controls, as Wizard expects of each page, so the
            // asserts can see the verb take it out of both.
            wizard.Controls.Add(page);

            RemovePage(host, page);

            Assert.Empty(wizard.Pages);
            Assert.False(wizard.Controls.Contains(page));
            Assert.Null(page.Site);
        }

        [Fact]
        public void RemovePageOutsideAWizardDisposesThePage()
        {
            IDesignerHost host = (IDesignerHost)new DesignSurface(typeof(Form)).GetService(typeof(IDesignerHost));
            WizardPage page = (WizardPage)host.CreateComponent(typeof(WizardPage));
            ((Form)host.RootComponent).Controls.Add(page);

            RemovePage(host, page);

            Assert.True(page.IsDisposed);
        }

        [Fact]
        public void SitedInfoContainerHidesBackgroundImage()
        {
            IDesignerHost host = (IDesignerHost)new DesignSurface(typeof(Form)).GetService(typeof(IDesignerHost));
            InfoContainer infoContainer = (InfoContainer)host.CreateComponent(typeof(InfoContainer));

            Assert.Null(TypeDescriptor.GetProperties(infoContainer)["BackgroundImage"]);
        }
    }
}
