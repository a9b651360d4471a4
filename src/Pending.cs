// Throw-away declarations of the program's own classes and members that are still missing, so that the whole
// builds and the tests run (see ../shared/GUIDE.md). Each issue moves what it makes real out of this file; the
// program is not done while it exists. Nothing here is a resolved gap.
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace tallenor
{
	#region issue 4: start, main screen and the controls every screen is built from

	public class PendingSubForm : TalleNorSubForm
	{
		public override string HelpText { get { return ""; } }
		public override void InitializeContent() { }
	}

	#endregion

	#region issue 8: setup

	public class FrmTalleNorSetupWizard : TalleNorSubForm
	{
		public enum SetupType { Profile, Location }
		protected FrmTalleNorSetupWizard(TalleNorForm parent, SetupType type) { }
		public override string HelpText { get { return ""; } }
		public override void InitializeContent() { }
	}

	public class FrmTalleNorUpdate : PendingSubForm { public FrmTalleNorUpdate(TalleNorForm parent) { } }

	#endregion
}
