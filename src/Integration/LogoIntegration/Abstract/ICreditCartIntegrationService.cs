/*
 * Contract for booking a batch of credit-card payments into Logo and returning their integration
 * results.
 */
using System.Collections.Generic;
using AlvoDex.Model;

namespace AlvoDex.Integration.LogoIntegration.Abstract
{
    public interface ICreditCartIntegrationService
    {
        List<IntegrationResultModel> postCreditCart(List<CreditCardPostModel> creditCardPostModel, string accessToken, string serviceUrl);
    }
}
