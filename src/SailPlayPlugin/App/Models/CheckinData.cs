/*
 * Holds a guest's check-in details and turns them into an iikoFront client. It uses the first
 * client found by phone, or else creates a client with a fresh id, named from the first and middle
 * names, or from the phone if both are blank.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;
using System;
using System.Linq;

namespace SailPlayPlugin.App.Models
{
    public class CheckinData
    {
        public bool IsNeedSmsVerification { get; set; }
        public string UserPhone { get; set; }
        public string OriginId { get; set; }
        public int TotalPoints { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }

        public IClient TryGetOrCreateIikoGuestFromThis(IOperationService operationService)
        {
            // A blank phone, or any failure, returns null; failures are logged.
            if (string.IsNullOrWhiteSpace(UserPhone))
            {
                return null;
            }

            try
            {
                // Example: 'Ann' and null give 'Ann'; two nulls give an empty name, so the phone
                // is used instead.
                var name = $"{FirstName} {MiddleName}".Trim();

                return operationService.SearchClients(UserPhone).FirstOrDefault()
                    ?? operationService.CreateClient(Guid.NewGuid(), name == string.Empty ? UserPhone : name, UserPhone, PluginContext.Credentials);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось найти или создать гостя iiko по телефону {Phone}: {ErrorMessage}", UserPhone, ex.Message);
                return null;
            }
        }
    }
}
