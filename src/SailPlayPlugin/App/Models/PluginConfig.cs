/*
 * Configuration model deserialized from config.json. The four flags default to true, so a file
 * that omits them leaves them enabled; missing numbers become 0 and missing strings become null.
 */
using Newtonsoft.Json;

namespace SailPlayPlugin.App.Models
{
    public class PluginConfig : Interfaces.IPluginConfig
    {
        public string UpdateServer { get; set; }

        [JsonProperty("SailPlayServer")]
        public string SailPlayServer { get; set; }

        public int StoreDepartmentKey { get; set; }
        public int StoreDepartmentId { get; set; }
        public int PinCode { get; set; }

        public bool IsEnabledExtendedLogging { get; set; } = true;
        public bool IsEnabledPhoneCheckinSmsVerefication { get; set; } = true;
        public bool EnabledBonusWriteOff { get; set; } = true;
        public bool EnabledChequeProcessor { get; set; } = true;
    }
}
