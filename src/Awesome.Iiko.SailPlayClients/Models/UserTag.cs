/*
 * A tag or event attached to a user, as listed by UserTagsResponceContent: id, key, name, kind,
 * parent id, category flag and colour, create and update dates, flags for chains, campaigns and
 * future events, and sender details.
 */
using System;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class UserTag
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// IsCategory and UpdateDate are nullable, while the other flags and CreateDate are not and
        /// take default values when missing.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_category")]
        public bool? IsCategory { get; set; }

        [Newtonsoft.Json.JsonProperty("update_date")]
        public DateTimeOffset? UpdateDate { get; set; }

        [Newtonsoft.Json.JsonProperty("kind")]
        public string Kind { get; set; }

        /// <summary>
        /// A null create_date makes Json.NET throw, since this DateTimeOffset is not nullable.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("create_date")]
        public DateTimeOffset CreateDate { get; set; }

        [Newtonsoft.Json.JsonProperty("key")]
        public string Key { get; set; }

        [Newtonsoft.Json.JsonProperty("is_chains_event")]
        public bool IsChainsEvent { get; set; }

        [Newtonsoft.Json.JsonProperty("sender_name")]
        public string SenderName { get; set; }

        [Newtonsoft.Json.JsonProperty("is_campaigns_event")]
        public bool IsCampaignsEvent { get; set; }

        [Newtonsoft.Json.JsonProperty("parent_id")]
        public string ParentId { get; set; }

        [Newtonsoft.Json.JsonProperty("sender_templates_vars_help")]
        public string SenderTemplatesVarsHelp { get; set; }

        [Newtonsoft.Json.JsonProperty("category_color")]
        public string CategoryColor { get; set; }

        [Newtonsoft.Json.JsonProperty("is_future")]
        public bool IsFuture { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }
    }
}
