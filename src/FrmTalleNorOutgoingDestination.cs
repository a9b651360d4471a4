/*
 * The in/out destination form fixed to outgoing destinations through directionOut.
 */
namespace tallenor
{
	using System.Windows.Forms;

	public class FrmTalleNorOutgoingDestination : FrmTalleNorInOutDestination
	{
		// Constructor
		public FrmTalleNorOutgoingDestination(TalleNorForm parent)
				: base(parent, LogDirectionType.directionOut)
		{

		}
	}
}
