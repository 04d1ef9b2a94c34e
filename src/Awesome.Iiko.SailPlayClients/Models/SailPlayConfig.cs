/*
 * Connection settings: a server plus the department id, department key and pin code that
 * LoginRequestBody is built from.
 */
namespace Awesome.Iiko.SailPlayClients.Models
{
    public class SailPlayConfig
    {
        public string Server { get; set; }
        public string StoreDepartmentKey { get; set; }
        public string StoreDepartmentId { get; set; }
        public string PinCode { get; set; }
    }
}
