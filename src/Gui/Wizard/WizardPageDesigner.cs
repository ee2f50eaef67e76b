/*
 * Adds a design-time "Remove Page" verb to wizard pages. Its handler wraps the removal in one
 * designer transaction. A page inside a Wizard is taken out of that wizard's Pages and Controls
 * between change notifications on the wizard, then destroyed through the designer host. A page
 * with any other parent is only disposed.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Gui.Wizard
{
	public class WizardPageDesigner :ParentControlDesigner
	{
		public override DesignerVerbCollection Verbs 
		{
			get
			{
				DesignerVerbCollection verbs = new DesignerVerbCollection();
				verbs.Add(new DesignerVerb("Remove Page", new EventHandler(this.handleRemovePage)));
			    return verbs;
			}
		}

		private void handleRemovePage(object sender, EventArgs e)
		{
			WizardPage wizardPage = this.Control as WizardPage;
		
			IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
			IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			DesignerTransaction transaction = host.CreateTransaction("Remove Page");
		
			if(wizardPage.Parent is Wizard)
			{
				Wizard wizard = wizardPage.Parent as Wizard;
				// Notifying before and after the edit lets the designer record the wizard's
				// changed page list.
				changeService.OnComponentChanging(wizard, null);
				wizard.Pages.Remove(wizardPage);
				wizard.Controls.Remove(wizardPage);
				changeService.OnComponentChanged(wizard, null, null, null);
				host.DestroyComponent(wizardPage);
			}
			else
			{
				changeService.OnComponentChanging(wizardPage, null);
				wizardPage.Dispose();
				changeService.OnComponentChanged(wizardPage, null, null, null);
			}
			
			transaction.Commit();
		}
	}
}
