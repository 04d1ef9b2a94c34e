/*
 * Asks the SailPlay sender API, in one GET call, to text a code to a phone number. Any exception
 * is logged and returned inside the response.
 */
using Awesome.Iiko.SailPlayClients.Base;
using Awesome.Iiko.SailPlayClients.Extensions;
using Awesome.Iiko.SailPlayClients.Interfaces;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.ResponceContent;
using RestSharp;
using Serilog;
using System;

namespace Awesome.Iiko.SailPlayClients.Clients;

public class SenderClient : BaseSailPlayClient, ISenderClient
{
	private const string UriPathForSendSmsCode = "api/v2/sender/messages/send/sms-code";

	private const string NameParamText = "text";
	private const string NameParamPhone = "phone";

	/// <summary>
	/// Sent verbatim as the message text; the $[sms_code] token is passed along here, not filled
	/// in.
	/// </summary>
	private const string SmsText = "Ваш код $[sms_code]";

	public SenderClient(SailPlayConfig config) : base(config) { }

	public RestResponse<SmsCodeResponceContent> SendSmsCode(string phone)
	{
        try
        {
            var request = new RestRequest { Resource = UriPathForSendSmsCode, Method = Method.Get }
				.AddParameterIfNotNull(NameParamText, SmsText)
				.AddParameterIfNotNull(NameParamPhone, phone);

			var response = RestClient.Execute<SmsCodeResponceContent>(request, Log.Logger);

			return response;
        }
        catch (Exception ex)
        {
            Log.Error(ex, ex.Message);
			return new RestResponse<SmsCodeResponceContent>
			{
				ErrorException = ex,
				ErrorMessage = ex.Message,
			};
        }
    }
}
