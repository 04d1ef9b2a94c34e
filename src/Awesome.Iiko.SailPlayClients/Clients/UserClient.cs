/*
 * Client for the user part of the API. Every method builds a GET request for a fixed path and adds
 * the identifying and optional parameters. It then runs the request through the shared RestClient,
 * whose authenticator adds the token. Lookups (info, tags, actions balance, attributes, marketing
 * actions) go through CachedExecute with the instance's AppCache, while create, update and merge
 * go through Execute. Any exception is logged and turned into a RestResponse with ErrorException
 * and ErrorMessage set, so callers check those fields rather than catch.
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

namespace Awesome.Iiko.SailPlayClients.Clients
{
    public class UserClient : BaseSailPlayClient, IUserClient
    {
        /// <summary>
        /// Paths are relative to the server in SailPlayConfig, which BaseSailPlayClient sets as
        /// BaseUrl.
        /// </summary>
        private const string UriPathForAdd                              = "api/v2/users/add";
        private const string UriPathForGetInfo                          = "api/v2/users/info";
        private const string UriPathForUpdate                           = "api/v2/users/update";
        private const string UriPathForMerge                            = "api/v2/users/merge";
        private const string UriPathForGetTagList                       = "api/v2/users/tags/list";
        private const string UriPathForGetActionsBalance                = "api/v2/marketing-actions/balance";
        private const string UriPathForGetUserAttributes                = "api/v2/users/attributes/get-values-by-user";
        private const string UriPathForMarketingActions                 = "api/v2/marketing-actions/list";
        /// <summary>
        /// Default for the history flag of GetUserInfo. Calls made through IUserClient take that
        /// interface's own default of 1, since C# takes default arguments from the declared type at
        /// the call site.
        /// </summary>
        private const int    HistoryDefaultValue                        = 1;

        public UserClient( SailPlayConfig config)
            : base(config)
        {
        }

        /// <summary>
        /// Создание нового пользователя: https://sailplay.ru/ru/docs/api/v2/users-add/
        /// </summary>
        public RestResponse<UserData> CreateUser( Dictionary<UserIdParam, object> userIdParams, Dictionary<CreateUserParam, object> requestParams = null )
        {
            // Only entries with a non-null value are added, from both dictionaries; a null or
            // empty optional dictionary sends just the identifiers. A null userIdParams throws
            // inside the try and comes back as an error response.
            try
            {
                // Even user creation is a GET, so every field travels as a request parameter keyed
                // by its enum.
                var request = new RestRequest() { Resource = UriPathForAdd, Method = Method.Get };
                // Добавляем обязательные параметры
                userIdParams.Where(param => param.Value != null).ToList()
                            .ForEach(param => request.AddParameterIfNotNull(param));

                // Добавляем не обязательные параметры, если таковые есть
                if (requestParams != null)
                    requestParams.Where(param => param.Value != null).ToList()
                                 .ForEach(param => request.AddParameterIfNotNull(param));

                return RestClient.Execute<UserData>(request, Serilog.Log.Logger);
            }
            catch (Exception error)
            {
                Log.Error(error, error.Message);
                // Error responses built here carry no Data and no server status; ErrorException
                // holds the caught exception itself.
                return new RestResponse<UserData>() { ErrorException = error, ErrorMessage = error.Message };
            }
        }

        /// <summary>
        /// Получение информации о пользователе: https://sailplay.ru/ru/docs/api/v2/users-info/
        /// </summary>
        public RestResponse<UserData> GetUserInfo( KeyValuePair<UserIdParam, object> userIdParam, int history = HistoryDefaultValue )
        {
            // Sends the single identifier plus history, which stays 1 unless the caller passes
            // another value, and runs the request through CachedExecute with AppCache.
            try
            {
                var request = new RestRequest() { Resource = UriPathForGetInfo, Method = Method.Get };
                request.AddParameterIfNotNull(userIdParam);
                request.AddParameterIfNotNull(nameof(history), history);

                return RestClient.CachedExecute<UserData>(request, Serilog.Log.Logger, AppCache);
            }
            catch (Exception error)
            {
                Log.Error(error, error.Message);
                return new RestResponse<UserData>() { ErrorException = error, ErrorMessage = error.Message };
            }
        }

        /// <summary>
        /// Update user information: https://sailplay.ru/ru/docs/api/v2/users-update/
        /// </summary>
        public RestResponse<UserData> UpdateUser( KeyValuePair<UserIdParam, object> userIdParam, Dictionary<UpdateUserParam, object> requestParams )
        {
            // The identifier goes first, then each non-null update entry. A null requestParams
            // throws before anything is sent and returns as an error response.
            try
            {
                var request = new RestRequest() { Resource = UriPathForUpdate, Method = Method.Get };

                // Добавляем обязательный параметр
                request.AddParameterIfNotNull(userIdParam);

                // Добавляем не обязательные параметры
                requestParams.Where(param => param.Value != null).ToList()
                             .ForEach(param => request.AddParameterIfNotNull(param));

                return RestClient.Execute<UserData>(request, Serilog.Log.Logger);
            }
            catch (Exception error)
            {
                Log.Error(error, error.Message);
                return new RestResponse<UserData>() { ErrorException = error, ErrorMessage = error.Message };
            }
        }

        /// <summary>
        /// Объединение информации о пользователях: https://sailplay.ru/ru/docs/api/v2/user-merge/
        /// </summary>
        public RestResponse<UserData> MergeUsers( KeyValuePair<FromUserParam, object> fromUserIdParam, KeyValuePair<ToUserParam, object> toUserIdParam )
        {
            // Source and target keys are separate enums, so a phone and an origin id can be mixed,
            // for example from_phone with to_oid.
            try
            {
                var request = new RestRequest() { Resource = UriPathForMerge, Method = Method.Get };
                request.AddParameterIfNotNull(fromUserIdParam);
                request.AddParameterIfNotNull(toUserIdParam);

                // The merge result is read as UserData, the same shape as create and update
                // return.
                return RestClient.Execute<UserData>(request, Serilog.Log.Logger);
            }
            catch (Exception error)
            {
                Log.Error(error, error.Message);
                return new RestResponse<UserData>() { ErrorException = error, ErrorMessage = error.Message };
            }
        }

        /// <summary>
        /// Получение списка тегов для пользователя: https://sailplay.ru/ru/docs/api/v2/users-tags_list/
        /// </summary>
        public RestResponse<UserTagsResponceContent> GetUserTags( KeyValuePair<UserIdParam, object> userIdParam )
        {
            // Tags for one user, read through CachedExecute like the other lookups rather than
            // through Execute.
            try
            {
                var request = new RestRequest() { Resource = UriPathForGetTagList, Method = Method.Get };
                request.AddParameterIfNotNull(userIdParam);

                return RestClient.CachedExecute<UserTagsResponceContent>(request, Serilog.Log.Logger, AppCache);
            }
            catch (Exception error)
            {
                Log.Error(error, error.Message);
                return new RestResponse<UserTagsResponceContent>() { ErrorException = error, ErrorMessage = error.Message };
            }
        }

        /// <summary>
        /// Получение баланса действий: https://sailplay.ru/ru/docs/api/v2/marketing-actions-balance/
        /// </summary>
        public RestResponse<ActionsBalanceResponceContent> GetUserActionsBalance( KeyValuePair<UserIdParam, object> userIdParam )
        {
            // The identifier is the only explicit parameter; the authenticator adds token and
            // store department id because the request is GET.
            try
            {
                var request = new RestRequest() { Resource = UriPathForGetActionsBalance, Method = Method.Get };
                request.AddParameterIfNotNull(userIdParam);

                return RestClient.CachedExecute<ActionsBalanceResponceContent>(request, Serilog.Log.Logger, AppCache);
            }
            catch (Exception error)
            {
                Log.Error(error, error.Message);
                return new RestResponse<ActionsBalanceResponceContent>() { ErrorException = error, ErrorMessage = error.Message };
            }
        }

        /// <summary>
        /// Получение атрибутов пользователя: https://sailplay.ru/ru/docs/api/v2/attributes-user_values/
        /// </summary>
        public RestResponse<UserAttributesResponceContent> GetUserAttributes( string user_phone )
        {
            try
            {
                var request = new RestRequest() { Resource = UriPathForGetUserAttributes, Method = Method.Get };
                // The phone is added as given with plain AddParameter, unlike the identifier
                // methods that use AddParameterIfNotNull with an enum key.
                request.AddParameter("user_phone", user_phone);

                return RestClient.CachedExecute<UserAttributesResponceContent>(request, Serilog.Log.Logger, AppCache);
            }
            catch (Exception error)
            {
                Log.Error(error, error.Message);
                return new RestResponse<UserAttributesResponceContent>() { ErrorException = error, ErrorMessage = error.Message };
            }
        }

        /// <summary>
        /// Получение информации o маркетинговых акциях: https://sailplay.ru/ru/docs/api/v2/marketing-actions-list/
        /// </summary>
        public RestResponse<MarketingActionsResponceContent> GetMarketingActions( string user_phone )
        {
            try
            {
                var request = new RestRequest() { Resource = UriPathForMarketingActions, Method = Method.Get };
                // Same user_phone parameter as GetUserAttributes, with the result read as
                // MarketingActionsResponceContent.
                request.AddParameter("user_phone", user_phone);

                return RestClient.CachedExecute<MarketingActionsResponceContent>(request, Serilog.Log.Logger, AppCache);
            }
            catch (Exception error)
            {
                Log.Error(error, error.Message);
                return new RestResponse<MarketingActionsResponceContent>() { ErrorException = error, ErrorMessage = error.Message };
            }
        }
    }
}
