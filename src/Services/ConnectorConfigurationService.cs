/*
 * Builds the connector configuration in the constructor from platform settings. Only the asset
 * picker URL is read. If it is missing or empty, an error is logged and a ConfigurationException
 * is thrown, so constructing the service fails. LoadConfiguration is public and replaces
 * Configuration with freshly read values.
 */
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Exceptions;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Configuration;
using Sitecore.Configuration;
using Sitecore.Diagnostics;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Services
{
    public class ConnectorConfigurationService : IConnectorConfigurationService
    {
        public ConnectorConfiguration Configuration { get; private set; }

        public ConnectorConfigurationService()
        {
            LoadConfiguration();
        }

        public void LoadConfiguration()
        {
            Configuration = new ConnectorConfiguration
            {
                Local = GetLocalConfiguration()
            };
            // Reached only when every setting was read without error.
            Log.Info("Succesfully loaded configuration.", this);
        }

        private LocalConfiguration GetLocalConfiguration()
        {
            return new LocalConfiguration
            {
                TallerenAssetPickerUrl = GetSetting("Alteza.Dam.Talleren.AssetPickerUrl"),
            };
        }

        private string GetSetting(string name)
        {
            var settingValue = Settings.GetSetting(name);
            if (string.IsNullOrEmpty(settingValue))
            {
                var errorMessage = $"Missing setting '{name}' in config file.";
                Log.Error(errorMessage, new object());
                throw new ConfigurationException(errorMessage);
            }

            return settingValue;
        }
    }
}
