/*
 * Response body listing a user's tag events under the events key as read-only UserTag items.
 */
using Awesome.Iiko.SailPlayClients.Base;
using Awesome.Iiko.SailPlayClients.Models;
using System.Collections.ObjectModel;

namespace Awesome.Iiko.SailPlayClients.ResponceContent
{
    public class UserTagsResponceContent : BaseSailPlayResponceContent
    {
        [Newtonsoft.Json.JsonProperty("events")]
        public ReadOnlyCollection<UserTag> Events { get; set; }
    }
}
