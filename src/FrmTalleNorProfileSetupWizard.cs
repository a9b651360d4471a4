/*
 * Profile setup wizard: the base setup wizard constructed with SetupType.Profile and a parent.
 */
using System.Windows.Forms;
using Microsoft.WindowsMobile.Status;

namespace tallenor
{
  public class FrmTalleNorProfileSetupWizard: FrmTalleNorSetupWizard
  {
    public FrmTalleNorProfileSetupWizard(TalleNorForm parent) : base(parent, SetupType.Profile) {
    }
  }
}
