/*
 * Exception for configuration problems, offering a parameterless constructor and one that carries
 * a message.
 */
using System;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Exceptions
{
    public class ConfigurationException : Exception
    {
        public ConfigurationException()
        {
        }

        public ConfigurationException(string message)
            : base(message)
        {
        }
    }
}
