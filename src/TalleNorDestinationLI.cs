/*
 * A list item for a destination that also acts as its own comparer, ordering items by their
 * ToString text. FillDestinationComboBox reads the destinations from the database, wraps each one
 * in an item and sorts them before filling a combo box.
 */
namespace tallenor
{
	using System;
	using System.Collections;

	public class TalleNorDestinationLI : IComparer
	{
		public enum SortOrder
		{
			ASC = 1,
			DESC = -1
		}

		private string m_name = "";
		private uint m_destinationID = 0;
		private int sortOrder = (int)SortOrder.ASC;

		public TalleNorDestinationLI()
		{
		}

		public TalleNorDestinationLI(SortOrder sortOrder)
		{
			this.sortOrder = (int)sortOrder;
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

		public uint DestinationID
		{
			get
			{
				return m_destinationID;
			}
			set
			{
				m_destinationID = value;
			}
		}
	
		public int Compare(Object dest1, Object dest2)
		{
			// Compares by Name through ToString. Multiplying by sortOrder (1 or -1) reverses the
			// order for DESC.
			return (dest1.ToString().CompareTo(dest2.ToString()) * sortOrder);
		}

		// fills the combo box with the destinations of the location and direction, sorted by name
		public static void FillDestinationComboBox(System.Windows.Forms.ComboBox cbobx, uint LocationID, LogDirectionType dir)
		{
			TalleNorDestinationDT destinations = new TalleNorDestinationDT(AppSettings.CurrentProfileID, LocationID, dir);
			destinations.ReadDatabaseTable();
			ArrayList items = new ArrayList();
			foreach (System.Data.DataRow dr in destinations.Rows)
			{
				TalleNorDestinationLI DLI = new TalleNorDestinationLI();
				DLI.Name = (string)dr["NAME"];
				DLI.DestinationID = (uint)dr["ID"];
				items.Add(DLI);
			}
			// A default instance sorts ascending.
			items.Sort(new TalleNorDestinationLI());
			// Old entries are removed, so the box holds only this query's destinations.
			cbobx.Items.Clear();
			cbobx.Items.AddRange(items.ToArray());
		}
	}
}
