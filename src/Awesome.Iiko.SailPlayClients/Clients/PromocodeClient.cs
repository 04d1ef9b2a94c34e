/*
 * Queries SailPlay promocodes through the RestClient inherited from the base class: info by
 * number, search by number with an optional user id, and the list for a user. Each method builds
 * one GET request and runs it once through the logging Execute extension. Anything thrown is
 * logged and returned inside a RestResponse, so callers do not see it thrown.
 */
using Awesome.Iiko.SailPlayClients.Base;
using Awesome.Iiko.SailPlayClients.Extensions;
using Awesome.Iiko.SailPlayClients.Interfaces;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.Params;
using Awesome.Iiko.SailPlayClients.ResponceContent;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;

namespace Awesome.Iiko.SailPlayClients.Clients;

public class PromocodeClient : BaseSailPlayClient, IPromocodeClient
{
    private const string UriPathForGetPromocodeInfo = "api/v2/promocodes/info";
	private const string UriPathForSearchPromocode = "api/v2/promocodes/search";
	private const string UriPathForGetPromocodesForUser = "api/v2/promocodes/list-for-user";

	public PromocodeClient(SailPlayConfig config) : base(config) { }

	public RestResponse<PromocodesResponceContent> GetPromocodeInfo(string number)
	{
		try
		{
            var request = new RestRequest { Resource = UriPathForGetPromocodeInfo, Method = Method.Get }
				.AddParameter("number", number);

			var response = RestClient.Execute<PromocodesResponceContent>(request, Log.Logger);

			return response;
		}
        catch (Exception ex)
        {
            Log.Error(ex, ex.Message);
			return new RestResponse<PromocodesResponceContent>
			{
				ErrorException = ex,
				ErrorMessage = ex.Message
			};
        }
    }

	/// <summary>
	/// A null number or a null user id value leaves that parameter out of the query. The user id's
	/// enum key is turned into the query name by GetParamName.
	/// </summary>
	public RestResponse<PromocodesResponceContent> SearchPromocode(string number, KeyValuePair<UserIdParam, object>? userIdParam = null)
	{
		try
		{
			var request = new RestRequest { Resource = UriPathForSearchPromocode, Method = Method.Get }
				.AddParameterIfNotNull("number", number);

			// This checks only the nullable wrapper; a pair whose Value is null still adds
			// nothing.
			if (userIdParam != null)
			{
				request.AddParameterIfNotNull(userIdParam.Value);
			}

			var response = RestClient.Execute<PromocodesResponceContent>(request, Log.Logger);

			return response;
		}
		catch (Exception ex)
		{
			Log.Error(ex, ex.Message);
			return new RestResponse<PromocodesResponceContent>
			{
				ErrorException = ex,
				ErrorMessage = ex.Message
			};
		}
	}

	/// <summary>
	/// Both arguments go through the null-skipping helpers, so a null number or a null user id
	/// value drops only that parameter and the request is still sent.
	/// </summary>
	public RestResponse<PromocodesResponceContent> GetPromocodesForUser(KeyValuePair<UserIdParam, object> userIdParam, string number)
	{
		try
		{
			var request = new RestRequest { Resource = UriPathForGetPromocodesForUser, Method = Method.Get }
				.AddParameterIfNotNull("number", number)
				.AddParameterIfNotNull(userIdParam);

			var response = RestClient.Execute<PromocodesResponceContent>(request, Log.Logger);

			return response;
		}
		catch (Exception ex)
		{
			Log.Error(ex, ex.Message);
			return new RestResponse<PromocodesResponceContent>
			{
				ErrorException = ex,
				ErrorMessage = ex.Message
			};
		}
	}
}
