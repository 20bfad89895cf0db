/*
 * Books a batch of credit-card payments into Logo through Logo Objects within one login session.
 * After logging in with the stored user configuration, it builds one slip per payment, either a
 * cash slip or an account voucher chosen by ErpSyncType. It fills the header and a single line,
 * then posts the slip. Every payment's outcome is sent to the collection service through
 * CreditCardOperations and also added to the returned list. A failure before or outside a payment
 * adds one general failure result instead. The session is always disconnected in finally.
 */
using System;
using System.Collections.Generic;
using UnityObjects;
using AlvoDex.Business.Concrete;
using AlvoDex.HelperClasses;
using AlvoDex.Integration.LogoIntegration.Abstract;
using AlvoDex.LogoApp.Models;
using AlvoDex.Model;
using AlvoDex.Model.Enum;

namespace AlvoDex.Integration.LogoIntegration.Concrete
{
    public class CreditCartIntegrationManager : ICreditCartIntegrationService
    {
        /// <summary>
        /// Books each payment into Logo through Logo Objects and reports every one to the service,
        /// successful or not; one failing payment does not stop the rest.
        /// </summary>
        public List<IntegrationResultModel> postCreditCart(List<CreditCardPostModel> creditCardPostModel, string accessToken, string serviceUrl)
        {
            // A fresh UnityApplication is created for each call and released in finally, so no
            // session outlives this method.
            UnityApplication unityApp = new UnityApplication();
            // isLoggedIn starts false so that finally calls UserLogout only after a successful
            // Login.
            bool isLoggedIn = false;

            List<IntegrationResultModel> resultModels = new List<IntegrationResultModel>();
            try
            {
                // CurrentPeriod is text and is parsed with int.Parse. A non-numeric period throws
                // before Login and ends in the outer catch, the same way a refused login does.
                UserConfig userConfig = AppHelper.Instance().GetUserConfig();
                // A failed login lands in the outer catch, which adds a single result without an
                // order id and books nothing.
                isLoggedIn = unityApp.Login(userConfig.Username, userConfig.UserPass, userConfig.FirmNr, int.Parse(userConfig.CurrentPeriod));
                if (!isLoggedIn)
                {
                    // The Logo error text becomes the message of the single failure result.
                    throw new Exception(unityApp.GetLastErrorString());
                }

                foreach (CreditCardPostModel postModel in creditCardPostModel)
                {
                    // These values are reset for each payment so that one payment's error never
                    // carries over to the next. Empty strings mean no error and no reference.
                    string errorCode = "";
                    string errorDesc = "";
                    string dbErrorDesc = "";
                    string dataReference = "";
                    bool isSuccessIntegration = false;

                    try
                    {
                        // Both ',' and '.' become the current culture's decimal separator, as in
                        // the Netsis booking.
                        string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        // Example with a ',' culture: "1250,50" stays "1250,50" and parses to
                        // 1250.5, while "300.00" becomes "300,00" and parses to 300. "1.250,50"
                        // becomes "1,250,50", which fails to parse. A null Lastamount throws here.
                        // Either failure is caught below for this payment only.
                        string lastAmountStr = postModel.Lastamount.Replace(",", decimalSeparator).Replace(".", decimalSeparator);
                        // The text is parsed as a decimal with the current culture, then converted
                        // to double for the Logo amount fields.
                        double lastAmountVal = (double)decimal.Parse(lastAmountStr);
                        // Example: "Kredi Kartı/POS_101/Anadolu Gıda Ltd." is 37 characters, so it
                        // is kept whole. A null Ordercode or Customername simply adds nothing.
                        string descText = "Kredi Kartı" + "/" + postModel.Ordercode + "/" + postModel.Customername;
                        // The description fields are cut to 50 characters.
                        descText = descText.Length > 50 ? descText.Substring(0, 50) : descText;

                        Data slip;
                        Lines lines;
                        // Any ErpSyncType other than CashAndCart takes the voucher branch. The
                        // branch decides which header fields receive the bank code and amount, and
                        // which line collection the single line goes into.
                        if (postModel.ErpSyncType == (int)LogoErpIntegrationType.CashAndCart)
                        {
                            //Kasa tahsilat fişi: the cash register is the bank code's pair
                            slip = unityApp.NewDataObject(DataObjectType.doSafeDepositTrans);
                            slip.New();
                            slip.DataFields.FieldByName("TYPE").Value = 11;
                            slip.DataFields.FieldByName("SD_CODE").Value = postModel.ErpBankCode;
                            slip.DataFields.FieldByName("AMOUNT").Value = lastAmountVal;
                            lines = slip.DataFields.FieldByName("ATTACHMENT_ARP").Lines;
                        }
                        else
                        {
                            //Kredi kartı fişi on the customer, with the POS bank account
                            slip = unityApp.NewDataObject(DataObjectType.doARAPVoucher);
                            slip.New();
                            slip.DataFields.FieldByName("TYPE").Value = 70;
                            slip.DataFields.FieldByName("BANKACC_CODE").Value = postModel.ErpBankCode;
                            slip.DataFields.FieldByName("TOTAL_CREDIT").Value = lastAmountVal;
                            lines = slip.DataFields.FieldByName("TRANSACTIONS").Lines;
                        }
                        slip.DataFields.FieldByName("NUMBER").Value = "~";
                        // .Date drops the time of day, so the slip carries only the payment's
                        // date.
                        slip.DataFields.FieldByName("DATE").Value = postModel.OrderDate.Date;
                        slip.DataFields.FieldByName("DOC_NUMBER").Value = postModel.Ordercode;
                        slip.DataFields.FieldByName("DESCRIPTION").Value = descText;

                        // AppendLine adds the line at the end, so the new line is at index Count -
                        // 1.
                        lines.AppendLine();
                        Fields line = lines[lines.Count - 1];
                        line.FieldByName("ARP_CODE").Value = postModel.customerCode;
                        // The same ErpBankCode is written on the line as on the header, in both
                        // branches.
                        line.FieldByName("BANKACC_CODE").Value = postModel.ErpBankCode;
                        line.FieldByName("DOC_NUMBER").Value = postModel.Ordercode;
                        line.FieldByName("DESCRIPTION").Value = descText;
                        line.FieldByName("CREDIT").Value = lastAmountVal;
                        // Project and salesman codes are copied as they are, even when null.
                        line.FieldByName("PROJECT_CODE").Value = postModel.Erpprojectcode;
                        line.FieldByName("SALESMAN_CODE").Value = postModel.Erpsalesmancode;
                        // A foreign payment names its currency; Logo applies its own daily rate.
                        if (postModel.Isexchangeon == true)
                        {
                            // Only set when Isexchangeon is true; null or false leaves the line
                            // without a currency. A missing Erpexchangetypeno gives 0.
                            line.FieldByName("CURR_TRANS").Value = postModel.Erpexchangetypeno.GetValueOrDefault(0);
                        }

                        // On success only the data reference is kept. On refusal, Logo's error
                        // code and both error texts are read instead, and the reference stays
                        // empty.
                        if (slip.Post())
                        {
                            isSuccessIntegration = true;
                            dataReference = slip.DataReference.ToString();
                        }
                        else
                        {
                            errorCode = slip.ErrorCode.ToString();
                            errorDesc = slip.ErrorDesc;
                            dbErrorDesc = slip.DBErrorDesc;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Parse failures and field errors leave isSuccessIntegration false and
                        // errorCode empty, and only the exception message is kept.
                        errorDesc = ex.Message;
                    }

                    // Every payment is reported with its orderId, whether booking succeeded or
                    // not.
                    CreditCardOperations.updateIntegrationFromApi(postModel.orderId, accessToken, serviceUrl, isSuccessIntegration, dataReference, dbErrorDesc, errorCode, errorDesc, dataReference);
                    // ErrorDesc joins both texts with a space, so a successful payment gives " ".
                    // ReturnResult and DocumentId both hold the data reference, which is empty on
                    // failure.
                    resultModels.Add(new IntegrationResultModel { ErrorCode = errorCode, ErrorDesc = errorDesc + " " + dbErrorDesc, IsSuccess = isSuccessIntegration, ReturnResult = dataReference, DocumentId = dataReference });
                    LoggerManager.ErrorLog(errorCode + errorDesc + " " + dbErrorDesc, null);
                }
            }
            catch (Exception exp)
            {
                // This also catches an exception thrown after some payments were processed: the
                // results already added stay in the list, this failure result is appended, and the
                // remaining payments get neither a result nor a report.
                LoggerManager.ErrorLog(exp.ToString(), null);
                resultModels.Add(new IntegrationResultModel { ErrorCode = "", ErrorDesc = exp.Message, IsSuccess = false });
            }
            finally
            {
                if (isLoggedIn) unityApp.UserLogout();
                // Disconnect runs even when Login failed or threw.
                unityApp.Disconnect();
            }
            // The list holds one entry per processed payment, plus one entry if the outer catch
            // ran. An empty payment list with a successful login gives an empty list.
            return resultModels;
        }
    }
}
