/*
 * Adds a Get overload that returns the supplied default when the collection's own Get yields null
 * for the name.
 */
using System.Collections.Specialized;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Extensions
{
    public static class NameValueCollectionExtensions
    {
        public static string Get(this NameValueCollection collection, string name, string defaultValue)
        {
            return collection.Get(name) ?? defaultValue;
        }
    }
}
