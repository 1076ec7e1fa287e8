using System.Linq;
using System.Xml;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Removes all characters that are not valid XML. 
        /// </summary>
        /// <remarks>
        /// Reference: https://stackoverflow.com/questions/397250/unicode-regex-invalid-xml-characters. Similar method used by Sitecore.
        /// </remarks>
        public static string RemoveInvalidXmlChars(this string str)
        {
            // Null or empty input is returned as is.
            if (string.IsNullOrEmpty(str))
                return str;

            // Characters XML cannot hold are dropped; the callers escape the rest.
            return new string(
                str.Where(XmlConvert.IsXmlChar).ToArray()
            );
        }
    }
}
