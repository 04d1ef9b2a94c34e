/*
 * Looks up the two external payment types the plug-in works with, by exact name, among the types
 * the operation service lists. Each public getter returns null when no external type has its name.
 * A type of another kind with the same name is ignored.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using System.Linq;

namespace SailPlayPlugin.App.Extensions
{
    public static class OperationServiceExtensions
    {
        private const string SailPlayPaymentTypeName = "SailPlay Points";
        private const string SailPlayDiscountPaymentTypeName = "SailPlay Discount";

        public static IPaymentType GetSailPlayPaymentType(this IOperationService operationService)
        {
            return operationService.GetExternalPaymentType(SailPlayPaymentTypeName);
        }

        public static IPaymentType GetSailPlayDiscountPaymentType(this IOperationService operationService)
        {
            return operationService.GetExternalPaymentType(SailPlayDiscountPaymentTypeName);
        }

        private static IPaymentType GetExternalPaymentType(this IOperationService operationService, string name)
        {
            return operationService.GetPaymentTypes()
                .FirstOrDefault(item => item.Kind == PaymentTypeKind.External && item.Name == name);
        }
    }
}
