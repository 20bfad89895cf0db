/*
 * Netsis contract for booking credit-card payments, with the same inputs and results as the Logo
 * one.
 */
using System.Collections.Generic;
using AlvoDex.Model;

namespace AlvoDex.Integration.NetsisIntegration.Abstract
{
    public interface INetsisCreditCardIntegrationService
    {
        List<IntegrationResultModel> postCreditCart(List<CreditCardPostModel> creditCardPostModel, string accessToken, string serviceUrl);
    }
}
