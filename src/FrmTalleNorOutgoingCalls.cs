/*
 * Sets the shared calls form to outgoing by passing LogDirectionType.directionOut to its base
 * constructor.
 */
namespace tallenor
{
	using System.Windows.Forms;

	public class FrmTalleNorOutgoingCalls : FrmTalleNorInOutCalls
	{
		// Constructor
		public FrmTalleNorOutgoingCalls(TalleNorForm parent)
				: base(parent, LogDirectionType.directionOut)
		{

		}
	}
}
