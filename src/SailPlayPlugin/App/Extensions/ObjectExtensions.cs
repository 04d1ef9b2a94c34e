/*
 * Serializes any object to JSON with Json.NET, indented by default. It writes null members and
 * skips reference loops instead of throwing, and a null source returns an empty string rather than
 * the text null.
 */
using Newtonsoft.Json;
using System;

namespace SailPlayPlugin.App.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object source, Formatting formatting = Formatting.Indented)
        {
            var settings = new JsonSerializerSettings
            {
                Formatting = formatting,
                NullValueHandling = NullValueHandling.Include,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                PreserveReferencesHandling = PreserveReferencesHandling.None,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
            };

            if (source == null)
            {
                return string.Empty;
            }

            return JsonConvert.SerializeObject(source, settings);
        }
    }
}
