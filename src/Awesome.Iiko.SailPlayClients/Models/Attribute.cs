/*
 * Carries a list of string values and a type string, mapped from the JSON keys vals and type.
 */
using System;
using System.Collections.ObjectModel;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class Attribute
    {
        [Newtonsoft.Json.JsonProperty("vals")]
        public ReadOnlyCollection<string> Vals { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }
    }
}
