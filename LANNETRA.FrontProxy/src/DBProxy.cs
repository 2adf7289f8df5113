/*
 * Reads string settings from the application's appSettings configuration; ShareProxy and SmsProxy
 * use it to look up their service base addresses.
 */
using System.Configuration;


namespace LANNETRA.FrontProxy
{
    public class DBProxy
    {
        private AppSettingsReader configurationAppSettings;

        public string getConfigItem(string name)
        {
            return (string)configurationAppSettings.GetValue(name, typeof(string));
        }
        public DBProxy()
        {
            configurationAppSettings = new AppSettingsReader();
        }
    }
}
