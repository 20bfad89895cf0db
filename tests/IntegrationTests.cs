/*
 * Exercises the card-payment flow on TIGER. CreditCardOperations.updateIntegrationFromApi reports
 * an order's outcome to the service, and CreditCartIntegrationManager books a batch of payments
 * and returns one result per payment. IntegrationRouter picks the handler from requestDetailType
 * and returns its results as JSON. The Payment helper builds the payment models that all three
 * use.
 */
using System;
using System.Collections.Generic;
using AlvoDex.Integration;
using AlvoDex.Integration.LogoIntegration.Concrete;
using AlvoDex.Model;
using AlvoDex.Model.ClientModels;
using Newtonsoft.Json;
using Xunit;

namespace AlvoDex.Tests
{
    public class IntegrationTests
    {
        [Fact]
        public void updateIntegrationFromApi_ReadsTheServicesAnswer()
        {
            Session.Use("TIGER");
            // A valid token and order id succeed, and the service log then holds an entry for that
            // order.
            Assert.True(CreditCardOperations.updateIntegrationFromApi(7, Session.Token, Session.ServiceUrl, true, "12", "", "", "", "12").isSuccess);
            Assert.Contains("order 7: ", Session.ServiceLog());

            // Order id 0 is refused with a message and no call is made for it.
            var refused = CreditCardOperations.updateIntegrationFromApi(0, Session.Token, Session.ServiceUrl, true, "12", "", "", "", "12");
            Assert.False(refused.isSuccess);
            Assert.Equal("The request names no order", refused.message);

            Assert.False(CreditCardOperations.updateIntegrationFromApi(7, "wrong", Session.ServiceUrl, true, "12", "", "", "", "12").isSuccess);
        }

        [Fact]
        public void postCreditCart_BooksCashAndCardSlipsAndRefusesOneWithoutCustomer()
        {
            Session.Use("TIGER");
            // The amounts mix comma and dot decimals, two sync types are used, and the third
            // payment has no customer code.
            var payments = new List<CreditCardPostModel>
            {
                Payment(201, "120.01.001", 1, "300,00"),
                Payment(202, "120.01.002", 2, "1250.50"),
                Payment(203, "", 2, "10"),
            };
            var results = new CreditCartIntegrationManager().postCreditCart(payments, Session.Token, Session.ServiceUrl);

            // Results come back in input order, one per payment, so the third payment fails
            // without stopping the other two.
            Assert.Equal(new[] { true, true, false }, results.ConvertAll(r => r.IsSuccess));
            Assert.NotEqual("", results[0].DocumentId);
            Assert.NotEqual(results[0].DocumentId, results[1].DocumentId);
            Assert.Equal("", results[2].DocumentId);
            // The refused payment gets error code "1" and a description naming ARP_CODE. Its
            // outcome is still reported to the service, as the next check shows.
            Assert.Equal("1", results[2].ErrorCode);
            Assert.Contains("ARP_CODE", results[2].ErrorDesc);
            Assert.Contains("order 203: ", Session.ServiceLog());
        }

        [Fact]
        public void postCreditCart_FailedLoginGivesOneFailedResult()
        {
            // An empty user makes the login fail, and the whole batch then yields a single failed
            // result, not one per payment.
            Session.Use("TIGER", user: "");
            var results = new CreditCartIntegrationManager().postCreditCart(new List<CreditCardPostModel> { Payment(204, "120.01.001", 1, "5") }, Session.Token, Session.ServiceUrl);
            Assert.False(Assert.Single(results).IsSuccess);
            Assert.Contains("Login failed", results[0].ErrorDesc);
        }

        [Fact]
        public void routeIntegration_SendsCreditCardsOnTigerToTheLogoBooking()
        {
            Session.Use("TIGER");
            var request = new RequestFromClientModel
            {
                requestDetailType = (int)LogoIntegrationModelTypes.CreditCard,
                requestBody = JsonConvert.SerializeObject(new[] { Payment(205, "120.01.002", 2, "99,90") }),
                accessToken = Session.Token,
                serviceUrl = Session.ServiceUrl
            };
            // routeIntegration returns the manager's result list as a JSON string.
            var results = JsonConvert.DeserializeObject<List<IntegrationResultModel>>(new IntegrationRouter().routeIntegration(request));
            Assert.True(Assert.Single(results).IsSuccess);

            // An unknown request type such as 99 makes routeIntegration return an empty string.
            request.requestDetailType = 99;
            Assert.Equal("", new IntegrationRouter().routeIntegration(request));
        }

        /// <summary>
        /// Every payment shares a fixed date and bank code, and its order code is "POS_" followed
        /// by the id.
        /// </summary>
        private static CreditCardPostModel Payment(int orderId, string customerCode, int syncType, string amount)
        {
            return new CreditCardPostModel { orderId = orderId, Ordercode = "POS_" + orderId, OrderDate = new DateTime(2026, 12, 14), customerCode = customerCode, Customername = "Müşteri " + orderId, Lastamount = amount, ErpSyncType = syncType, ErpBankCode = "BNK.001" };
        }
    }
}
