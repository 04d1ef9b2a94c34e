/*
 * Promocode lookups by number alone or for a given user, plus a search in which the user
 * identifier is optional and defaults to null.
 */
using Awesome.Iiko.SailPlayClients.Params;
using Awesome.Iiko.SailPlayClients.ResponceContent;
using RestSharp;
using System.Collections.Generic;

namespace Awesome.Iiko.SailPlayClients.Interfaces
{
    public interface IPromocodeClient
    {
        /// <summary>
        /// Every call returns the same PromocodesResponceContent shape.
        /// </summary>
        RestResponse<PromocodesResponceContent> GetPromocodeInfo( string number );

        RestResponse<PromocodesResponceContent> GetPromocodesForUser( KeyValuePair<UserIdParam, object> userIdParam, string number );

        RestResponse<PromocodesResponceContent> SearchPromocode( string number, KeyValuePair<UserIdParam, object>? userIdParam = null );
    }
}
