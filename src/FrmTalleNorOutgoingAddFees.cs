/*
 * Sets the shared add-fees form to outgoing by passing LogDirectionType.directionOut to its base
 * constructor.
 */
namespace tallenor
{
	using System.Windows.Forms;

	public class FrmTalleNorOutgoingAddFees : FrmTalleNorInOutAddFees
	{
		public FrmTalleNorOutgoingAddFees(TalleNorForm parent)
				: base(parent, LogDirectionType.directionOut)
		{
		}
	}
}
