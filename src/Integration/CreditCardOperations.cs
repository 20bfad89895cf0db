/*
 * Reports the outcome of one ERP posting back to the web service. updateIntegrationFromApi packs
 * the values into an IntegrationApiModel, posts it as JSON to the service's afterIntegrationOrder
 * endpoint with a bearer token, and turns the reply into a SuccessResult or an ErrorResult.
 */
using RestSharp;
using System;
using System.Net;
using AlvoDex.Integration.LogoIntegration.Concrete;
using AlvoDex.Model;
using AlvoDex.Model.Enum;
using AlvoDex.Model.Results;

namespace AlvoDex.Integration
{
    public class CreditCardOperations
    {

        public static IResult updateIntegrationFromApi(int orderId, string accessToken, string serviceUrl, bool isSuccess, string ReturnResult, string DBErrorDesc, string ErrorCode, string ErrorDesc, string ErpFisNo)
        {
            IntegrationApiModel integrationApiModel = new IntegrationApiModel();
            integrationApiModel.ErrorCode = ErrorCode;
            integrationApiModel.ReturnResult = ReturnResult;
            // Both texts are joined with a space even when they are empty, so two empty inputs
            // give " ".
            integrationApiModel.ErrorDesc = ErrorDesc + " " + DBErrorDesc;
            integrationApiModel.IsSuccessful = isSuccess;
            integrationApiModel.Orderid = orderId;
            integrationApiModel.ErpFisNo = ErpFisNo;

            var client = new RestClient();
            // RestSharp counts this value in milliseconds, so the call gives up after ten seconds.
            client.Timeout = 10000;
            // serviceUrl is expected without a trailing slash, because the path is appended to it
            // as is.
            var request = new RestRequest(serviceUrl + "/integration/afterIntegrationOrder", Method.POST);


            request.AddHeader("Authorization", "Bearer " + accessToken);
            request.AddHeader("Content-Type", "application/json");


            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(integrationApiModel);
            request.AddParameter("application/json", jsonString, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);


            string responseContent = response.Content;

            // Only a 200 reply is read as JSON. The service can still refuse the update there, and
            // then its message becomes the error text.
            if (response.StatusCode == HttpStatusCode.OK)
            {

                IntegrationApiResult intResult = Newtonsoft.Json.JsonConvert.DeserializeObject<IntegrationApiResult>(responseContent);

                if (intResult.isSuccess == true)
                {
                    return new SuccessResult();
                }
                else
                {
                    return new ErrorResult(intResult.message);
                }
            }
            else
            {
                // Any other status reports the client's error message, or else the reply body.
                string strResult = response.ErrorMessage ?? responseContent;
                return new ErrorResult(strResult);
            }
        }
    }
}
