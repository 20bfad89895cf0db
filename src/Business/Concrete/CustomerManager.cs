/*
 * Looks up customer records in one of two database schemas and returns them as JSON. The schema is
 * chosen by comparing Logic.GetAppName() with "NETSIS". OpenCustomerForm opens a host picker,
 * reads the chosen key back and loads that one customer. SelectGroupCodes fills five group-code
 * dropdown lists. SelectSheetPaymentCustomers turns a CustomerSelectModel into a filtered balance
 * query. Each method replaces the shared Params dictionary and passes it to the
 * SqlOperationManager made in the constructor, so calls on one instance must not overlap.
 */
namespace AlvoDex.Business.Concrete
{
    using Business.Abstract;
    using Helper;
    using HelperClasses;
    using Model.ClientModels;
    using Model.Results;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using Models = LogoApp.Models;

    public class CustomerManager : ICustomerService
    {
        /// <summary>
        /// Made in the constructor. That SqlOperationManager reads its connection string once, when
        /// it is built.
        /// </summary>
        private ISqlOperationService sqlOperationService;

        /// <summary>
        /// Named SQL parameters for the query being built. Each public method replaces it with a
        /// new empty dictionary, so values from an earlier call never leak into the next one.
        /// </summary>
        private Dictionary<string, object> Params;




        public CustomerManager()
        {
            sqlOperationService = new SqlOperationManager();


        }

        



        /// <summary>
        /// Both branches only set query and its parameter when the user actually picked a customer.
        /// Otherwise query stays empty, no SQL runs, and the JSON of a default CustomerModel comes
        /// back.
        /// </summary>
        public string OpenCustomerForm()
        {
            var appHelper = new AppHelper();
            CustomerModel customerModel = new CustomerModel();
            var product = Logic.GetAppName();

            Params = new Dictionary<string, object>();
            
            var query = "";
            if (product == "NETSIS")
            {
                // The picker is built on view CARIANA with four text columns. The JSON it returns
                // carries the picked code in result_Data.
                Models.NetsisNetLookUp lookUp = new Models.NetsisNetLookUp();

                lookUp.LookUpFields.Add(new Models.NetsisLookUpFields()
                {
                    FieldCaption = "Cari Kodu",
                    FieldName = "CARI_KOD",
                    FieldType = 1

                }
                );
                lookUp.LookUpFields.Add(new Models.NetsisLookUpFields()
                {
                    FieldCaption = "Cari Ismi",
                    FieldName = "CARI_ISIM",
                    FieldType = 1

                }
                );
                lookUp.LookUpFields.Add(new Models.NetsisLookUpFields()
                {
                    FieldCaption = "Cari Telefon",
                    FieldName = "CARI_TEL",
                    FieldType = 1

                }
                );
                lookUp.LookUpFields.Add(new Models.NetsisLookUpFields()
                {
                    FieldCaption = "Cari Email",
                    FieldName = "EMAIL",
                    FieldType = 1

                }
                );

                lookUp.LookUpCation = "Cari Rehber";
                lookUp.ReturnIndex = 1;
                lookUp.ViewName = "CARIANA";
                string result = AppHelper.Instance().OpenLookUp(lookUp);
                Model.ErpHostedNetsisResponse customer = JsonConvert.DeserializeObject<Model.ErpHostedNetsisResponse>(result);
                // An empty result_Data or "0" counts as no selection, so no query is built.
                if(!string.IsNullOrEmpty(customer.result_Data) && customer.result_Data != "0")
                {
                    // NULLIF turns an empty VERGI_NUMARASI into NULL, and ISNULL then falls back
                    // to TCKIMLIKNO from the joined table. For example, VERGI_NUMARASI '' with
                    // TCKIMLIKNO '123' gives TAXNR '123'. The left join keeps customers that have
                    // no TBLCASABITEK row, and their TAXNR is then NULL.
                    query = "select cas.CARI_KOD as CODE,ISNULL(NULLIF(cas.VERGI_NUMARASI,''),EK.TCKIMLIKNO) as TAXNR ,cas.CARI_TEL as TELNRS1,cas.EMAIL as EMAILADDR,dbo.TRK(cas.CARI_ISIM) as DEFINITION_ " +
                        " from TBLCASABIT cas left outer join TBLCASABITEK EK ON cas.CARI_KOD = EK.CARI_KOD " +
                        " where  cas.CARI_KOD =@customerCode";
                    Params.Add("customerCode", customer.result_Data);
                }
            }
            else
            {
                string report = "531";
                string parametres = "0"; 
                // This branch opens host form "531" in check mode and reads the ticked record ids
                // from the returned JSON.
                string result = appHelper.OpenForm(report, AppHelper.ModeTypes.check, parametres);
                Model.ErpHostedResponse customer = JsonConvert.DeserializeObject<Model.ErpHostedResponse>(result);

                // Only the first ticked id is used, even when several were ticked.
                if (customer.checkedIds.Count > 0)
                {
                    Models.UserConfig userConfig = Services.AppOperationServices.getUserInformation();
                    // The firm number is zero-padded to three digits to build the table name. For
                    // example, firm 7 becomes "007", giving LG_007_CLCARD.
                    string firmaNo = userConfig.FirmNr.ToString("000");
                    query = "select LOGICALREF, CODE, TAXNR, TELNRS1, EMAILADDR, DEFINITION_ from LG_" + firmaNo + "_CLCARD where  LOGICALREF = @logicalRef";
                    Params.Add("logicalRef", customer.checkedIds[0]);
                }
            }

            // Only the first row is read. If the key matches no row, Rows[0] throws and the
            // exception leaves the method. A NULL cell becomes "" through DBNull.ToString().
            if(!string.IsNullOrEmpty(query))
            {
                DataTable dataTable = sqlOperationService.ExecuteQuery(query, Params);
                customerModel.code = dataTable.Rows[0]["CODE"].ToString();
                customerModel.description = dataTable.Rows[0]["DEFINITION_"].ToString();
                // id is always 0 on both paths; the record key is not copied into the model.
                customerModel.id = 0;
                customerModel.tckn = dataTable.Rows[0]["TAXNR"].ToString();
                customerModel.email = dataTable.Rows[0]["EMAILADDR"].ToString();
                customerModel.phone = dataTable.Rows[0]["TELNRS1"].ToString();
            }

            return JsonConvert.SerializeObject(customerModel);
        }

        /// <summary>
        /// Each of the five lists, code1List to code5List, comes from its own query. In the
        /// non-NETSIS branch, list n reads LG_&lt;firm&gt;_SPECODES rows with SPECODETYPE 26 and
        /// SPETYPn = 1. In the NETSIS branch it reads TBLCARIKODn. Each DataTable is serialized by
        /// Json.NET into an array of {label, value} objects. The method runs six queries with
        /// NETSIS and five otherwise.
        /// </summary>
        public Model.GroupCodeModel SelectGroupCodes ()
        {
            Model.GroupCodeModel model = new Model.GroupCodeModel();
            Params = new Dictionary<string, object>();
            string product = Logic.GetAppName();

            // The user config is read on both branches, but only the non-NETSIS queries use the
            // firm number.
            Models.UserConfig userConfig = Services.AppOperationServices.getUserInformation();
            string firmaNo = userConfig.FirmNr.ToString("000");

            // The label joins the code and its name. For example, SPECODE 'A1' with DEFINITION_
            // 'North' gives 'A1 - North', while value stays 'A1'.
            string query = "  select (SPECODE +' - '+ DEFINITION_) as label, SPECODE as value from " +
                " LG_" + firmaNo + "_SPECODES where SPECODETYPE =26 and SPETYP1 =1";

            if(product == "NETSIS")
            {
                query = "SELECT GRUP_KOD as value, dbo.TRK(GRUP_ISIM) as label  FROM TBLCARIKOD1";
            }
            

            DataTable dataTable = sqlOperationService.ExecuteQuery(query, Params);
            model.code1List = JsonConvert.SerializeObject(dataTable);

            query = "  select (SPECODE +' - '+ DEFINITION_) as label, SPECODE as value from " +
                " LG_" + firmaNo + "_SPECODES where SPECODETYPE =26 and SPETYP2 =1";
            if (product == "NETSIS")
            {
                query = "SELECT GRUP_KOD as value, dbo.TRK(GRUP_ISIM) as label  FROM TBLCARIKOD2";
            }


            dataTable = sqlOperationService.ExecuteQuery(query, Params);
            model.code2List = JsonConvert.SerializeObject(dataTable);

            query = "  select (SPECODE +' - '+ DEFINITION_) as label, SPECODE as value from " +
                " LG_" + firmaNo + "_SPECODES where SPECODETYPE =26 and SPETYP3 =1";

            if (product == "NETSIS")
            {
                query = "SELECT GRUP_KOD as value, dbo.TRK(GRUP_ISIM) as label  FROM TBLCARIKOD3";
            }

            dataTable = sqlOperationService.ExecuteQuery(query, Params);
            model.code3List = JsonConvert.SerializeObject(dataTable);

            query = "  select (SPECODE +' - '+ DEFINITION_) as label, SPECODE as value from " +
             " LG_" + firmaNo + "_SPECODES where SPECODETYPE =26 and SPETYP4 =1";
            if (product == "NETSIS")
            {
                query = "SELECT GRUP_KOD as value, dbo.TRK(GRUP_ISIM) as label  FROM TBLCARIKOD4";
            }

            dataTable = sqlOperationService.ExecuteQuery(query, Params);
            model.code4List = JsonConvert.SerializeObject(dataTable);

            query = "  select (SPECODE +' - '+ DEFINITION_) as label, SPECODE as value from " +
             " LG_" + firmaNo + "_SPECODES where SPECODETYPE =26 and SPETYP5 =1";

            if (product == "NETSIS")
            {
                query = "SELECT GRUP_KOD as value, dbo.TRK(GRUP_ISIM) as label  FROM TBLCARIKOD5";
            }

            dataTable = sqlOperationService.ExecuteQuery(query, Params);
            model.code5List = JsonConvert.SerializeObject(dataTable);


            // netsisGroupCodes is set only in the NETSIS branch. On the other branch it keeps the
            // model's default value.
            if (product == "NETSIS")
            {
                query = "SELECT GRUP_KOD as value, dbo.TRK(GRUP_ISIM) as label  FROM TBLCAGRUP";
                dataTable = sqlOperationService.ExecuteQuery(query, Params);
                model.netsisGroupCodes = JsonConvert.SerializeObject(dataTable);
            }


            return model;
        }


        /// <summary>
        /// Turns a comma list into quoted SQL literals and doubles any embedded quote. Example:
        /// "A,O'B" becomes "'A','O''B'". Items are not trimmed, so "A, B" gives "'A',' B'". An
        /// empty string or null gives "''".
        /// </summary>
        public string strConvertToDatabaseString(string query)
        {
            List<string> splitResult = (query ?? "").Split(',').ToList();

            for (int i = 0; i < splitResult.Count(); i++)
            {
                string item = splitResult[i];
                splitResult[i] = "'" + item.Replace("'", "''") + "'";
            }

            return string.Join(",", splitResult);
        }

        /// <summary>
        /// Keeps only the comma-separated items that int.TryParse accepts and rewrites each one in
        /// invariant form, dropping the rest without notice. For example, "1, 2,x,-3" gives
        /// "1,2,-3" because TryParse allows surrounding spaces. Null, "" or a list with no valid
        /// number gives "". The result holds only integers and commas, so callers insert it
        /// directly into an IN (...) clause.
        /// </summary>
        private string strConvertToNumberList(string value)
        {
            List<string> numbers = new List<string>();

            foreach (string item in (value ?? "").Split(','))
            {
                int number;
                if (int.TryParse(item, out number))
                {
                    numbers.Add(number.ToString(CultureInfo.InvariantCulture));
                }
            }

            return string.Join(",", numbers);
        }

        /// <summary>
        /// Collects filter conditions in the query list, joins them with AND, appends them to the
        /// base query, runs it and returns the rows as JSON in a SuccessDataResult with an empty
        /// message. Any exception, including one that ExecuteQuery has already logged and rethrown,
        /// is logged again with the query text and returned as an ErrorDataResult holding the
        /// exception text.
        /// </summary>
        public IDataResult<string> SelectSheetPaymentCustomers(CustomerSelectModel customerSelectModel)
        {
            Models.UserConfig userConfig = Services.AppOperationServices.getUserInformation();

            // Filter fragments, each already written as SQL. Code filters quote their values
            // through strConvertToDatabaseString, and number filters go through
            // strConvertToNumberList.
            List<string> query = new List<string>();
            // Holds only the quoted code1 list, and only so it can be added to the error log.
            string query1 = "";
            string query2 = "";
            var product = Logic.GetAppName();
            Params = new Dictionary<string, object>();

            try
            {

                // currencyType stays 0 when the whole text is not a single integer. For example,
                // "1,2" gives 0. The NETSIS branch still filters IN(1,2) from the number list, but
                // the other branch, which needs currencyType > 0, then applies no currency filter.
                int currencyType = 0;
                int.TryParse(customerSelectModel.currencyType, out currencyType);

                if (product == "NETSIS")
                {
                    if(!string.IsNullOrEmpty(customerSelectModel.netsisGroupCode))
                    {
                        query.Add("  CS.GRUP_KODU in(" + strConvertToDatabaseString(customerSelectModel.netsisGroupCode) + ") ");
                    }

                    if(!string.IsNullOrEmpty(customerSelectModel.code1))
                    {
                        query.Add("  CS.RAPOR_KODU1 in(" + strConvertToDatabaseString(customerSelectModel.code1) + ") ");
                    }

                    if (!string.IsNullOrEmpty(customerSelectModel.code2))
                    {
                        query.Add("  CS.RAPOR_KODU2 in(" + strConvertToDatabaseString(customerSelectModel.code2) + ") ");
                    }

                    if (!string.IsNullOrEmpty(customerSelectModel.code3))
                    {
                        query.Add("  CS.RAPOR_KODU3 in(" + strConvertToDatabaseString(customerSelectModel.code3) + ") ");
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.code4))
                    {
                        query.Add("  CS.RAPOR_KODU4 in(" + strConvertToDatabaseString(customerSelectModel.code4) + ") ");
                    }

                    if (!string.IsNullOrEmpty(customerSelectModel.code5))
                    {
                        query.Add("  CS.RAPOR_KODU5 in(" + strConvertToDatabaseString(customerSelectModel.code5) + ") ");
                    }

                    // -1, or a text where no number parses, means no currency filter.
                    string currencyList = strConvertToNumberList(customerSelectModel.currencyType);
                    if (currencyType != -1 && currencyList != "")
                    {
                        query.Add("  CBAK.DOVIZ_TURU in(" + currencyList + ") ");
                    }

                    if (!string.IsNullOrEmpty(customerSelectModel.customerCode))
                    {
                        // The code is bound as a single parameter, so only an exact match of the
                        // whole string is found. A comma list is compared as one literal value.
                        query.Add("  CS.CARI_KOD in(@customerCode) ");
                        Params.Add("customerCode", customerSelectModel.customerCode);
                    }

                    string queryBalance = "";
                    if (!string.IsNullOrEmpty(customerSelectModel.balanceEnd) || !string.IsNullOrEmpty(customerSelectModel.balanceStart))
                    {
                        float startBalance = customerSelectModel.balanceStart.StringToFloat();
                        float endBalance = customerSelectModel.balanceEnd.StringToFloat();

                        // A range is applied only when at least one bound is above 0, the start is
                        // not negative and the end is not below the start. For example, 100 and
                        // 500 give BETWEEN 100 AND 500, while 500 and 100 give no balance filter.
                        // InvariantCulture makes 100.5 print with a dot, whatever the user's
                        // locale.
                        if ((startBalance > 0 || endBalance > 0) && (startBalance >= 0 && endBalance >= startBalance))
                        {
                            queryBalance = String.Format(CultureInfo.InvariantCulture, "  CBAK.BAKIYE BETWEEN {0} AND {1}", startBalance, endBalance);
                            query.Add(queryBalance);
                        }
                    }

                    string queryTemp = "";
                    if (query.Count > 0)
                    {
                        // The fragments start with AND because the base query below already has a
                        // WHERE clause.
                        queryTemp = " AND " + string.Join(" AND ", query);
                    }

                    // These two parameters are always bound on this branch, because the base query
                    // uses them.
                    Params.Add("companyNr", customerSelectModel.companyNr);
                    Params.Add("firmNumber", customerSelectModel.firmNumber);

                    query1 = strConvertToDatabaseString(customerSelectModel.code1);
                    // CBAK sums each customer's movements per currency. BAKIYE is debit minus
                    // credit, and DOVBAK adds DOVIZ_TUTAR when BORC > 0 and subtracts it
                    // otherwise. For example, rows (BORC 100, DOVIZ_TUTAR 10) and (ALACAK 30,
                    // DOVIZ_TUTAR 3) give BAKIYE 70 and DOVBAK 7. WHERE CBAK.BAKIYE >= 1 drops
                    // customers with no movements or a balance under 1. A customer with two
                    // currencies yields two rows, and erpCustomerId is a new GUID on every run.
                    query2 = "SELECT NEWID() as erpCustomerId,'NETSIS'as platform, 1 as erpToType, CS.CARI_KOD as customercode, dbo.TRK(CS.CARI_ISIM) as customername, EK.TCKIMLIKNO as vkntckn, CS.VERGI_NUMARASI as taxnumber, CS.CARI_TEL as phone, CS.EMAIL as email, CBAK.BAKIYE as firstamount, CBAK.BAKIYE as amount, CBAK.DOVIZ_TURU as foreignCurrencyType, CBAK.DOVBAK as dovizbakiye " +
                        "FROM TBLCASABIT CS " +
                        " LEFT OUTER JOIN TBLCASABITEK EK ON CS.CARI_KOD=EK.CARI_KOD " +
                        "LEFT OUTER JOIN ( " +
                        "SELECT CARI_KOD, DOVIZ_TURU, SUM(BORC)-SUM(ALACAK) BAKIYE, SUM(CASE WHEN BORC>0 THEN DOVIZ_TUTAR ELSE -DOVIZ_TUTAR END) DOVBAK " +
                        " FROM TBLCAHAR WITH (NOLOCK) WHERE SUBE_KODU=@companyNr GROUP BY CARI_KOD,DOVIZ_TURU )CBAK ON ( CS.CARI_KOD = CBAK.CARI_KOD ) " +
                        " WHERE CBAK.BAKIYE >=1 and CS.SUBE_KODU IN ( @companyNr, -1) AND CS.ISLETME_KODU=@firmNumber  " + queryTemp;
                }
                else
                {
                    if (!string.IsNullOrEmpty(customerSelectModel.code1))
                    {
                        query.Add("  CLNTC.SPECODE in(" + strConvertToDatabaseString(customerSelectModel.code1) + ") ");
                    }

                    if (!string.IsNullOrEmpty(customerSelectModel.code2))
                    {
                        query.Add("  CLNTC.SPECODE2 in(" + strConvertToDatabaseString(customerSelectModel.code2) + ") ");
                    }

                    if (!string.IsNullOrEmpty(customerSelectModel.code3))
                    {
                        query.Add("  CLNTC.SPECODE3 in(" + strConvertToDatabaseString(customerSelectModel.code3) + ") ");
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.code4))
                    {
                        query.Add("  CLNTC.SPECODE4 in(" + strConvertToDatabaseString(customerSelectModel.code4) + ") ");
                    }

                    if (!string.IsNullOrEmpty(customerSelectModel.code5))
                    {
                        query.Add("  CLNTC.SPECODE5 in(" + strConvertToDatabaseString(customerSelectModel.code5) + ") ");
                    }
                    // Here the currency filter needs the whole text to parse as one positive
                    // integer, which is then inserted as typed. For example, "53" is widened to
                    // "53, 0", and "1" gives IN(1).
                    if (currencyType > 0)
                    {
                        string selectCurrencyType = customerSelectModel.currencyType;
                        if (selectCurrencyType == "53" || selectCurrencyType == "0")
                        {
                            selectCurrencyType = "53, 0";
                        }

                        query.Add("  CLFLN.TRCURR in(" + selectCurrencyType + ") ");
                    }

                    if (!string.IsNullOrEmpty(customerSelectModel.customerCode))
                    {
                        query.Add("  CLNTC.CODE in(@customerCode) ");
                        Params.Add("customerCode", customerSelectModel.customerCode);
                    }

                    // Department and division filters take numeric lists only. An empty or
                    // unparsable list adds no condition.
                    string departmentList = strConvertToNumberList(customerSelectModel.department);
                    if (departmentList != "")
                    {
                        query.Add("  CLTOT.DEPARTMENT in(" + departmentList + ") ");
                    }

                    string divisionList = strConvertToNumberList(customerSelectModel.division);
                    if (divisionList != "")
                    {
                        query.Add("  CLTOT.DIVISION in(" + divisionList + ") ");
                    }


                    string queryBalance = "";
                    if (!string.IsNullOrEmpty(customerSelectModel.balanceEnd) || !string.IsNullOrEmpty(customerSelectModel.balanceStart))
                    {
                        float startBalance = customerSelectModel.balanceStart.StringToFloat();
                        float endBalance = customerSelectModel.balanceEnd.StringToFloat();

                        if ((startBalance > 0 || endBalance > 0) && (startBalance >= 0 && endBalance >= startBalance))
                        {
                            // This comes after the derived table tbl, so it filters its column
                            // toplam_borc, the customer's debt balance.
                            queryBalance = String.Format(CultureInfo.InvariantCulture, " WHERE toplam_borc BETWEEN {0} AND {1}", startBalance, endBalance);

                        }
                    }

                    string firmaNo = userConfig.FirmNr.ToString("000");
                    // Byte.Parse throws when the period text is not a number from 0 to 255, and
                    // that exception ends in the catch below. Period 3 becomes "03", naming
                    // LV_007_03_CLTOTFIL and LG_007_03_CLFLINE for firm 7.
                    byte period = Byte.Parse(userConfig.CurrentPeriod);
                    string periodNo = period.ToString("00");
                    string queryTemp = "";
                    if (query.Count > 0)
                    {
                        // The conditions go between the joins and GROUP BY, so they filter single
                        // rows before any sums are taken. This also makes TRCURR match per
                        // transaction line.
                        queryTemp = " Where " + string.Join(" AND ", query);
                    }


                     query1 = strConvertToDatabaseString(customerSelectModel.code1);
                     // GROUP BY includes every CLFLN column, so a customer appears once for each
                     // distinct transaction line and TOTTYP. The sums are taken over the CLTOT
                     // rows joined to that group. toplam_borc is debit minus credit when debit is
                     // larger and NULL otherwise, and HAVING drops the NULL groups. For example,
                     // 300 and 100 give 200, while 100 and 100 give no row. Results are ordered by
                     // erpToType.
                     query2 = "SELECT * FROM ( " +
                        "SELECT " +
                        "CLTOT.TOTTYP as erpToType, " +
                        " CLNTC.LOGICALREF as erpCustomerId, " +
                        "CLNTC.CODE as customercode, " +
                        "CLNTC.DEFINITION_ AS customername, " +
                        "CLNTC.TCKNO as vkntckn, " +
                        "CLNTC.TAXNR as taxnumber," +
                        "'TIGER'as platform, " +
                        "CLNTC.TELNRS1 as phone, " +
                        "CLNTC.EMAILADDR as email, " +
                        "CLNTC.CCURRENCY as foreignCurrencyType, " +
                        "SUM (CLTOT.DEBIT) as borc, " +
                        "SUM (CLTOT.CREDIT) as alacak, " +
                        "CASE WHEN SUM(CLTOT.DEBIT) > SUM (CLTOT.CREDIT) THEN SUM(CLTOT.DEBIT) - SUM (CLTOT.CREDIT) END as toplam_borc, " +
                        "CLFLN.MODULENR, " +
                        "CLFLN.DATE_, " +
                        "CLFLN.TRCODE trcode, " +
                        "CLFLN.TRANNO as tranno, " +
                        "CLFLN.SIGN as sign, " +
                        "CLFLN.TRCURR as trcurr, " +
                        "CLFLN.AMOUNT as amount, " +
                        "CLFLN.TRRATE as trrate, " +
                        "CLFLN.TRNET as trnet " +
                        " FROM LG_" + firmaNo + "_CLCARD CLNTC WITH(NOLOCK) " + // Party cards
                        "INNER JOIN " +
                        "LV_" + firmaNo + "_" + periodNo + "_CLTOTFIL CLTOT WITH(NOLOCK) ON (CLNTC.LOGICALREF = CLTOT.CARDREF) " +       // Party card rows
                        "INNER JOIN " +
                        "LG_" + firmaNo + "_" + periodNo + "_CLFLINE CLFLN WITH(NOLOCK) ON (CLNTC.LOGICALREF = CLFLN.CLIENTREF) " + // Party transactions                       
                        queryTemp + " " +
                        "GROUP BY CLTOT.TOTTYP, " +
                        "CLNTC.LOGICALREF, " +
                        "CLNTC.CODE, " +
                        "CLNTC.DEFINITION_, " +
                        "CLNTC.TCKNO, " +
                        "CLNTC.TAXNR, " +
                        "CLNTC.TELNRS1, " +
                        "CLNTC.EMAILADDR, " +
                        "CLTOT.CARDREF, " +
                        "CLNTC. CCURRENCY, " +
                        "CLNTC.SPECODE, " +
                        "CLNTC.SPECODE2, " +
                        "CLNTC.SPECODE3, " +
                        "CLNTC.SPECODE4, " +
                        "CLNTC.SPECODE5, " +
                        "CLFLN.MODULENR, " +
                        "CLFLN.DATE_, " +
                        "CLFLN.TRCODE, " +
                        "CLFLN.TRANNO, " +
                        "CLFLN.SIGN, " +
                        "CLFLN.TRCURR, " +
                        "CLFLN.AMOUNT, " +
                        "CLFLN.TRRATE, " +
                        "CLFLN.TRNET " +
                        "HAVING " +
                        "CASE WHEN SUM(CLTOT.DEBIT) > SUM (CLTOT.CREDIT) THEN SUM(CLTOT.DEBIT) - SUM (CLTOT.CREDIT) END " +
                        "IS NOT NULL) tbl " + // borcları sıfır veya alacaklı olanları kısıtlıyorum
                        "" + queryBalance +                       
                        " ORDER BY erpToType";


                }

                // Both branches end here with the same Params dictionary, which holds only the
                // parameters their query uses.
                DataTable dataTable = sqlOperationService.ExecuteQuery(query2, Params);
                
                return new SuccessDataResult<string>(JsonConvert.SerializeObject(dataTable), "");
            }
            catch (Exception ex)
            {
                // query2 is still "" when the failure happens before the query is built, for
                // example in Byte.Parse.
                LoggerManager.ErrorLog(ex.ToString() + "   quweryyyy   =  " + query2 + "     tempFilters=   "+ query1);
                return new ErrorDataResult<string>(ex.ToString());
            }



        }


    }
}
