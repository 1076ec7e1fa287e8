/*
 * Extends the Content Editor link field with a bucket search dialog: a "contentlink:bucketlink"
 * message for this control opens the bucket link dialog, and other messages for it go to the base
 * link field. When the dialog's URL handle is built, the field source, the field ID and the
 * content item held in view state are turned into a search filter that is added to the handle. The
 * client and the filter builder factory come from the service provider unless they are passed in.
 */
using Microsoft.Extensions.DependencyInjection;
using Sitecore.Abstractions;
using Sitecore.Buckets.FieldTypes;
using Sitecore.Buckets.Util;
using Sitecore.Diagnostics;
using Sitecore.DependencyInjection;
using Sitecore.Shell.Applications.ContentEditor;
using Sitecore.Web;
using Sitecore.Web.UI.Sheer;
using System.Collections.Specialized;

namespace Alteza.Connectors.Dam.Talleren.SitecoreXp.Fields
{
    public class BucketLink : Link
    {
        private readonly BaseClient client;
        private readonly SourceFilterBuilderFactory filterBuilderFactory;

        /// <summary>Initializes a new instance of the BucketLink class.</summary>
        public BucketLink()
            : this(ServiceLocator.ServiceProvider.GetRequiredService<BaseClient>(), ServiceLocator.ServiceProvider.GetRequiredService<SourceFilterBuilderFactory>())
        {
        }

        /// <summary>Initializes a new instance of the BucketLink class.</summary>
        public BucketLink(BaseClient client, SourceFilterBuilderFactory filterBuilderFactory)
        {
            Assert.ArgumentNotNull(client, nameof(client));
            Assert.ArgumentNotNull(filterBuilderFactory, nameof(filterBuilderFactory));

            this.client = client;
            this.filterBuilderFactory = filterBuilderFactory;
        }

        /// <summary>Gets or sets the field ID.</summary>
        /// <value>The field ID.</value>
        public string FieldID
        {
            // The field ID is stored in view state, so it is still available when a later postback
            // builds the dialog handle.
            get
            {
                return this.GetViewStateString(nameof(FieldID));
            }

            set
            {
                this.SetViewStateString(nameof(FieldID), value);
            }
        }

        /// <summary>Gets the item ID.</summary>
        /// <value>The item ID.</value>
        public string ItemID
        {
            // The item ID is also kept in view state; GetHandle looks it up in the content
            // database to give the filter builder its context item.
            get
            {
                return this.GetViewStateString(nameof(ItemID));
            }

            set
            {
                this.SetViewStateString(nameof(ItemID), value);
            }
        }

        /// <summary>
        /// Handles a message.
        /// </summary>
        /// <param name="message">The message.</param>
        public override void HandleMessage(Message message)
        {
            Assert.ArgumentNotNull(message, nameof(message));
            // Messages for other controls are dropped here, before the base sees them.
            if (message["id"] != this.ID) return;
            if (message.Name == "contentlink:bucketlink")
            {
                // Opens the bucket link dialog at 1300 by 700 through the base Insert.
                this.Insert("/sitecore/shell/Applications/Dialogs/Bucket link.aspx", new NameValueCollection { { "width", "1300" }, { "height", "700" } });
            }
            else
            {
                base.HandleMessage(message);
            }
        }

        /// <summary>Gets the handle.</summary>
        /// <returns>The handle.</returns>
        protected override UrlHandle GetHandle()
        {
            var result = base.GetHandle();

            // Each Build call adds one named part of the filter taken from the field source;
            // JoinParts then combines the collected parts using ";" and ":" as separators.
            var filterBuilder = this.filterBuilderFactory.CreateSourceFilterBuilder(this.client.ContentDatabase.GetItem(ItemID), this.FieldID, this.Source);
            filterBuilder.BuildLocationPart("StartSearchLocation", "location");
            filterBuilder.BuildFilterPart("Filter");
            filterBuilder.BuildPart("FullTextQuery", "text", true);
            filterBuilder.BuildPart("Language", "language", true);
            filterBuilder.BuildPart("SortField", "sort");
            filterBuilder.BuildPart("TemplateFilter", "template", true, true);
            var filter = filterBuilder.JoinParts(";", ":", filterBuilder.GetResult());

            // When the source yields no filter, the base handle is returned unchanged, so the
            // dialog opens without preset search parameters.
            if (string.IsNullOrEmpty(filter))
            {
                return result;
            }

            result[Constants.FilterUrlHandleName] = filter;
            return result;
        }
    }
}
