/*
 * Wraps RestSharp execution with logging, retries and caching. Every path ends in Execute, which
 * runs the request once and, in a finally block, passes request and response to ExecuteToLog even
 * when the call throws. SafeExecute repeats Execute under a Polly retry policy, and CachedExecute
 * keeps its result in a LazyCache store keyed by resource and parameters.
 */
using Awesome.Iiko.SailPlayClients.Base;
using Awesome.Iiko.SailPlayClients.Enums;
using LazyCache;
using Newtonsoft.Json;
using Polly;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Awesome.Iiko.SailPlayClients.Extensions;

internal static class RestClientExtensions
{
	/// <summary>
	/// Writes one log entry per request: information on success, an error with request and response
	/// details on failure, and a shorter error for a cancelled task. If building the entry throws,
	/// for example when two parameters share a name and ToDictionary fails, the exception is logged
	/// and not rethrown.
	/// </summary>
	private static void ExecuteToLog(RestClient client, RestRequest request, RestResponse response, ILogger logger)
	{
        try
        {
            var requestParams = request.Parameters?.Where(i => i.Type == ParameterType.GetOrPost).ToDictionary(item => item.Name, item => item.Value);
            var queryParams = request.Parameters?.Where(i => i.Type == ParameterType.HttpHeader).ToDictionary(item => item.Name, item => item.Value);
            var requestInfo = new
            {
                Resource = request.Resource,
                Params = requestParams,
                ParamsWithoutEncode = queryParams
            };

            var responseInfo = new
            {
                response?.StatusCode,
                response?.Content,
                response?.ErrorMessage,
                response?.ResponseUri
            };

            if (response == null)
            {
                logger?.Error("{Method} {AbsolutePath} не выполнен.", request.Method, client.BuildUri(request).AbsolutePath);
            }
			else if (response.ErrorException != null || !response.IsSuccessful)
			{
				var errorType = response.ErrorException?.GetType();
                // Treated as a timeout: only the method and path are logged, without request or
                // response bodies.
                if (errorType == typeof(TaskCanceledException))
                {
                    const string message = $"{{Method}} {{AbsolutePath}} не выполнен: Превышено время ожидания по ответу.";

                    logger.Error(message, request.Method, client.BuildUri(request).AbsolutePath);
                }
				else
                {
                    const string message = $"{{Method}} {{AbsolutePath}} не выполнен.\n{{@Request}}\n{{@Response}}";
                    logger.Error(response.ErrorException, message, request.Method, client.BuildUri(request).AbsolutePath, requestInfo, responseInfo);
                }
			}
			else
				logger?.Information(response.ErrorException, "{Method} {AbsolutePath}\n{@Request}\n{@Response}", request.Method, client.BuildUri(request).AbsolutePath, requestInfo, responseInfo);
        }
		catch (Exception ex)
        {
            logger?.Error(ex, ex.Message);
        }
	}

	public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger logger)
	{
		if (client == null) throw new ArgumentNullException(nameof(client));
		if (request == null) throw new ArgumentNullException(nameof(request));

		RestResponse<T> restResponse = null;
		try
        {
            restResponse = client.Execute<T>(request);

            return restResponse;
        }
		catch (Exception ex)
        {
            // Set before rethrowing so the finally block logs this failure instead of a null
            // response.
            restResponse = new RestResponse<T>
			{
				ErrorException = ex,
				ErrorMessage = ex.Message
			};

			throw;
        }
		finally
        {
            ExecuteToLog(client, request, restResponse, logger);
        }
    }

	public static RestResponse Execute(this RestClient client, RestRequest request, ILogger logger)
	{
		if (client == null) throw new ArgumentNullException(nameof(client));
		if (request == null) throw new ArgumentNullException(nameof(request));

		RestResponse restResponse = null;
		try
		{
			restResponse = client.Execute(request);

			return restResponse;
		}
		catch (Exception ex)
		{
			restResponse = new RestResponse
			{
				ErrorException = ex,
				ErrorMessage = ex.Message,
			};

			throw;
		}
		finally
		{
			ExecuteToLog(client, request, restResponse, logger);
		}
    }

	public static RestResponse<T> SafeExecute<T>(this RestClient client, RestRequest request, ILogger logger, int retryCount = 5, int sleepSeconds = 1)
		where T : BaseSailPlayResponceContent
	{
		if (client == null) throw new ArgumentNullException(nameof(client));

		// Retries only on results: a zero status code or a recorded exception. Exceptions thrown
		// by Execute are not handled by this policy and pass straight out. With retryCount 3 the
		// request runs at most 4 times, sleepSeconds apart, and the last response is returned
		// whatever its state.
		var policy = Policy
			.HandleResult<RestResponse<T>>(item => item.StatusCode == 0)
			.OrResult(item => item.ErrorException != null)
			.WaitAndRetry(retryCount, item => TimeSpan.FromSeconds(sleepSeconds),
				(restResponse, timeSpan, retryNumber, context) =>
					logger.Information(
						"Запрос завершился ошибкой. HttpStatusCode={StatusCode}. Ожидание {TimeSpan} перед повторной попыткой. Номер попытки {RetryNumber}. Uri={ResponseUri}; RequestResponse={Content}",
						restResponse.Result.StatusCode, timeSpan,
						retryNumber, restResponse.Result.ResponseUri, restResponse.Result.Content)
			);

		var response = policy.Execute(() => client.Execute<T>(request, logger));

		return response;
	}

	public static RestResponse<T> CachedExecute<T>(this RestClient client, RestRequest request, ILogger logger, IAppCache appCache)
		where T : BaseSailPlayResponceContent
	{
		if (client == null) throw new ArgumentNullException(nameof(client));

		// Example: resource api/v2/promocodes/info with number=123 gives the key
		// api/v2/promocodes/info-number=123. Parameter order is part of the key.
		var cacheId = string.Format("{0}-{1}", request.Resource, string.Join("&", request.Parameters.Select(item => $"{item.Name}={item.Value}")));
		var cachedResult = appCache.Get<RestResponse<T>>(cacheId);

		// A stored response is reused only if it was successful and its Status is Ok. Any other
		// stored entry is removed so the next step fetches again.
		if (cachedResult?.IsSuccessful == true && cachedResult.Data?.Status == ResponceStatus.Ok)
			return cachedResult;

		if (cachedResult != null)
			appCache.Remove(cacheId);

		// The result is stored for 30 seconds even if it failed. A stored failure is then removed
		// by the check above on the next call.
		var response = appCache.GetOrAdd(
			cacheId,
			() => client.Execute<T>(request, logger),
			DateTimeOffset.Now.AddSeconds(30));

		return response;
	}
}
