/*
 * Declares an empty class whose only member is a do-nothing constructor.
 */
using System.Windows.Forms;
using Microsoft.Win32;

namespace tallenor
{
    class LogRecordWin {
		public LogRecordWin() {}
	}
}
