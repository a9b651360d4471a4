/*
 * Base for tables that mirror one database table, keyed by a UInt32 ID column. Rows are addressed
 * through DefaultView. The current row is tracked by both its view index and its ID, so it can be
 * found again after the view changes. Derived classes supply TABLEID, ProfileID and the
 * record-level work, while the public methods open a handle, call that work, close the handle and
 * raise ContentChanged on success.
 */
namespace tallenor
{
	using System;
	using System.Collections;
	using System.Data;

	public abstract class TalleNorDataTable : DataTable
	{
		protected abstract int TABLEID { get; }

		public abstract uint ProfileID { set; get; }
		public int RowCount
		{
			get
			{
				return this.DefaultView.Count;
			}
		}

		private int m_CurrentRow = -1;
		private long m_CurrentID = -1;
		/// <summary>
		/// Looks the ID up in the view and, if found, moves both index and ID to it. An ID not in
		/// the view leaves the current row unchanged.
		/// </summary>
		public long CurrentID
		{
			get
			{
				return m_CurrentID;
			}
			set
			{
				IEnumerator en = DefaultView.GetEnumerator();
				en.Reset();
				int rowCounter = -1;
				while(en.MoveNext())
				{
					rowCounter++;
					DataRowView row = (DataRowView) en.Current;
					long ID = (uint) row["ID"];
					if(ID == value)
					{
						m_CurrentRow = rowCounter;
						m_CurrentID = value;
						return;
					}
				}
			}
		}
		/// <summary>
		/// Checks the cached index against the remembered ID and searches the view only on a
		/// mismatch, for example after a sort moves ID 7 from index 2 to 5. Returns -1 when there
		/// is no ID, the view is empty, no index is cached, or the ID is gone.
		/// </summary>
		public int CurrentRow
		{
			get
			{
				int result = -1;
				// Get the index of the current row
				if(m_CurrentID > -1 && RowCount > 0)
				{
					// First Check the m_CurrentRow
					int testRow = m_CurrentRow;
					if(testRow > -1)
					{
						if(testRow >= RowCount)
						{
							testRow = RowCount - 1;
						}
						if(m_CurrentID != (uint) DefaultView[testRow]["ID"])
						{
							IEnumerator en = DefaultView.GetEnumerator();
							en.Reset();
							testRow = -1;
							while(en.MoveNext())
							{
								testRow++;
								DataRowView row = (DataRowView) en.Current;
								uint ID = (uint) row["ID"];
								if(ID == m_CurrentID)
								{
									m_CurrentRow = testRow;
									result = m_CurrentRow;
									break;
								}
							}
						}
						else
						{
							result = m_CurrentRow;
						}
					}
				}
				return result;
			}
			set
			{
				// Values past the end clamp to the last row. On an empty view the index becomes -1
				// and the old ID is kept.
				int newRow = value;
				if(newRow >= RowCount)
				{
					newRow = RowCount - 1;
				}
				m_CurrentRow = newRow;
				if(newRow > -1)
				{
					m_CurrentID = (uint) DefaultView[newRow]["ID"];
				}
			}
		}

		public DataRowView CurrentDataRow
		{
			get
			{
				DataRowView result = null;
				int row = CurrentRow;
				if(row >= 0)
				{
					result = this.DefaultView[row];
				}
				return result;
			}
		}

		public TalleNorDataTable() : base()
		{
			// Create the table columns
			Columns.Add("ID", System.Type.GetType("System.UInt32"));
		}

		public abstract void ReadDatabaseTable();

		/// <summary>
		/// Removes the current row from the view only, leaving the database alone. It then selects
		/// the same index, which now holds the next row, or the new last row if the last one was
		/// removed.
		/// </summary>
		public bool ClearCurrentDataRow()
		{
			bool result = false;
			int row = CurrentRow;
			if(row >= 0 && row < DefaultView.Count)
			{
				this.DefaultView.Delete(row);
				CurrentRow = row;
				result = true;
			}
			if(result)
			{
				OnContentChanged(EventArgs.Empty);
			}
			return result;
		}

		protected abstract bool AddEmptyRecord(ref long ID, IntPtr DbHandle);
		/// <summary>
		/// A negative TABLEID means there is no database table, so the database methods return
		/// false. ID is set to -1 before the derived method may fill in the new record's ID.
		/// </summary>
		public bool AddEmptyRow(ref long ID)
		{
			bool result = false;
			if(TABLEID >= 0)
			{
				IntPtr dbCon = DbConn.tallenor_open(ProfileID, TABLEID);
				if(dbCon != DbConn.INVALID_HANDLE_VALUE)
				{
					ID = -1;
					result = AddEmptyRecord(ref ID, dbCon);
					DbConn.tallenor_close(dbCon, TABLEID);
				}
			}
			if(result)
			{
				OnContentChanged(EventArgs.Empty);
			}
			return result;
		}

		public bool DeleteCurrentRow()
		{
			bool result = false;
			if(TABLEID >= 0)
			{
				int row = CurrentRow;
				if(row >= 0 && row < DefaultView.Count)
				{
					DataRowView dataRow = this.DefaultView[row];
					if(dataRow != null)
					{
						// The row is written with UpdateRecord before its record is deleted by ID.
						// It leaves the view only if result ends true, and then the same index is
						// selected.
						uint ID = (uint) dataRow["ID"];
						IntPtr dbCon = DbConn.tallenor_open(ProfileID, TABLEID);
						if(dbCon != DbConn.INVALID_HANDLE_VALUE)
						{
							result = UpdateRecord(dataRow.Row, dbCon);
							if(result)
							{
								int dbret = DbConn.tallenor_deleteRecord(dbCon, TABLEID, ID);
								if(dbret != DbConn.ERROR_SUCCESS)
								{
									result = false;
								}
							}
							else
							{
								result = true;
							}
							DbConn.tallenor_close(dbCon, TABLEID);
						}
						if(result)
						{
							this.DefaultView.Delete(row);
							CurrentRow = row;
						}
					}
				}
			}
			if(result)
			{
				OnContentChanged(EventArgs.Empty);
			}
			return result;
		}

		public bool UpdateCurrentRow()
		{
			bool result = false;
			if(TABLEID >= 0)
			{
				int row = CurrentRow;
				if(row >= 0 && row < DefaultView.Count)
				{
					DataRowView dataRow = this.DefaultView[row];
					if(dataRow != null)
					{
						IntPtr dbCon = DbConn.tallenor_open(ProfileID, TABLEID);
						if(dbCon != DbConn.INVALID_HANDLE_VALUE)
						{
							result = UpdateRecord(dataRow.Row, dbCon);
							DbConn.tallenor_close(dbCon, TABLEID);
						}
					}
				}
			}
			if(result)
			{
				OnContentChanged(EventArgs.Empty);
			}
			return result;
		}

		public bool UpdateRow(DataRow dr)
		{
			bool result = false;
			if(TABLEID >= 0)
			{
				IntPtr dbCon = DbConn.tallenor_open(ProfileID, TABLEID);
				if(dbCon != DbConn.INVALID_HANDLE_VALUE)
				{
					result = UpdateRecord(dr, dbCon);
					DbConn.tallenor_close(dbCon, TABLEID);
				}
			}
			if(result)
			{
				OnContentChanged(EventArgs.Empty);
			}
			return result;
		}

		/// <summary>
		/// Returns a row with this table's columns and dr's values that is not added to Rows; null
		/// gives null.
		/// </summary>
		public DataRow CloneRow(DataRow dr)
		{
			DataRow result = null;
			if(dr != null)
			{
				result = this.NewRow();
				result.ItemArray = dr.ItemArray;
				return result;
			}
			return result;
		}

		protected abstract bool UpdateRecord(DataRow dr, IntPtr DbHandle);

		public event EventHandler ContentChanged;

		protected virtual void OnContentChanged(EventArgs e)
		{
			if (ContentChanged != null)
				ContentChanged(this, e);
		}
	}
}
