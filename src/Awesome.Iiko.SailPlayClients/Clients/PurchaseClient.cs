/*
 * Creates, deletes and pre-calculates purchases on the SailPlay API. Create and Calc turn a
 * dictionary of enum-keyed parameters plus an optional user id into query parameters through the
 * RestRequestExtensions helpers, dropping null values. Create is retried through SafeExecute,
 * while Delete and Calc run once. Apart from a null dictionary passed to Calc, errors are logged
 * and returned inside the RestResponse.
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
using System.Linq;

namespace Awesome.Iiko.SailPlayClients.Clients;

public class PurchaseClient : BaseSailPlayClient, IPurchaseClient
{
    private const string UriPathForCreatePurchase = "api/v2/purchases/new";
	private const string UriPathForDeletePurchase = "api/v1/purchases/delete";
	private const string UriPathForCalc = "api/v2/marketing-actions/calc";

	private const string NameParamOrderNum = "order_num";
	private const string NameParamDiscountPointsWriteoff = "discount_points_writeoff";
	private const string EmptyDiscountPointsWriteoffValue = "0";

	public PurchaseClient(SailPlayConfig config) : base(config) { }

	/// <summary>
	/// The default userIdParam has a null Value, so no user id is sent. A null requestParams fails
	/// inside the try and comes back as an error response.
	/// </summary>
	public RestResponse<PurchaseResponceContent> CreatePurchase(Dictionary<CreatePurchaseParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default)
	{
		try
		{
            var request = new RestRequest { Resource = UriPathForCreatePurchase, Method = Method.Get }
				.AddParameterIfNotNull(userIdParam);

			requestParams
				.Where(param => param.Value != null)
				.ToList()
				.ForEach(param => request.AddParameterIfNotNull(param));

			// Uses 25 retries, 25 seconds apart. A request that keeps failing without a status
			// code can block this call for over ten minutes before the last response is returned.
			return RestClient.SafeExecute<PurchaseResponceContent>(request, Log.Logger, 25, 25);
		}
        catch (Exception ex)
        {
            Log.Error(ex, ex.Message);

			return new RestResponse<PurchaseResponceContent>
			{
				ErrorException = ex,
				ErrorMessage = ex.Message
			};
        }
    }

	public RestResponse<DeletedPurchaseResponceContent> DeletePurchase(string orderNum)
	{
        try
        {
            var request = new RestRequest { Resource = UriPathForDeletePurchase, Method = Method.Get }
                .AddParameterIfNotNull(NameParamOrderNum, orderNum);

			return RestClient.Execute<DeletedPurchaseResponceContent>(request, Log.Logger);
        }
        catch (Exception ex)
        {
            Log.Error(ex, ex.Message);

			return new RestResponse<DeletedPurchaseResponceContent>
			{
				ErrorException = ex,
				ErrorMessage = ex.Message
			};
        }
    }
	
	public RestResponse<CalcResponceContent> Calc(Dictionary<CalcParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default)
	{
		// This check runs before the try, so unlike the other failures here it reaches the caller
		// as an exception.
		if (requestParams == null)
			throw new ArgumentNullException(nameof(requestParams));

		try
		{
            var request = new RestRequest { Resource = UriPathForCalc, Method = Method.Get }

                // данный параметр позволит не выводить сообщениие об ошибках могущих возникнуть при нем.
                // Т.е. позволит делать только расчет без смс об ошибках.
                // К тому же если не передавать данный параметр - то при отсутствующем хотябы одном номиналом подарочного сертификата
                // произойдет выброс ошибки
                .AddParameterIfNotNull(NameParamDiscountPointsWriteoff, EmptyDiscountPointsWriteoffValue)

                .AddParameterIfNotNull(userIdParam);

			// Dictionary entries are appended in enumeration order, after the fixed write-off
			// value and the user id.
			requestParams
				.Where(param => param.Value != null)
				.ToList()
				.ForEach(param => request.AddParameterIfNotNull(param));

			return RestClient.Execute<CalcResponceContent>(request, Log.Logger);
		}
        catch (Exception ex)
        {
            Log.Error(ex, ex.Message);

			return new RestResponse<CalcResponceContent>
			{
				ErrorException = ex,
				ErrorMessage = ex.Message
			};
        }
    }
}
