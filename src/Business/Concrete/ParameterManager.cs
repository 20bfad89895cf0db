/*
 * Loads the dropdown lists for ERP parameters and returns each one as JSON text in an
 * ErrorParameterSelectListModel. The queries switch between two schemas based on
 * Logic.GetAppName(). Project and salesman lists are always filled. The third and fourth queries
 * fill ReferenceCodes and DekontSerialCodes on the NETSIS branch, and SpecialCodes and AuthCodes
 * otherwise, so two of those four properties stay unset on each call.
 */
namespace AlvoDex.Business.Concrete
{
    using Abstract;
    using Model;
    using Model.LogoModel;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Data;
    using Models = LogoApp.Models;

    public class ParameterManager : IParameterService
    {
        private ISqlOperationService sqlOperationService;

        /// <summary>
        /// Reset to an empty dictionary for each call. None of the queries here take parameters.
        /// </summary>
        private Dictionary<string, object> Params;

        



        public ParameterManager()
        {
            sqlOperationService = new SqlOperationManager();
           

        }



        /// <summary>
        /// Runs four queries one after another on the same DataTable variable. Each result is
        /// serialized by Json.NET into an array of {value, label} objects before the variable is
        /// reused. A failing query propagates the exception to the caller after SqlOperationManager
        /// logs it.
        /// </summary>
        public ErpParameterSelectListModel selectErpParameterSelectList()
        {
            ErpParameterSelectListModel model = new ErpParameterSelectListModel();
            Params = new Dictionary<string, object>();
            string product = Logic.GetAppName();

            Models.UserConfig userConfig = Services.AppOperationServices.getUserInformation();
            string firmaNo = userConfig.FirmNr.ToString("000");
            // Proje listesini çekme
            string query = "select CODE as value, NAME as label from " +
                " LG_" + firmaNo + "_PROJECT ";

            if(product == "NETSIS")
            {
                // The project code is used as both label and value here.
                query = "select PROJE_KODU as label, PROJE_KODU as value" +
                       " from TBLPROJE";
            }

            DataTable dataTable = sqlOperationService.ExecuteQuery(query, Params);
            model.ProjectCodes = JsonConvert.SerializeObject(dataTable);


            // Plasiyer listesini çekme
            query = "select CODE as value, DEFINITION_ as label from " +
                " LG_SLSMAN";
            if (product == "NETSIS")
            {
                query = "select PLASIYER_KODU as value, PLASIYER_KODU + ' -- '+ dbo.TRK(PLASIYER_ACIKLAMA) as label from " +
                " TBLCARIPLASIYER";
            }

            dataTable = sqlOperationService.ExecuteQuery(query, Params);
            model.SalesmanCodes = JsonConvert.SerializeObject(dataTable);


            // Özel kod listesini çekme
             query = "  select (SPECODE +' - '+ DEFINITION_) as label, SPECODE as value from " +
                " LG_" + firmaNo + "_SPECODES where CODETYPE =1 and SPECODETYPE = 44";

            if(product == "NETSIS")
            {
                query = "select GRUP_KOD as value, GRUP_KOD +' - '+ dbo.TRK(GRUP_ISIM) label from TBLMUHAREF";
                dataTable = sqlOperationService.ExecuteQuery(query, Params);
                model.ReferenceCodes = JsonConvert.SerializeObject(dataTable);
            }
            else
            {
                dataTable = sqlOperationService.ExecuteQuery(query, Params);
                model.SpecialCodes = JsonConvert.SerializeObject(dataTable);
            }
            



            query = "  select (SPECODE +' - '+ DEFINITION_) as label, SPECODE as value from " +
              " LG_" + firmaNo + "_SPECODES where CODETYPE =2 and SPECODETYPE = 44";

            if(product == "NETSIS")
            {
                query = "select SERI_NO as value, SERI_NO + ' - ' +dbo.TRK(ACIKLAMA)  label from TBLDEKSERI";
                dataTable = sqlOperationService.ExecuteQuery(query, Params);
                model.DekontSerialCodes = JsonConvert.SerializeObject(dataTable);

            }
            else
            {
                dataTable = sqlOperationService.ExecuteQuery(query, Params);
                model.AuthCodes = JsonConvert.SerializeObject(dataTable);
            }



            return model;
        }
    }
}
