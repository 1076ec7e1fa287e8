/*
 * Creates one shared configuration service on first access. The lock ensures that concurrent first
 * reads build only one instance. If construction throws, nothing is stored and the next access
 * tries again.
 */
namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Services
{
    public static class ServiceLocator
    {
        private static volatile IConnectorConfigurationService connectorConfigurationService;
        private static object lockConfiguration = new object();

        public static IConnectorConfigurationService ConnectorConfigurationService
        {
            get
            {
                lock (lockConfiguration)
                {
                    return connectorConfigurationService ??
                           (connectorConfigurationService = new ConnectorConfigurationService());
                }
            }
        }
    }
}
