using System;
using System.Data;

namespace tallenor
{
	public partial class FrmTalleNorInOutAddEditNumberPattern
	{
    /// <summary>
    /// Stores the number or pattern in the destination chosen; one that another destination holds already is moved there
    /// </summary>
    private bool StoreValues()
    {
      DataRowView drw = this.CurrentDataRow;
      // With no current row there is nothing to store, and true lets the caller close the form.
      if (drw == null)
        return true;

      bool isPattern = this.rdoPattern.Checked;
      string number = isPattern ? this.tboPattern.Text : this.tboNumber.Text;
      uint locationID = (uint)drw["FK_LOCATIONID"];
      uint destinationID = this.StartUpDestinationID;
      if (this.cbobxDestination.SelectedIndex >= 0)
        destinationID = ((TalleNorDestinationLI)this.cbobxDestination.SelectedItem).DestinationID;

      // does another record of the location hold the number or pattern?
      bool isDuplicate = false;
      uint dupDestID = 0;
      NumberPatternRecord record = new NumberPatternRecord();
      record.id = (uint)drw["ID"];
      record.pattern = Memory.StringAlloc(number);
      record.isPattern = isPattern;
      record.direction = this.Direction;
      record.fk_locationID = locationID;
      // record.pattern is unmanaged memory from StringAlloc and is freed right after this call, so
      // precord is valid only inside the delegate.
      DbConn.CallRecord(IntPtr.Zero, DbConn.TABLEID_NUMBERPATTERN, ref record, delegate(IntPtr hdb, int tableID, IntPtr precord)
        { return DbConn.tallenor_isDuplicateNumberPattern(ref isDuplicate, ref dupDestID, AppSettings.CurrentProfileID, precord); });
      Memory.StringFree(record.pattern);

      // The change is judged against drw before the row is deleted or replaced. A duplicate held
      // by another destination counts as a change because it gets moved.
      bool changed = (number != (string)drw["PATTERN"]) || (isPattern != (bool)drw["ISPATTERN"])
        || (destinationID != (uint)(int)drw["FK_DESTINATIONID"]) || (isDuplicate && (dupDestID != destinationID));
      bool stored;
      if (isDuplicate)
      {
        // this record goes, the one holding the number moves to the destination chosen
        stored = this.CurrentDataTable.DeleteCurrentRow();
        DbConn.MoveNumberPattern(locationID, (uint)this.Direction, dupDestID, destinationID, isPattern, number);
      }
      else
      {
        DataRow row = this.CurrentDataTable.CloneRow(drw.Row);
        row["NEWRECORD"] = false;
        row["PATTERN"] = number;
        row["ISPATTERN"] = isPattern;
        row["FK_DESTINATIONID"] = (int)destinationID;
        stored = this.CurrentDataTable.UpdateRow(row);
      }

      if (stored)
      {
        if (changed)
          AppSettings.CurrentProfileDirtyFlag = true;

        // the numbers of the destination as they are stored now
        foreach (DataRow dr in this.CurrentDataTable.Select("ISDEFAULTPATTERN = false"))
          this.CurrentDataTable.Rows.Remove(dr);
        this.CurrentDataTable.ReadDatabaseTable();
      }
      return stored;
    }
	}
}
