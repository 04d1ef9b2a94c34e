/*
 * Purchase calculation, purchase creation, and deletion of a purchase by its order number.
 */
using Awesome.Iiko.SailPlayClients.Params;
using Awesome.Iiko.SailPlayClients.ResponceContent;
using RestSharp;
using System.Collections.Generic;

namespace Awesome.Iiko.SailPlayClients.Interfaces
{
    public interface IPurchaseClient
    {
        /// <summary>
        /// The user identifier defaults to default(KeyValuePair), whose key is
        /// UserIdParam.UserPhone and whose value is null, so omitting it passes that pair.
        /// </summary>
        RestResponse<CalcResponceContent>    Calc( Dictionary<CalcParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default );
        RestResponse<PurchaseResponceContent> CreatePurchase( Dictionary<CreatePurchaseParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default );
        RestResponse<DeletedPurchaseResponceContent> DeletePurchase( string orderNum );
    }
}
