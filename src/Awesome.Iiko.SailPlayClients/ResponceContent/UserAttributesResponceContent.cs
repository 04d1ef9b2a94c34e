/*
 * Reads user attributes whose JSON keys contain spaces into three named lists of dish references.
 * GetSkus then turns each reference's comma-separated ref_id into separate SKU strings.
 */
using Awesome.Iiko.SailPlayClients.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Awesome.Iiko.SailPlayClients.ResponceContent
{
    public class UserAttributesResponceContent: BaseSailPlayResponceContent
    {
        [Newtonsoft.Json.JsonProperty("result")]
        public UserAttributesResult Result { get; set; }
    }

    public class UserAttributesResult
    {
        /// <summary>
        /// Keys with spaces map only through these explicit names, and Json.NET by default ignores
        /// any other attribute key in result.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Favourite Dish")]
        public List<UserAttributesResultValue> FavouriteDish { get; set; }

        [Newtonsoft.Json.JsonProperty("Recommended Dish")]
        public List<UserAttributesResultValue> RecommendedDish { get; set; }

        [Newtonsoft.Json.JsonProperty("Bonus Dish")]
        public List<UserAttributesResultValue> BonusDish { get; set; }
    }

    public class UserAttributesResultValue
    {
        [Newtonsoft.Json.JsonProperty("value")]
        public UserAttributesResultValueData Value { get; set; }
    }

    public class UserAttributesResultValueData
    {
        [Newtonsoft.Json.JsonProperty("ref_type")]
        public string RefType { get; set; }

        [Newtonsoft.Json.JsonProperty("ref_id")]
        public string RefId { get; set; }

        public IEnumerable<string> GetSkus()
        {
            try
            {
                // Spaces are removed before splitting, e.g. "a1, b2 ,c3" yields a1, b2 and c3; an
                // empty ref_id yields one empty string.
                return RefId.Replace(" ", "").Split(',').AsEnumerable();
            }
            catch (Exception ex) {
                // A null RefId makes Replace throw; the exception is logged through Serilog and an
                // empty sequence is returned instead.
                Serilog.Log.Error(ex, ex.Message);
                return Enumerable.Empty<string>();
            }
        }

    }
}
