namespace tallenor
{
	using System.Windows.Forms;

	// panel holding the main screen's content
	public class TalleNorPanel : Panel
	{
	}
}
