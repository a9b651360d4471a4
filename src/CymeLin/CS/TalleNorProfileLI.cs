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
            return prof1.ToString().CompareTo(prof2.ToString()) * sortOrder;
        }


        // Pending (throw-away until its issue makes it real)
        public static void FillProfileComboBox(System.Windows.Forms.ComboBox cbobx) { throw new NotImplementedException(); }
    } // TalleNorProfileLI
}
