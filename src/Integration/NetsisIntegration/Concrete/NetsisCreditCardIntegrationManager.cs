/*
 * Posts credit-card payments into Netsis through its COM library. postCreditCart opens one company
 * session, then books each payment either as a cash slip (Kasa) or as a two-line voucher (Dekomas
 * with Dekont lines). When a payment is in foreign currency, it first converts the amount with a
 * rate from GetExchangeRate. After each payment it reports the outcome through
 * CreditCardOperations.updateIntegrationFromApi, adds an IntegrationResultModel and writes a log
 * line.
 */
using NetOpenX50;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.InteropServices;
using AlvoDex.Business.Abstract;
using AlvoDex.Business.Concrete;
using AlvoDex.HelperClasses;
using AlvoDex.Integration.NetsisIntegration.Abstract;
using AlvoDex.LogoApp.Models;
using AlvoDex.Model;
using AlvoDex.Model.Enum;
using AlvoDex.Model.Results;

namespace AlvoDex.Integration.NetsisIntegration.Concrete
{
    public class NetsisCreditCardIntegrationManager : INetsisCreditCardIntegrationService
    {
        /// <summary>
        /// Returns one result per payment, in input order. A failure of the config, the company
        /// session or the post-loop header adds one more failed entry with no ERP number.
        /// </summary>
        public List<IntegrationResultModel> postCreditCart(List<CreditCardPostModel> creditCardPostModel, string accessToken, string serviceUrl)
        {
            // Each Kasa is released once booked; the other COM objects created from this kernel
            // are released in the finally block.
            Kernel kernel = (Kernel)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("65EB3876-89FF-459F-BF24-02E8DD7F2DB2")));
            Sirket sirket = null;
            Dekont dekont = null;
            Dekomas dekomas = null;

            List<IntegrationResultModel> resultModels = new List<IntegrationResultModel>();
            try
            {
                UserConfig Userconfig = AppHelper.Instance().GetUserConfig();
                // The company is opened once and shared by every document built below, so a login
                // failure jumps to the outer catch and no payment is processed.
                sirket = kernel.yeniSirket(TVTTipi.vtMSSQL, Userconfig.Company, "TEMELSET", "", Userconfig.Username, Userconfig.UserPass, Userconfig.Branch);
                AppHelper appHelper = new AppHelper();
                string trustedUpkey = appHelper.GetNetsisTrustedUpkey();
                // The key is set on the kernel after the company is opened and before any document
                // is created.
                kernel.HashCode = trustedUpkey;

                foreach (CreditCardPostModel postModel in creditCardPostModel)
                {
                    // These values are reset for each payment, so a failed entry does not inherit
                    // the previous entry's number or message.
                    string docNo = "";
                    string errorDesc = "";
                    string returnResult = "";
                    string erpFisNo = "";
                    bool isSuccessIntegration = false;
                    int dekontNo = 0;

                    // A failure in here is confined to this payment: the catch keeps its message
                    // and the loop goes on with the next payment.
                    try
                    {
                        //Döviz ise
                        string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        // Both ',' and '.' become the current culture's decimal separator, so
                        // "150.75" and "150,75" both parse as 150.75. A value with a thousands
                        // mark, such as "1.500,75", ends up with two separators, and decimal.Parse
                        // throws, failing the entry.
                        string lastAmountStr = postModel.Lastamount.Replace(",", decimalSeparator).Replace(".", decimalSeparator);
                        decimal lastAmountVal = decimal.Parse(lastAmountStr);
                        string descText = "Kredi Kartı" + "/" + postModel.Ordercode + "/" + postModel.Customername;
                        double erpCurrValue = 0;
                        if (postModel.Isexchangeon == true)
                        {
                            IDataResult<string> exchangeRateResult = GetExchangeRate(postModel.OrderDate, postModel.Erpexchangetypeno, postModel.Erpexchangetype);

                            if (exchangeRateResult.isSuccess == false)
                            {
                                isSuccessIntegration = false;
                                // The exception is caught below, so the payment is reported as
                                // failed with this message.
                                throw new Exception("Günlük Döviz Kuru Alınamadı");
                            }
                            else
                            {
                                decimal exchangeRate = Convert.ToDecimal(Convert.ToDouble(exchangeRateResult.Data));
                                // Rates above 1 divide the amount and other rates multiply it:
                                // 1000 at rate 20 gives 50, and 1000 at rate 0.05 also gives 50.
                                if (exchangeRate > 1)
                                {
                                    erpCurrValue = (double)(lastAmountVal / exchangeRate);
                                }
                                else
                                {
                                    erpCurrValue = (double)(lastAmountVal * exchangeRate);
                                }


                                //Dekont açıklaması doldurma işlemleri

                                var splitOrder = postModel.Ordercode.Split('_');
                                // Ordercode must contain '_'; without it, index 1 is out of range
                                // and the payment fails.
                                var fNO = splitOrder[1];
                                var erpCurrValStr = erpCurrValue.ToString("N2");
                                // The room left for the customer name keeps the description within
                                // 50 characters. With fNO "123", amount text "50.00" and symbol
                                // "USD", the fixed parts take 17 characters, leaving 33. If the
                                // fixed parts exceed 50, the length goes negative and Substring
                                // throws.
                                var customerNameLength = 50 - ("POS/" + fNO + "/" + "x" + erpCurrValStr + postModel.Erpexchangesymbol).Length;
                                var customerName = postModel.Customername.Length > customerNameLength ? postModel.Customername.Substring(0, customerNameLength) : postModel.Customername;
                                descText = "POS/" + fNO + "/" + customerName + "x" + erpCurrValStr + postModel.Erpexchangesymbol;
                            }

                        }


                        // CashAndCart payments become a single cash slip; every other sync type
                        // becomes a voucher.
                        if (postModel.ErpSyncType == (int)LogoErpIntegrationType.CashAndCart)
                        {
                            //Kasa Fişi
                            Kasa kasa = kernel.yeniKasa(sirket);
                            // The slip number is cut to 15 characters, and both descriptions below
                            // are cut to 50.
                            kasa.Fisno = postModel.Ordercode.Length > 15 ? postModel.Ordercode.Substring(0, 15) : postModel.Ordercode; // POS ordercode
                            kasa.Kod = postModel.customerCode;
                            kasa.Tarih = postModel.OrderDate.Date;
                            kasa.KsMas_Kod = postModel.ErpBankCode; //POS Banka Kasa Kodu Eşleştirme Ekranındaki BankaKASA Kodu         
                            kasa.Rapor_Kodu2 = "";
                            kasa.Aciklama = descText.Length > 50 ? descText.Substring(0, 50) : descText;
                            string bankJournalText = "TAH.F_NO:" + postModel.Ordercode;
                            kasa.BankaYevmiyeAciklama = bankJournalText.Length > 50 ? bankJournalText.Substring(0, 50) : bankJournalText;
                            kasa.Plasiyer_Kodu = postModel.Erpsalesmancode;
                            kasa.ReferansKodu = postModel.Erpreferencecode;
                            kasa.Tutar = (double)lastAmountVal;
                            // The currency type stays 0 unless exchange is on. Even then, a
                            // missing exchange type number also yields 0.
                            kasa.DovizTipi = 0;
                            if (postModel.Isexchangeon == true)
                            {
                                kasa.DovizTipi = postModel.Erpexchangetypeno.GetValueOrDefault(0);
                                kasa.DovizTut = erpCurrValue;
                            }
                            kasa.Proje_Kodu = postModel.Erpprojectcode;
                            kasa.IO = "G";
                            kasa.Tip = "C";
                            kasa.OnayTipi = "A"; // Tamamlı müşteri 
                            kasa.Cari_Muh = "C";

                            //FORCE UPDATE ID
                            kasa.Yedek9 = postModel.orderId;

                            // Islem's return value is the success flag. A false return sets no
                            // message, so that payment is reported failed with an empty
                            // description.
                            isSuccessIntegration = kasa.Islem(TKasaIslem.tkFaturaKayit);
                            erpFisNo = kasa.Sira.ToString(); //sirano
                            Marshal.ReleaseComObject(kasa);
                        }
                        else
                        {
                            dekomas = kernel.yeniDekomas(sirket);
                            // The number drawn for this serial is set on the first line and is
                            // also reported as DocumentId.
                            dekontNo = dekomas.YeniNumaraAl(postModel.Erpdocumentserialcode);
                            dekomas.Seri_No = postModel.Erpdocumentserialcode;
                            dekomas.OtoVadeGunu = false;
                            // The first line posts the amount on the customer code with B_A "A".
                            // The second line, added below, posts the same amount on the bank code
                            // with B_A "B".
                            dekont = dekomas.KalemEkle(TDekontTip.dekCari);

                            dekont.Dekont_No = dekontNo;
                            dekont.Tutar = (double)lastAmountVal;
                            dekont.DovTL = "T";
                            // In foreign currency, both lines carry the converted amount and the
                            // type, and they switch DovTL from "T" to "D".
                            if (postModel.Isexchangeon == true)
                            {
                                dekont.DOVTUT = erpCurrValue;
                                dekont.DOVTIP = postModel.Erpexchangetypeno.GetValueOrDefault(0);
                                dekont.DovTL = "D";
                            }
                            dekont.B_A = "A";
                            dekont.Kod = postModel.customerCode;
                            dekont.C_M = "C";
                            dekont.OnayTipi = "A"; // Tamamlı
                            dekont.Proje_Kodu = postModel.Erpprojectcode;
                            dekont.Referans = postModel.Erpreferencecode;
                            dekont.ValorTrh = postModel.OrderDate.Date;
                            dekont.Tarih = postModel.OrderDate;
                            dekont.ValorGun = postModel.Valordate.GetValueOrDefault(0);
                            dekont.Kdv_Dahil = "H";
                            dekont.Yedek1 = "H";
                            dekont.Fisno = postModel.Ordercode;
                            dekont.DEPO_KODU = 0;
                            dekont.Belge_Tipi = "Dekont";
                            dekont.Odeme_Turu = "Kredi Kartı";
                            dekont.Aciklama1 = descText;
                            dekont.Plasiyer = postModel.Erpsalesmancode;
                            // The second line's type follows Isbanktoaccount, and C_M below is set
                            // to match it: "M" for an accounting line, "B" for a bank line.
                            dekont = dekomas.KalemEkle(postModel.Isbanktoaccount == true ? TDekontTip.dekMuhasebe : TDekontTip.dekBanka);
                            dekont.Seri_No = postModel.Erpdocumentserialcode;
                            dekont.Tutar = (double)lastAmountVal;
                            dekont.DovTL = "T";
                            if (postModel.Isexchangeon == true)
                            {
                                dekont.DOVTUT = erpCurrValue;
                                dekont.DOVTIP = postModel.Erpexchangetypeno.GetValueOrDefault(0);
                                dekont.DovTL = "D";
                            }
                            dekont.B_A = "B";
                            dekont.OnayTipi = "A"; // Tamamlı
                            dekont.Kdv_Dahil = "H";
                            dekont.Yedek1 = "H";
                            dekont.Kod = postModel.ErpBankCode; //POS Banka Kasa Kodu Eşleştirme Ekranındaki BankaKASA Kodu                                               
                            dekont.C_M = postModel.Isbanktoaccount == true ? "M" : "B";
                            dekont.ValorTrh = postModel.OrderDate.Date;
                            dekont.Tarih = postModel.OrderDate;
                            dekont.ValorGun = postModel.Valordate.GetValueOrDefault(0);
                            dekont.Proje_Kodu = postModel.Erpprojectcode;
                            dekont.Referans = postModel.Erpreferencecode;
                            dekont.Fisno = postModel.Ordercode;
                            dekont.DEPO_KODU = 0;
                            dekont.Belge_Tipi = "Dekont";
                            dekont.Odeme_Turu = "Kredi Kartı";
                            dekont.Aciklama1 = descText;
                            dekont.Plasiyer = postModel.Erpsalesmancode;
                            // The success flag turns true only if Tamamla returns without an
                            // exception.
                            dekomas.Tamamla();
                            isSuccessIntegration = true;
                            // The ERP number reported for a voucher is the header's Dekont_No,
                            // read after completion.
                            erpFisNo = dekomas.Dekont_No.ToString();

                        }
                    }
                    catch (Exception ex)
                    {
                        errorDesc = ex.Message;

                    }

                    // Arguments go by position. The ERP number is sent as ReturnResult,
                    // returnResult as DBErrorDesc, docNo as ErrorCode and errorDesc as ErrorDesc,
                    // while ErpFisNo is sent empty. The returned IResult is not examined, so a
                    // failed report leaves this entry's result unchanged.
                    CreditCardOperations.updateIntegrationFromApi(postModel.orderId, accessToken, serviceUrl, isSuccessIntegration, erpFisNo, returnResult, docNo, errorDesc, "");
                    // DocumentId stays "0" for cash slips, because dekontNo is set only on the
                    // voucher path.
                    resultModels.Add(new IntegrationResultModel { ErrorCode = docNo, ErrorDesc = errorDesc + " " + returnResult, IsSuccess = isSuccessIntegration, ReturnResult = erpFisNo, DocumentId = dekontNo.ToString() });
                    LoggerManager.ErrorLog(docNo + errorDesc + " " + returnResult, null);
                }
                if (dekomas != null) Marshal.ReleaseComObject(dekomas);
                // This fresh header is not used for any payment; the finally block releases it.
                dekomas = kernel.yeniDekomas(sirket);

            }
            catch (Exception exp)
            {
                // Reached when the config, the session or the post-loop header fails. Results
                // already collected are kept, and one failed entry is added.
                LoggerManager.ErrorLog(exp.ToString(), null);
                resultModels.Add(new IntegrationResultModel { ErrorCode = "", ErrorDesc = exp.Message, IsSuccess = false });
            }
            finally
            {
                if (dekomas != null) Marshal.ReleaseComObject(dekomas);
                if (dekont != null) Marshal.ReleaseComObject(dekont);
                if (sirket != null) Marshal.ReleaseComObject(sirket);
                // The Netsis library is freed before the kernel itself is released.
                kernel.FreeNetsisLibrary();
                Marshal.ReleaseComObject(kernel);
            }
            return resultModels;


        }

        /// <summary>
        /// Finds the latest rate row for the exchange type dated on or before the order date. It
        /// returns the column named by Erpexchangetype as text, and reports success only when that
        /// cell is non-zero.
        /// </summary>
        public IDataResult<string> GetExchangeRate(DateTime orderDate, int? Erpexchangetypeno, string Erpexchangetype)
        {
            string dov_res = "0";
            bool _dov = false;
            string sqlStr = "select TARIH, SIRA, DOV_ALIS, DOV_SATIS, EFF_ALIS, EFF_SATIS from NETSIS..DOVIZ  where SIRA = @SIRA and " +
                " TARIH<=@TARIH order by TARIH desc";
            Dictionary<string, object> sqlParams = new Dictionary<string, object>();
            // A missing type number becomes NULL, which matches no row in SIRA = @SIRA.
            sqlParams.Add("SIRA", Erpexchangetypeno.HasValue ? (object)Erpexchangetypeno.Value : DBNull.Value);
            sqlParams.Add("TARIH", orderDate);


            ISqlOperationService sqlOperationService = new SqlOperationManager();
            DataTable dovTable = sqlOperationService.ExecuteQuery(sqlStr, sqlParams);
            // With no matching row, Rows[0] throws. postCreditCart then records that payment as
            // failed with the indexing message, not the rate message.
            DataRow dovResRow = dovTable.Rows[0];

            // Spaces are stripped before matching; apart from that, the type must equal one of the
            // four column names exactly, case included.
            string ex_rate = Erpexchangetype.Replace(" ", "");
            switch (ex_rate)
            {
                case "DOV_ALIS":
                    // A DBNull cell passes the null check, and decimal.Parse of its empty text
                    // then throws. A zero rate, or an unknown column name, leaves a failed result
                    // carrying "0".
                    if (dovResRow["DOV_ALIS"] != null && decimal.Parse(dovResRow["DOV_ALIS"].ToString()) != 0)
                    {
                        _dov = true;
                        dov_res = dovResRow["DOV_ALIS"].ToString();
                    }

                    break;
                case "DOV_SATIS":
                    if (dovResRow["DOV_SATIS"] != null && decimal.Parse(dovResRow["DOV_SATIS"].ToString()) != 0)
                    {
                        _dov = true;
                        dov_res = dovResRow["DOV_SATIS"].ToString();
                    }

                    break;
                case "EFF_ALIS":
                    if (dovResRow["EFF_ALIS"] != null && decimal.Parse(dovResRow["EFF_ALIS"].ToString()) != 0)
                    {
                        _dov = true;
                        dov_res = dovResRow["EFF_ALIS"].ToString();
                    }

                    break;
                case "EFF_SATIS":
                    if (dovResRow["EFF_SATIS"] != null && decimal.Parse(dovResRow["EFF_SATIS"].ToString()) != 0)
                    {
                        _dov = true;
                        dov_res = dovResRow["EFF_SATIS"].ToString();
                    }

                    break;
                default:
                    _dov = false;
                    break;
            }

            // The rate is returned as the cell's text, and the caller converts it with the current
            // culture.
            if (_dov == true)
                return new SuccessDataResult<string>(dov_res);
            else
                return new ErrorDataResult<string>(dov_res);
        }
    }
}
