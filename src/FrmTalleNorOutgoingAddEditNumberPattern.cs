/*
 * Fixes the shared number-pattern add and edit form to the outgoing direction.
 */
namespace tallenor
{
    public class FrmTalleNorOutgoingAddEditNumberPattern : FrmTalleNorInOutAddEditNumberPattern
    {
        public FrmTalleNorOutgoingAddEditNumberPattern( TalleNorForm parent)
            : base(parent, LogDirectionType.directionOut)
        {
        }
    }
}
