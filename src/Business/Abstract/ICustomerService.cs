/*
 * Contract for customer work: picking a customer, reading group codes, converting a query string,
 * and listing filtered payment-sheet customers.
 */
namespace AlvoDex.Business.Abstract
{
    using Model.ClientModels;
    using Model.Results;

    public interface ICustomerService
    {
        string OpenCustomerForm();
        Model.GroupCodeModel SelectGroupCodes();
        string strConvertToDatabaseString(string query);
        IDataResult<string> SelectSheetPaymentCustomers(CustomerSelectModel customerSelectModel);
    }
}
