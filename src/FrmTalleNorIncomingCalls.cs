/*
 * Incoming-direction variant of the destination list form, passing directionIn to its base.
 */
namespace tallenor
{
	public class FrmTalleNorIncomingCalls : FrmTalleNorInOutCalls
	{
		#region Form code
		public FrmTalleNorIncomingCalls(TalleNorForm parent)
			: base (parent, LogDirectionType.directionIn)
		{
		}
		#endregion
	}
}
