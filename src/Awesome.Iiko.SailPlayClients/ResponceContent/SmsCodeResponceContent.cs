/*
 * Response body holding the sms_code string returned by the service.
 */
using Awesome.Iiko.SailPlayClients.Base;

namespace Awesome.Iiko.SailPlayClients.ResponceContent
{
    public class SmsCodeResponceContent: BaseSailPlayResponceContent
    {
        [Newtonsoft.Json.JsonProperty("sms_code")]
        public string SmsCode { get; set; }
    }
}
