/*
 * Sends an SMS code to a phone number and returns the response.
 */
using Awesome.Iiko.SailPlayClients.ResponceContent;
using RestSharp;

namespace Awesome.Iiko.SailPlayClients.Interfaces
{
    public interface ISenderClient
    {
        RestResponse<SmsCodeResponceContent> SendSmsCode( string phone );
    }
}
