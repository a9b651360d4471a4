/*
 * Appends one list item per data connection of the location in the current profile to the
 * connection combo box, without clearing it, while vbp keeps handlers idle.
 */
using System;
using System.Data;

namespace tallenor {
public partial class FrmTalleNorCallDetails {
  // read data connections belonging to the location
  private void readDataConnections(uint LocationID) {
    vbp = true;
      TalleNorDataConnectionDT connections = new TalleNorDataConnectionDT(AppSettings.CurrentProfileID, LocationID);
      connections.ReadDatabaseTable();
      foreach (DataRow dr in connections.Rows) {
        TalleNorDataConnectionLI DCLI = new TalleNorDataConnectionLI();
        DCLI.Name = (String)dr["NAME"];
        DCLI.DataConnectionID = (uint)dr["ID"];
        cbobxConnection.Items.Add(DCLI);
        }
    vbp = false;
    }
  }
}
