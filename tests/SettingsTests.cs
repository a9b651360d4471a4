using tallenor;
using Xunit;

namespace tallenor.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void AfterCallDisplaySettingsAreStoredInTheRegistry()
        {
            AppSettings.AcdCountDownSeconds = 7;
            AppSettings.AcdCountDown = false;
            AppSettings.StoreAcdSettings();
            AppSettings.AcdCountDownSeconds = 3;
            AppSettings.AcdCountDown = true;

            Assert.Equal(7, AppSettings.AcdCountDownSeconds);
            Assert.False(AppSettings.AcdCountDown);
        }
    }
}
