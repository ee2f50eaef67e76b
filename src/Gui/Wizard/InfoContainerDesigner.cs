/*
 * Design-time designer for a parent control that can host child controls and hides its
 * BackgroundImage property.
 */
#region


using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms.Design;

#endregion

namespace Gui.Wizard
{
	//InfoContainerDesigner class
	public class InfoContainerDesigner : ParentControlDesigner
	{
		#region Filtered properties of container.
		protected override void PreFilterProperties(IDictionary properties)
		{
			// The base filtering runs first, so the removal acts on the set it leaves.
			base.PreFilterProperties(properties);

			if (properties.Contains("BackgroundImage"))
				properties.Remove("BackgroundImage");

			
		}


        #endregion
    }
}
