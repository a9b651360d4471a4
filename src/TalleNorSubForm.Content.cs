using System;
using System.Drawing;
using Microsoft.WindowsCE.Forms;

namespace tallenor
{
	public abstract partial class TalleNorSubForm
	{
		public TalleNorSubForm()
		{
			createColors();
			InitializeComponentS();
			SIP = new InputPanel();
			SIP.EnabledChanged += new EventHandler(SIP_EnabledChanged);
			// every sub form offers the quick menu (a dialog style sub form hides the button)
			showBtnO = true;
		}

		// Area of pnlContent inside the frame, below the title
		private void CalcContentArea()
		{
			// The dialog style has a shorter title, so content starts at 23 instead of 32. Both
			// styles leave 8 pixels of frame at the sides and bottom; for example, width 240 gives
			// 224.
			if(m_isDialogStyle)
			{
				this.ContentArea = new Rectangle(8, 23, this.Width-16, this.Height-31);
			}
			else
			{
				this.ContentArea = new Rectangle(8, 32, this.Width-16, this.Height-40);
			}
		}
	}
}
