/*
 * Authenticates a store department against the SailPlay server. The constructor builds a
 * RestClient from the config, and Login posts the department id, key and PIN as a form-urlencoded
 * body, with retries. Failures are returned as a RestResponse that carries the exception rather
 * than being thrown.
 */
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using System;
using System.Net;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.RequestBody;
using Awesome.Iiko.SailPlayClients.ResponceContent;
using Awesome.Iiko.SailPlayClients.Extensions;

namespace Awesome.Iiko.SailPlayClients.Clients;

public class LoginClient
{
    private const string UriPathForLogin = "api/v2/login/";

    public RestClient RestClient { get; private set; }

	public SailPlayConfig SailPlayConfig { get; private set; }

	public LoginClient(SailPlayConfig sailPlayConfig)
	{
		SailPlayConfig = sailPlayConfig;

		// ServicePointManager is static, so each new LoginClient turns off Nagle's algorithm for
		// the whole process, not just for this client.
		ServicePointManager.UseNagleAlgorithm = false;
		// Each attempt is capped at 3000 ms. With ThrowOnDeserializationError off, malformed JSON
		// is reported in the response instead of being thrown.
		var clientOptions = new RestClientOptions
		{
			BaseUrl = new Uri(SailPlayConfig.Server),
			MaxTimeout = (int) TimeSpan.FromSeconds(3).TotalMilliseconds,
			FollowRedirects = true,
			MaxRedirects = 1,
			ThrowOnDeserializationError = false
		};

		RestClient = new RestClient(clientOptions);
		RestClient.UseNewtonsoftJson();
	}

    public RestResponse<LoginResponceContent> Login()
    {
        try
        {
			var requestBody = new LoginRequestBody(
                SailPlayConfig.StoreDepartmentId,
                SailPlayConfig.StoreDepartmentKey,
                SailPlayConfig.PinCode);

            var request = new RestRequest(UriPathForLogin, Method.Post)
            .AddHeader("accept", "application/json")
			.AddHeader("content-type", "application/x-www-form-urlencoded")
			.AddParameter("application/x-www-form-urlencoded", requestBody.ToString(), ParameterType.RequestBody);

			// Allows up to 3 retries with no pause, so at most 4 attempts. A retry happens only
			// when no status code came back or an exception was recorded.
			var restResponse = RestClient.SafeExecute<LoginResponceContent>(request, Log.Logger, 3, 0);

			return restResponse;
        }
		catch (Exception ex)
        {
            Log.Error(ex, ex.Message);

			return new RestResponse<LoginResponceContent>
			{
				ErrorException = ex,
				ErrorMessage = ex.Message,
			};
        }
    }
}
