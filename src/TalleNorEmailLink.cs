namespace tallenor
{
	// an e-mail address shown as a link; a click starts a new message to it
	public class TalleNorEmailLink : TalleNorInetLink
	{
		private string m_EmailAdress = "";

		public string EmailAdress
		{
			set
			{
				m_EmailAdress = value;
			}
			get
			{
				return m_EmailAdress;
			}
		}

		protected override void OpenLink()
		{
			// The address is quoted so that spaces in it keep it as one argument.
			TalleNorProcess.Execute("TMAIL.EXE", "-TO \"" + m_EmailAdress + "\"", true);
		}
	}
}
