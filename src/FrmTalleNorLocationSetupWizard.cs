/*
 * Shows the setup wizard for locations, passing SetupType.Location to the shared base wizard.
 */
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace tallenor
{
	public class FrmTalleNorLocationSetupWizard : FrmTalleNorSetupWizard
	{
		public FrmTalleNorLocationSetupWizard(TalleNorForm parent)
			: base(parent, FrmTalleNorSetupWizard.SetupType.Location)
		{

		}
	}
}
