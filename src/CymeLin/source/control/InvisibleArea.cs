namespace tallenor
{
	using System.Windows.Forms;

	// a click area that paints nothing: what lies below it stays in sight
	public class InvisibleArea : Control
	{
		private static bool s_inSetVisible = false;

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
		}

		// Mono repaints the parent at once when a child is shown or hidden; a parent that shows and hides
		// its areas while it paints (TalleNorQuickMenu) would paint again and again: such nested changes are left out
		protected override void SetVisibleCore(bool value)
		{
			if(!s_inSetVisible)
			{
				s_inSetVisible = true;
				try
				{
					base.SetVisibleCore(value);
				}
				finally
				{
					s_inSetVisible = false;
				}
			}
		}
	}
}
