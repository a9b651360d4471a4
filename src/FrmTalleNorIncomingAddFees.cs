/*
 * Incoming-direction variant of the fees form; it only fixes Direction to directionIn.
 */
namespace tallenor
{
	public class FrmTalleNorIncomingAddFees : tallenor.FrmTalleNorInOutAddFees
	{
		#region Form code
		public FrmTalleNorIncomingAddFees(TalleNorForm parent)
			: base(parent, LogDirectionType.directionIn)
		{
		}
		#endregion
	}
}
