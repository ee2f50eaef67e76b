/*
 * Builds a design-time form with a DesignSurface, then puts on it a Wizard with two WizardPages
 * and an InfoContainer. Every verb of the first page's designer is invoked in turn. The names of
 * the pages still in Pages are listed. The last line tells whether BackgroundImage is still among
 * the sited InfoContainer's properties.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Gui.Wizard;

namespace DesignerHost
{
    /// <summary>
    /// Does the part of a forms designer for the Gui.Wizard designers: Remove Page and the
    /// properties that InfoContainerDesigner hides.
    /// </summary>
    class Program
    {
        static void Main()
        {
            DesignSurface surface = new DesignSurface(typeof(Form));
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            Form form = (Form)host.RootComponent;
            Wizard wizard = (Wizard)host.CreateComponent(typeof(Wizard), "wizard");
            form.Controls.Add(wizard);
            for (int i = 1; i <= 2; i++)
            {
                // CreateComponent sites each component under the given name, and page.Site.Name
                // prints that name at the end.
                WizardPage page = (WizardPage)host.CreateComponent(typeof(WizardPage), "page" + i);
                wizard.Pages.Add(page);
                wizard.Controls.Add(page);
            }
            InfoContainer infoContainer = (InfoContainer)host.CreateComponent(typeof(InfoContainer), "infoContainer");
            form.Controls.Add(infoContainer);

            foreach (DesignerVerb verb in host.GetDesigner(wizard.Pages[0]).Verbs)
            {
                Console.WriteLine("Verb of page1: " + verb.Text);
                verb.Invoke();
            }
            foreach (WizardPage page in wizard.Pages)
            {
                Console.WriteLine("Page left: " + page.Site.Name);
            }
            Console.WriteLine("BackgroundImage among InfoContainer's properties: " + (TypeDescriptor.GetProperties(infoContainer)["BackgroundImage"] != null));
        }
    }
}
