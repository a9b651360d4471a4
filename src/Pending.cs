// Throw-away declarations of the program's own classes and members that are still missing, so that the whole
// builds and the tests run (see ../shared/GUIDE.md). Each issue moves what it makes real out of this file; the
// program is not done while it exists. Nothing here is a resolved gap.
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace tallenor
{
	#region issue 3: data layer

	public partial class DbConn
	{
		public static bool existsMCCMNC(uint ProfileID, uint MCC, uint MNC, out bool exists, out uint recID) { throw new NotImplementedException(); }
		public static bool existsIMSI(string imsi, out bool exists) { throw new NotImplementedException(); }
		public static bool AddDefLocationToProfile(ref long LocationID, uint ProfileID, string LocationName, out uint DestIDAllIn, out uint DestIDAllOut, out uint DestIDLandline, out uint DestIDMobile, out uint DestIDGsmConn, out uint DestIDGprsConn) { throw new NotImplementedException(); }
		public static bool AddMccMnc(IntPtr hDataBase, uint LocationID, ushort MCC, ushort MNC, string Name) { throw new NotImplementedException(); }
		public static bool AddDestination(IntPtr hDataBase, uint LocationID, string Name, LogDirectionType Direction, bool IsDefault, out uint DestinationID) { throw new NotImplementedException(); }
		public static bool AddDataConnection(IntPtr hDataBase, uint LocationID, string Name, DataConnectionType Type, out uint ID) { throw new NotImplementedException(); }
		public static void getLocationInfo(ushort MCC, ushort MNC, out uint LocationID, out bool showHomeZone) { throw new NotImplementedException(); }
	}

	public partial class AppSettings
	{
		private static DbConn.DeviceInfo CurrentDevice { get { return m_CurrentDevice; } }
		public static uint ActiveProfileID { get { throw new NotImplementedException(); } }
		public static void SwitchToProfile(uint ProfileID) { throw new NotImplementedException(); }
		public static void SwitchToLocation(uint LocationID) { throw new NotImplementedException(); }
		public static uint ProfileIDwithIMSI(string imsi) { throw new NotImplementedException(); }
		public static uint ActiveLocationID(uint ProfileID) { throw new NotImplementedException(); }
		public static uint HomeLocationID(uint ProfileID) { throw new NotImplementedException(); }
		public static uint FirstLocationID(uint ProfileID) { throw new NotImplementedException(); }
	}

	public class Memory
	{
		public static IntPtr StringAlloc(string s) { throw new NotImplementedException(); }
		public static void StringFree(IntPtr p) { throw new NotImplementedException(); }
	}

	public abstract class PendingDT : TalleNorDataTable
	{
		protected override int TABLEID { get { return -1; } }
		public override uint ProfileID { get; set; }
		public override void ReadDatabaseTable() { throw new NotImplementedException(); }
		protected override bool AddEmptyRecord(ref long ID, IntPtr DbHandle) { throw new NotImplementedException(); }
		protected override bool UpdateRecord(DataRow dr, IntPtr DbHandle) { throw new NotImplementedException(); }
	}

	public class TalleNorLocationDT : PendingDT
	{
		public TalleNorLocationDT(uint ProfileID) { }
		public bool ClearAllIsHomeFlags() { throw new NotImplementedException(); }
	}

	public class TalleNorLocationNetworkDT : PendingDT
	{
		public TalleNorLocationNetworkDT(uint ProfileID, uint LocationID) { }
	}

	public class TalleNorDestinationDT : PendingDT
	{
		public TalleNorDestinationDT(uint ProfileID, uint LocationID, LogDirectionType Direction) { }
		public bool ClearAllDefaultFlags() { throw new NotImplementedException(); }
	}

	public class TalleNorNumberPatternDT : PendingDT
	{
		public TalleNorNumberPatternDT(uint ProfileID, uint LocationID, uint DestinationID, LogDirectionType Direction) { }
		public bool AddDefaultPattern() { throw new NotImplementedException(); }
	}

	public class TalleNorHolidayDT : PendingDT
	{
		public TalleNorHolidayDT(uint ProfileID, uint LocationID) { }
	}

	public class TalleNorPeakTimesDT : PendingDT
	{
		public TalleNorPeakTimesDT(uint ProfileID, uint LocationID) { }
	}

	public partial class TalleNorDataConnectionDT
	{
		public override void ReadDatabaseTable() { throw new NotImplementedException(); }
		protected override bool UpdateRecord(DataRow dr, IntPtr DbHandle) { throw new NotImplementedException(); }
	}

	public class TalleNorLocationLI
	{
		public static void FillLocationComboBox(ComboBox cbobx, uint ProfileID) { throw new NotImplementedException(); }
		public uint LocationID { get { throw new NotImplementedException(); } }
	}

	#endregion

	#region issue 4: start, main screen and the controls every screen is built from

	public class PendingSubForm : TalleNorSubForm
	{
		public override string HelpText { get { return ""; } }
		public override void InitializeContent() { }
	}

	#endregion

	#region issue 5: rate plan

	public class FrmTalleNorRatePlan : PendingSubForm { public FrmTalleNorRatePlan(TalleNorForm parent) { } }
	public class FrmTalleNorOutgoingDestination : PendingSubForm { public FrmTalleNorOutgoingDestination(TalleNorForm parent) { } }
	public class FrmTalleNorRolloverMinutes : PendingSubForm { public FrmTalleNorRolloverMinutes(TalleNorForm parent) { } }

	public partial class FrmTalleNorInOutAddEditNumberPattern
	{
		private bool StoreValues() { throw new NotImplementedException(); }
	}

	public class NativeDateTimePicker : Control
	{
		public uint Format { set { } }
		public string CustomFormat { set { } }
		public bool ShowUpDown { set { } }
		public void Create() { }
		public DateTime Value { get; set; }
		public uint TimeInSeconds { get; set; }
	}

	public class TimeInterval : Control
	{
		public NativeDateTimePicker Start { get { return null; } }
		public NativeDateTimePicker End { get { return null; } }
	}

	public class TalleNorIncrementDataTime
	{
		public TalleNorIncrementDataTime(long amount, bool isByte) { }
		public long Amount { get { return 0; } }
		public bool isByte { get { return false; } }
	}

	#endregion

	#region issue 6: call log

	public partial class FrmTalleNorCallDetails
	{
		private void readDataConnections(uint LocationID) { throw new NotImplementedException(); }
	}

	#endregion

	#region issue 7: bill, status display and preferences

	public class TalleNorStatusDisplay : Control { }
	public class FrmTalleNorMyBill : PendingSubForm { public FrmTalleNorMyBill(TalleNorForm parent) { } }
	public class FrmTalleNorAfterCallDisplay : PendingSubForm { public FrmTalleNorAfterCallDisplay(TalleNorForm parent) { } }
	public class FrmTalleNorStatusDisplay : PendingSubForm { public FrmTalleNorStatusDisplay(TalleNorForm parent) { } }
	public class FrmTalleNorRecalculate : PendingSubForm { public FrmTalleNorRecalculate(TalleNorForm parent) { } }
	public class FrmTalleNorCallLogOptions : PendingSubForm { public FrmTalleNorCallLogOptions(TalleNorForm parent) { } }

	#endregion

	#region issue 8: setup

	public class FrmTalleNorSetupWizard : TalleNorSubForm
	{
		public enum SetupType { Profile, Location }
		protected FrmTalleNorSetupWizard(TalleNorForm parent, SetupType type) { }
		public override string HelpText { get { return ""; } }
		public override void InitializeContent() { }
	}

	public class FrmTalleNorUpdate : PendingSubForm { public FrmTalleNorUpdate(TalleNorForm parent) { } }

	#endregion
}
