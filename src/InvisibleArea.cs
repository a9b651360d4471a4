namespace tallenor
{
	using System.Windows.Forms;

	// a click area that paints nothing: what lies below it stays in sight
	public class InvisibleArea : Control
	{
		/// <summary>
		/// Base is not called, so no background fill covers the controls beneath.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
		}
	}
}
