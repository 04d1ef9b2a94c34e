/*
 * Contract that UserClient implements: creating, updating and merging users, and reading info,
 * tags, actions balance, attributes and marketing actions. Each result is a RestResponse.
 */
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.Params;
using Awesome.Iiko.SailPlayClients.ResponceContent;
using RestSharp;
using System.Collections.Generic;

namespace Awesome.Iiko.SailPlayClients.Interfaces
{
    public interface IUserClient
    {
        RestResponse<UserData> CreateUser( Dictionary<UserIdParam, object> userIdParams, Dictionary<CreateUserParam, object> requestParams = null );

        RestResponse<MarketingActionsResponceContent> GetMarketingActions( string user_phone );

        RestResponse<ActionsBalanceResponceContent> GetUserActionsBalance( KeyValuePair<UserIdParam, object> userIdParam );

        RestResponse<UserAttributesResponceContent> GetUserAttributes( string user_phone );

        /// <summary>
        /// This default of 1 applies to calls made through the interface, independent of the class
        /// constant with the same value.
        /// </summary>
        RestResponse<UserData> GetUserInfo( KeyValuePair<UserIdParam, object> userIdParam, int history = 1 );

        RestResponse<UserTagsResponceContent> GetUserTags( KeyValuePair<UserIdParam, object> userIdParam );

        RestResponse<UserData> MergeUsers( KeyValuePair<FromUserParam, object> fromUserIdParam, KeyValuePair<ToUserParam, object> toUserIdParam );

        RestResponse<UserData> UpdateUser( KeyValuePair<UserIdParam, object> userIdParam, Dictionary<UpdateUserParam, object> requestParams );
    }
}
