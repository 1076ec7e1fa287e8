/*
 * Startup pipeline step that reads the service locator, creating the configuration service so that
 * a missing setting fails during initialization.
 */
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Services;
using Sitecore.Pipelines;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Pipelines.Initialize
{
    public class LoadConfiguration
    {
        public void Process(PipelineArgs args)
        {
            _ = ServiceLocator.ConnectorConfigurationService;
        }
    }
}
