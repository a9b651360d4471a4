/*
 * A list item that pairs a data connection's name with its ID; ToString returns Name, so a list or
 * combo box shows the name.
 */
namespace tallenor
{
	public class TalleNorDataConnectionLI
	{
		private string m_name = "";
		private uint m_dataConnectionID = 0;

		public TalleNorDataConnectionLI()
		{
		}

		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		public override string ToString()
		{
			return Name;
		}

		public uint DataConnectionID
		{
			get
			{
				return m_dataConnectionID;
			}
			set
			{
				m_dataConnectionID = value;
			}
		}
	}
}
