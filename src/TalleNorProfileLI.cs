using System;
using System.Collections.Generic;
using System.Collections;

namespace tallenor
{
    /// <summary>
    /// Class for profile list items
    /// supports IComparer
    /// overrides ToString
    /// </summary>
    public class TalleNorProfileLI : IComparer
    {
        /// <summary>
        /// possible Sort orders
        /// </summary>
        public enum SortOrder
        {
            /// <summary>
            /// Ascending means greater items (e.g. "Z") are below
            /// </summary>
            ASC = 1,

            /// <summary>
            /// Descending means greater items (e.g. "Z") are on top
            /// </summary>
            DESC = -1
        };

        string m_name = "";
        uint m_profileID = 0;
        /// <summary>
        /// Either +1 or -1. It multiplies the comparison result, so DESC only flips the sign.
        /// </summary>
        int sortOrder = (int)SortOrder.ASC;

        /// <summary>
        /// Constructor
        /// </summary>
        public TalleNorProfileLI()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sortOrder">Ascending or Descending</param>
        public TalleNorProfileLI(SortOrder sortOrder)
            : this()
        {
            this.sortOrder = (int)sortOrder;
        }

        /// <summary>
        /// reads or sets profile name in list item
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
        /// reads or sets profileID
        /// </summary>
        public uint ProfileID
        {
            get { return m_profileID; }
            set { m_profileID = value; }
        }

        /// <summary>
        /// compares two profile items by name of profile
        /// </summary>
        /// <param name="prof1"></param>
        /// <param name="prof2"></param>
        /// <returns></returns>
        public int Compare(object prof1, object prof2)
        {
            // Compares the ToString values, which are the names, with culture-aware CompareTo. For
            // "Apple" against "Zoo" the result is negative under ASC and positive under DESC. Both
            // objects and their names must be non-null.
            return prof1.ToString().CompareTo(prof2.ToString()) * sortOrder;
        }


        /// <summary>
        /// fills the combo box with all profiles, sorted by name
        /// </summary>
        /// <param name="cbobx"></param>
        public static void FillProfileComboBox(System.Windows.Forms.ComboBox cbobx)
        {
            ArrayList items = new ArrayList();
            foreach (System.Data.DataRow dr in DbConn.CurrentProfilesDT.Rows)
            {
                TalleNorProfileLI PLI = new TalleNorProfileLI();
                PLI.Name = (string)dr["NAME"];
                // The unboxing casts require NAME to hold a string and ID a uint; a DBNull in
                // either throws.
                PLI.ProfileID = (uint)dr["ID"];
                items.Add(PLI);
            }
            // A new comparer is ASC, so the box lists names in ascending order.
            items.Sort(new TalleNorProfileLI());
            // Clearing also drops the current selection, so the caller has to reselect a profile.
            cbobx.Items.Clear();
            cbobx.Items.AddRange(items.ToArray());
        }
    } // TalleNorProfileLI
}
