/*
 * Runs the library's customer, parameter, logging and credit-card jobs once for the product named
 * by the first argument, printing each result. It first writes the product name and a JSON user
 * configuration into environment variables and gives LoggerManager the collection service URL, and
 * only then creates any manager. Customer and parameter results are printed as JSON. The
 * credit-card booking goes through IntegrationRouter with the URL and token read from the
 * environment, and runs for every product except NETSIS.
 */
using System;
using AlvoDex.Business.Concrete;
using AlvoDex.Integration;
using AlvoDex.Model;
using AlvoDex.Model.ClientModels;
using Newtonsoft.Json;

namespace AlvoDex.Example
{
    /// <summary>
    /// Plays the app's shell for one product (TIGER or NETSIS): sets the ERP session, points the
    /// service URLs at the stand-ins and runs the jobs in turn, printing each result.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // With no argument the product is "TIGER". Any value other than "NETSIS" takes the
            // Tiger filters below and also books the credit-card payments.
            string product = args.Length > 0 ? args[0] : "TIGER";
            // Null if the variable is not set. The value is handed on unchanged to LoggerManager
            // and to the request.
            string serviceUrl = Environment.GetEnvironmentVariable("COLLECTION_SERVICE_URL");
            Environment.SetEnvironmentVariable("ERP_APP_NAME", product);
            // CurrentPeriod is written as text; the Logo booking later turns it into a number with
            // int.Parse, so it must stay numeric.
            Environment.SetEnvironmentVariable("ERP_USER_CONFIG", "{\"Username\":\"LOGO\",\"UserPass\":\"1\",\"FirmNr\":7,\"CurrentPeriod\":\"3\",\"Company\":\"NETSISDB\",\"Branch\":0}");
            LoggerManager.defaultServiceUrl = serviceUrl;

            var customerManager = new CustomerManager();
            Console.WriteLine("Picked customer: " + customerManager.OpenCustomerForm());
            Console.WriteLine("Group codes: " + JsonConvert.SerializeObject(customerManager.SelectGroupCodes()));

            // The codes and currency types are comma-separated lists in one string, and the
            // balance range (100 to 10000) is also passed as text.
            var filters = new CustomerSelectModel { code1 = product == "NETSIS" ? "R1,R2" : "IST,IZM", currencyType = product == "NETSIS" ? "0,1" : "-1", balanceStart = "100", balanceEnd = "10000", companyNr = 0, firmNumber = 1 };
            Console.WriteLine("Debtors: " + JsonConvert.SerializeObject(customerManager.SelectSheetPaymentCustomers(filters)));
            Console.WriteLine("Parameter lists: " + JsonConvert.SerializeObject(new ParameterManager().selectErpParameterSelectList()));

            // Wait blocks until the log post has finished. If the task faults, Wait throws an
            // AggregateException, and the line below never prints.
            LoggerManager.InfoLog("Example run for " + product).Wait();
            Console.WriteLine("Info log sent to " + serviceUrl);

            if (product != "NETSIS")
            {
                // The two payments use different ErpSyncType values, so both slip branches run.
                // Their amounts use ',' and '.' as the decimal mark, and the booking maps both to
                // the current culture's separator.
                var payments = new[]
                {
                    new CreditCardPostModel { orderId = 101, Ordercode = "POS_101", OrderDate = DateTime.Today, customerCode = "120.01.001", Customername = "Anadolu Gıda Ltd.", Lastamount = "1250,50", ErpSyncType = 2, ErpBankCode = "BNK.001" },
                    new CreditCardPostModel { orderId = 102, Ordercode = "POS_102", OrderDate = DateTime.Today, customerCode = "120.01.002", Customername = "Ege Tekstil A.Ş.", Lastamount = "300.00", ErpSyncType = 1, ErpBankCode = "KASA.01" },
                };
                // requestBody holds the payments as a JSON string, and the enum value is passed as
                // a plain int.
                var request = new RequestFromClientModel
                {
                    requestDetailType = (int)LogoIntegrationModelTypes.CreditCard,
                    requestBody = JsonConvert.SerializeObject(payments),
                    accessToken = Environment.GetEnvironmentVariable("COLLECTION_SERVICE_TOKEN"),
                    serviceUrl = serviceUrl
                };
                Console.WriteLine("Credit-card booking: " + new IntegrationRouter().routeIntegration(request));
            }
        }
    }
}
