// Stands in for Sitecore, the CMS that loads this module: only the members that the module and the example call.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Extensions.DependencyInjection;

namespace Sitecore
{
    public static class Context
    {
        public static Data.Database ContentDatabase => Client.ContentDatabase;
        public static Web.UI.Sheer.ClientPage ClientPage { get; set; } = new Web.UI.Sheer.ClientPage();
        public static Sites.SiteContext Site { get; set; }
    }

    public static class Client
    {
        /// <summary>The in-memory content database that the host fills.</summary>
        public static Data.Database ContentDatabase { get; set; } = new Data.Database();
    }

    public static class UIUtil
    {
        public static string GetUri(string path) => path;
    }

    public static class StringUtil
    {
        public static NameValueCollection ParseNameValueCollection(string text, char pairSeparator, char valueSeparator)
        {
            var result = new NameValueCollection();
            foreach (var pair in (text ?? string.Empty).Split(new[] { pairSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                var at = pair.IndexOf(valueSeparator);
                result[at < 0 ? pair : pair.Substring(0, at)] = at < 0 ? string.Empty : pair.Substring(at + 1);
            }
            return result;
        }

        public static string RemoveTags(string html) => Regex.Replace(html ?? string.Empty, "<[^>]*>", string.Empty);
    }

    public static class MainUtil
    {
        public static int GetInt(string value, int defaultValue) => int.TryParse(value, out var result) ? result : defaultValue;

        public static bool GetBool(string value, bool defaultValue) =>
            value == "1" || (value != "0" && (bool.TryParse(value, out var result) ? result : defaultValue));

        /// <summary>Calls a processor's or a client pipeline's method, letting its own exception through.</summary>
        internal static void Invoke(MethodInfo method, object target, object args)
        {
            try
            {
                method.Invoke(method.IsStatic ? null : target, new[] { args });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}

namespace Sitecore.Configuration
{
    /// <summary>
    /// Reads the include files under the application's base folder, App_Config/Include/*.config, in name order
    /// and anew on each call.
    /// </summary>
    public static class Factory
    {
        public static IEnumerable<XmlNode> GetConfigNodes(string xpath)
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Config", "Include");
            var files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.config", SearchOption.AllDirectories) : new string[0];
            foreach (var file in files.OrderBy(f => f, StringComparer.Ordinal))
            {
                var document = new XmlDocument();
                document.Load(file);
                // Each include's matching nodes are yielded separately, with no patching, unlike
                // Sitecore, which merges all includes into one configuration before querying it.
                foreach (XmlNode node in document.SelectNodes("/configuration/sitecore/" + xpath))
                    yield return node;
            }
        }

        public static object CreateObject(XmlNode node) => Activator.CreateInstance(Type.GetType(node.Attributes["type"].Value, true));
    }

    public static class Settings
    {
        /// <summary>The last include that sets the setting wins; a missing one gives an empty string.</summary>
        public static string GetSetting(string name) =>
            Factory.GetConfigNodes($"settings/setting[@name='{name}']").LastOrDefault()?.Attributes["value"]?.Value ?? string.Empty;
    }
}

namespace Sitecore.Pipelines
{
    public class PipelineArgs
    {
        /// <summary>The messages added, one a line.</summary>
        public string Message { get; private set; } = string.Empty;

        public void AddMessage(string message) => Message += message + "\n";
    }

    public static class CorePipeline
    {
        /// <summary>Runs Process(args) of each processor the includes register for the pipeline, in order.</summary>
        public static void Run(string pipelineName, PipelineArgs args)
        {
            foreach (var node in Configuration.Factory.GetConfigNodes($"pipelines/{pipelineName}/processor"))
            {
                var processor = Configuration.Factory.CreateObject(node);
                MainUtil.Invoke(processor.GetType().GetMethod("Process"), processor, args);
            }
        }
    }
}

namespace Sitecore.Abstractions
{
    public class BaseClient
    {
        public virtual Data.Database ContentDatabase => Client.ContentDatabase;
    }
}

namespace Sitecore.DependencyInjection
{
    public static class ServiceLocator
    {
        public static IServiceProvider ServiceProvider { get; } = new ServiceCollection()
            .AddSingleton<Sitecore.Abstractions.BaseClient>()
            .AddSingleton<Sitecore.Buckets.FieldTypes.SourceFilterBuilderFactory>()
            .BuildServiceProvider();
    }
}

namespace Sitecore.Diagnostics
{
    public static class Assert
    {
        public static void ArgumentNotNull(object argument, string argumentName)
        {
            if (argument == null) throw new ArgumentNullException(argumentName);
        }

        public static void IsNotNull(object value, string message)
        {
            if (value == null) throw new InvalidOperationException(message);
        }
    }

    /// <summary>Writes the log to standard error.</summary>
    public static class Log
    {
        /// <summary>
        /// This stub writes to standard error, unlike Sitecore, which writes through its configured
        /// log appenders to log files.
        /// </summary>
        public static void Info(string message, object owner) => Console.Error.WriteLine("INFO " + message);

        public static void Error(string message, object owner) => Console.Error.WriteLine("ERROR " + message);

        public static void Error(string message, Exception exception, object owner) => Error(message + " " + exception.Message, owner);
    }
}

namespace Sitecore.Globalization
{
    public class Language
    {
        public string Name { get; private set; }

        public static Language Parse(string name) => new Language { Name = string.IsNullOrEmpty(name) ? "en" : name };
    }

    public static class Translate
    {
        /// <summary>
        /// This stub returns the key itself, formatted with any parameters, unlike Sitecore, which
        /// looks the key up in its translation dictionaries.
        /// </summary>
        public static string Text(string key, params object[] parameters) => parameters.Length == 0 ? key : string.Format(key, parameters);
    }
}

namespace Sitecore.Collections
{
    public class SafeDictionary<TValue> : Dictionary<string, TValue>
    {
        public SafeDictionary()
        {
        }

        public SafeDictionary(IEqualityComparer<string> comparer) : base(comparer)
        {
        }

        /// <summary>A missing key gives the default value instead of throwing.</summary>
        public new TValue this[string key]
        {
            get => TryGetValue(key, out var value) ? value : default(TValue);
            set => base[key] = value;
        }
    }
}

namespace Sitecore.Sites
{
    public class SiteContext
    {
        public string Name { get; set; }
    }

    public static class SiteContextFactory
    {
        /// <summary>The site of that name in the includes' sites section, or null.</summary>
        public static SiteContext GetSiteContext(string name) =>
            Configuration.Factory.GetConfigNodes($"sites/site[@name='{name}']").Any() ? new SiteContext { Name = name } : null;
    }

    public class SiteContextSwitcher : IDisposable
    {
        private readonly SiteContext previous = Context.Site;

        public SiteContextSwitcher(SiteContext site)
        {
            Context.Site = site;
        }

        public void Dispose() => Context.Site = previous;
    }
}
