/*
 * Attaches a session token to requests. It logs in through LoginClient when no login result is
 * held or 12 hours have passed, checks the result and keeps it. It then puts the token and store
 * department id on GET requests. Failures are logged and returned as a faulted ValueTask instead
 * of being thrown.
 */
using Awesome.Iiko.SailPlayClients.Clients;
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.ResponceContent;
using RestSharp;
using RestSharp.Authenticators;
using Serilog;
using System;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace Awesome.Iiko.SailPlayClients.Base
{
    public class SailPlayAuthenticator : IAuthenticator
    {
        private const string NameParamStoreDepId = "store_department_id";
        private const string NameParamToken      = "token";


        /// <summary>
        /// Static, so the last token is shared by every authenticator instance, while the expiry
        /// check uses the per-instance fields below.
        /// </summary>
        public static string Token { get; private set; }
        private DateTime _lastAuthenticationDate = DateTime.MinValue;
        private readonly SailPlayConfig SailPlayConfig;
        private LoginResponceContent _lastAuthenticationData;

        public SailPlayAuthenticator( SailPlayConfig sailPlayConfig )
        {
            SailPlayConfig = sailPlayConfig;
        }

        public ValueTask Authenticate( RestClient client, RestRequest request )
        {
            try
            {
                var loginClient = new LoginClient(SailPlayConfig);

                var now = DateTimeOffset.Now;
                // Если уже не известны данные/время последней аутентификации, или 12 часов с последней аутентификации прошло
                if ( _lastAuthenticationData == null || now.DateTime >= _lastAuthenticationDate.AddHours(12) )
                {
                    // Example: a login at 08:00 local time is reused until 20:00, and the first
                    // request at or after 20:00 logs in again.
                    var responce = loginClient.Login();
                    _lastAuthenticationData = responce?.Data;

                    // Any of these three checks throws into the catch without updating the date,
                    // so the next request repeats the login.
                    if (_lastAuthenticationData == null)
                        throw new AuthenticationException("Получен пустой ответ.");
                    if (_lastAuthenticationData.Status != ResponceStatus.Ok)
                        throw new AuthenticationException($"Сервис отчитался с ошибкйо: {responce.Content}.");
                    if (string.IsNullOrWhiteSpace(_lastAuthenticationData.Token))
                        throw new AuthenticationException($"Получен пустой токен: {responce.Content}.");

                    Token = _lastAuthenticationData.Token;

                    _lastAuthenticationDate = now.DateTime;
                }

                // Only GET requests get token and store_department_id; requests with other methods
                // go out without them.
                if (request.Method == Method.Get && request != null)
                {
                    request.AddOrUpdateParameter(NameParamToken, _lastAuthenticationData?.Token)
                           .AddOrUpdateParameter(NameParamStoreDepId, SailPlayConfig.StoreDepartmentId);
                }

                return default(ValueTask);
            }
            catch (Exception error)
            {
                Log.Error(error, "При аутентификации произошла ошибка: {ErrorMessage}", error.Message);
                // The exception travels inside the returned ValueTask, so it surfaces where
                // RestSharp awaits the authenticator.
                return new ValueTask(Task.FromException(error));
            }
        }
    }
}
