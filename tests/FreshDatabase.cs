using System.IO;
using System.Reflection;

namespace tallenor.Tests
{
    // Test helper: derive a test class from FreshDatabase to give each test an empty database (the data files and registry.txt of the test output folder deleted) and fresh static state; Restart() forgets the program's memory as a new start does.
    public abstract class FreshDatabase
    {
        protected FreshDatabase()
        {
            string dir = AppSettings.FileLocation;
            // Only db_*.txt and registry.txt are removed; device.txt and the other files in the
            // folder stay.
            foreach (string file in Directory.GetFiles(dir, "db_*.txt"))
                File.Delete(file);
            // File.Delete does not throw when the file is missing, so the very first run works.
            File.Delete(Path.Combine(dir, "registry.txt"));
            Restart();
        }

        protected static void Restart()
        {
            // Every public static data table of DbConn becomes null, so the next access reads it
            // from the database.
            foreach (PropertyInfo table in typeof(DbConn).GetProperties(BindingFlags.Public | BindingFlags.Static))
                if (typeof(TalleNorDataTable).IsAssignableFrom(table.PropertyType))
                    table.SetValue(null, null);
            BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
            // These field names must match the private fields. A rename makes GetField return
            // null, and SetValue then throws.
            typeof(AppSettings).GetField("m_CurrentProfileID", hidden).SetValue(null, -1L);
            typeof(AppSettings).GetField("m_CurrentDeviceOK", hidden).SetValue(null, false);
            typeof(AppSettings).GetField("m_HideZeroSecondCalls", hidden).SetValue(null, false);
            typeof(AppSettings).GetField("m_AcdCountDown", hidden).SetValue(null, true);
            typeof(AppSettings).GetField("m_AcdCountDownSeconds", hidden).SetValue(null, 5);
            typeof(AppSettings).GetField("m_AcdLastCallInfo", hidden).SetValue(null, 0);
            AppSettings.CurrentLocationID = 0;
        }

        // the table filled from the database
        protected static T Read<T>(T dt) where T : TalleNorDataTable
        {
            dt.ReadDatabaseTable();
            return dt;
        }
    }
}
