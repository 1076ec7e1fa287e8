/*
 * Exposes the connector configuration, which builds the selector's query parameters, and a way to
 * load it.
 */
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Configuration;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Services
{
    public interface IConnectorConfigurationService
    {
        ConnectorConfiguration Configuration { get; }

        void LoadConfiguration();
    }
}
