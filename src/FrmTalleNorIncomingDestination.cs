/*
 * Sets the shared in/out destination form to incoming by passing LogDirectionType.directionIn to
 * its base constructor.
 */
namespace tallenor
{
	using System.Windows.Forms;

	public class FrmTalleNorIncomingDestination : FrmTalleNorInOutDestination
	{
		// Constructor
		public FrmTalleNorIncomingDestination(TalleNorForm parent)
				: base(parent, LogDirectionType.directionIn)
		{

		}
	}
}
