using System.Windows.Forms;
using System.Drawing;

namespace tallenor
{
	// a check box whose text wraps onto the lines its height offers
	public class TalleNorMultilineCheckBox : CheckBox
	{
		public TalleNorMultilineCheckBox()
		{
			this.Font=new Font("Tahoma", 9, FontStyle.Regular);
			this.CheckAlign=ContentAlignment.TopLeft;
			this.TextAlign=ContentAlignment.TopLeft;
		}
	}
}
