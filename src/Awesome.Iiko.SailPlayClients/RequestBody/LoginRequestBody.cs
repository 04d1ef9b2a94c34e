/*
 * Carries the three login values, either as a JSON body through its JsonProperty names or as a
 * form-style string through ToString.
 */
namespace Awesome.Iiko.SailPlayClients.RequestBody
{
    public class LoginRequestBody
    {
        [Newtonsoft.Json.JsonProperty("store_department_id")]
        public string StoreDepartmentId { get; set; }
        [Newtonsoft.Json.JsonProperty("store_department_key")]
        public string StoreDepartmentKey { get; set; }
        [Newtonsoft.Json.JsonProperty("pin_code")]
        public string PinCode { get; set; }


        public LoginRequestBody(string storeDepartmentId, string storeDepartmentKey, string pinCode)
        {
            StoreDepartmentId = storeDepartmentId;
            StoreDepartmentKey = storeDepartmentKey;
            PinCode = pinCode;
        }

        public override string ToString()
        {
            // Values are inserted as they are, without URL encoding; e.g. id 12, key abc and pin
            // 0000 give store_department_id=12&store_department_key=abc&pin_code=0000.
            return $"store_department_id={StoreDepartmentId}&store_department_key={StoreDepartmentKey}&pin_code={PinCode}";
        }
    }
}
