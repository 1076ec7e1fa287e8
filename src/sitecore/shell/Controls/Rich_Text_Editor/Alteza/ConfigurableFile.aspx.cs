/*
 * Page that exposes the loaded connector configuration as a property and sets the response content
 * type to JavaScript.
 */
using System;
using System.Web.UI;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Models.Configuration;
using Alteza.Connectors.Dam.Talleren.SitecoreXp.Services;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.sitecore.shell.Controls.Rich_Text_Editor.Alteza
{
    public class ConfigurableFile : Page
    {
        public ConnectorConfiguration Configuration { get; }

        public ConfigurableFile() : this(ServiceLocator.ConnectorConfigurationService)
        {
        }

        public ConfigurableFile(IConnectorConfigurationService configuration)
        {
            // Holds the configuration object present at construction; a later LoadConfiguration on
            // the service replaces it there but not here.
            Configuration = configuration.Configuration;
        }

        protected override void OnPreLoad(EventArgs e)
        {
            Response.ContentType = "text/javascript";
        }
    }
}
