using System;
using System.Collections;

namespace tallenor
{
    /// <summary>
    /// Class for location list items
    /// supports IComparer
    /// overrides ToString
    /// </summary>
    public class TalleNorLocationLI : IComparer
    {
        string m_name = "";
        uint m_locationID = 0;

        /// <summary>
        /// reads or sets location name in list item
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// overridden ToString function returning name
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// reads or sets locationID
        /// </summary>
        public uint LocationID
        {
            get { return m_locationID; }
            set { m_locationID = value; }
        }

        /// <summary>
        /// compares two location items by name of location
        /// </summary>
        public int Compare(object loc1, object loc2)
        {
            // Any objects are compared through ToString, so names decide the order. A null
            // argument throws.
            return loc1.ToString().CompareTo(loc2.ToString());
        }

        /// <summary>
        /// fills the combo box with the locations of the profile, sorted by name
        /// </summary>
        public static void FillLocationComboBox(System.Windows.Forms.ComboBox cbobx, uint ProfileID)
        {
            TalleNorLocationDT locations = new TalleNorLocationDT(ProfileID);
            locations.ReadDatabaseTable();
            ArrayList items = new ArrayList();
            foreach (System.Data.DataRow dr in locations.Rows)
            {
                TalleNorLocationLI LLI = new TalleNorLocationLI();
                LLI.Name = (string)dr["NAME"];
                // The cast requires ID to be stored as a uint.
                LLI.LocationID = (uint)dr["ID"];
                items.Add(LLI);
            }
            // The new instance serves only as the comparer.
            items.Sort(new TalleNorLocationLI());
            cbobx.Items.Clear();
            // The combo box holds only this profile's locations afterwards. It shows ToString,
            // which is the name, and the selected item carries its LocationID.
            cbobx.Items.AddRange(items.ToArray());
        }
    } // TalleNorLocationLI
}
