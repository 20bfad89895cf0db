/*
 * Dispatches a client request by its requestDetailType. For the credit-card type it deserializes
 * the body into a list of CreditCardPostModel and hands it to the Netsis manager or the
 * LogoIntegration manager, depending on the application name. It then returns that manager's
 * result list serialized as JSON.
 */
using System.Collections.Generic;
using AlvoDex.Integration.LogoIntegration.Abstract;
using AlvoDex.Integration.LogoIntegration.Concrete;
using AlvoDex.Integration.NetsisIntegration.Abstract;
using AlvoDex.Integration.NetsisIntegration.Concrete;
using AlvoDex.Model;
using AlvoDex.Model.ClientModels;

namespace AlvoDex.Integration
{
    public class IntegrationRouter
    {
        public string routeIntegration(RequestFromClientModel request)
        {
            string resultString = "";
            string appName = Logic.GetAppName();
            // Any other type matches no case, so the method returns an empty string.
            switch(request.requestDetailType)
            {
                case (int)LogoIntegrationModelTypes.CreditCard:
                    List<CreditCardPostModel> ccPostModel = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CreditCardPostModel>>(request.requestBody);
                    // Only the exact name "NETSIS" selects the Netsis manager; every other name,
                    // including null, goes to CreditCartIntegrationManager.
                    if (appName != "NETSIS")
                    {
                        ICreditCartIntegrationService creditCardIntegrationService = new CreditCartIntegrationManager();
                        resultString = Newtonsoft.Json.JsonConvert.SerializeObject(creditCardIntegrationService.postCreditCart(ccPostModel, request.accessToken, request.serviceUrl));
                    }
                    else
                    {
                       INetsisCreditCardIntegrationService creditCardIntegrationService = new NetsisCreditCardIntegrationManager();
                        resultString = Newtonsoft.Json.JsonConvert.SerializeObject(creditCardIntegrationService.postCreditCart(ccPostModel, request.accessToken, request.serviceUrl));
                    }
                    break;
            }
            return resultString;
        }
    }
}
