/*
 * Covers the data layer for both products: the ERP parameter select lists built by
 * ParameterManager, raw procedure and query calls through SqlOperationManager, and exchange-rate
 * lookup in the NETSIS credit-card integration. Each test first sets the product with Session.Use,
 * and the expected values come from the data that session exposes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using AlvoDex.Business.Concrete;
using AlvoDex.Integration.NetsisIntegration.Concrete;
using Xunit;

namespace AlvoDex.Tests
{
    public class DataAccessTests
    {
        [Fact]
        public void selectErpParameterSelectList_LogoListsProjectsSalesmenSpecialAndAuthCodes()
        {
            Session.Use("TIGER");
            var model = new ParameterManager().selectErpParameterSelectList();
            Assert.Equal(new[] { "PRJ01", "PRJ02" }, Session.Values(model.ProjectCodes));
            Assert.Equal(new[] { "S01", "S02" }, Session.Values(model.SalesmanCodes));
            Assert.Equal(new[] { "POS", "WEB" }, Session.Values(model.SpecialCodes));
            Assert.Equal(new[] { "YTK1" }, Session.Values(model.AuthCodes));
            // Each product fills only its own lists: ReferenceCodes is null on TIGER, and
            // SpecialCodes is null on NETSIS.
            Assert.Null(model.ReferenceCodes);
        }

        [Fact]
        public void selectErpParameterSelectList_NetsisListsProjectsSalesmenReferencesAndSeries()
        {
            Session.Use("NETSIS");
            var model = new ParameterManager().selectErpParameterSelectList();
            Assert.Equal(new[] { "P100", "P200" }, Session.Values(model.ProjectCodes));
            // Salesman labels join code and description with " -- ", while the dekont series
            // labels in the next check use a single " - ".
            Assert.Equal(new[] { "PL1 -- Saha satış", "PL2 -- Telefonla satış" }, Session.Values(model.SalesmanCodes, "label"));
            Assert.Equal(new[] { "REF1", "REF2" }, Session.Values(model.ReferenceCodes));
            Assert.Equal(new[] { "KK - Kredi kartı dekontu", "HV - Havale dekontu" }, Session.Values(model.DekontSerialCodes, "label"));
            Assert.Null(model.SpecialCodes);
        }

        [Fact]
        public void ExecuteProcedure_RunsTheStoredProcedureWithItsParameters()
        {
            Session.Use("NETSIS");
            // Parameters go in as a name-to-value dictionary. The result is a DataSet, read here
            // as the first row of its first table, and BAKIYE matches the 3500 that the NETSIS
            // sheet-payment test sees for M001.
            var result = new SqlOperationManager().ExecuteProcedure("SP_CUSTOMER_BALANCE", new Dictionary<string, object> { { "customerCode", "M001" }, { "branch", 0 } });
            Assert.Equal(3500.0, Convert.ToDouble(result.Tables[0].Rows[0]["BAKIYE"]));
        }

        [Fact]
        public void ExecuteQuery_FailingQueryIsLoggedAndRethrown()
        {
            Session.Use("NETSIS");
            // A failing query is rethrown as SqlException and not swallowed. Its message text is
            // also written to the service log before the rethrow, and both are asserted.
            var ex = Assert.Throws<SqlException>(() => new SqlOperationManager().ExecuteQuery("select * from TBLYOK", null));
            Assert.Contains("no such table: TBLYOK", ex.Message);
            Assert.Contains("no such table: TBLYOK", Session.ServiceLog());
        }

        [Fact]
        public void GetExchangeRate_TakesTheLatestRateOnOrBeforeTheDate()
        {
            Session.Use("NETSIS");
            var manager = new NetsisCreditCardIntegrationManager();
            // The third argument names the rate column, selling or buying. Each date returns the
            // latest rate on or before it, and Data holds the rate as text without trailing zeros,
            // such as "34.1".
            Assert.Equal("34.65", manager.GetExchangeRate(new DateTime(2026, 12, 14), 1, "DOV_SATIS").Data);
            Assert.Equal("34.1", manager.GetExchangeRate(new DateTime(2026, 12, 5), 1, "DOV_ALIS").Data);
        }

        [Fact]
        public void GetExchangeRate_ZeroRateGivesErrorCarryingZero()
        {
            Session.Use("NETSIS");
            // Currency 2 has a zero rate, which is reported as a failure whose Data is still "0".
            var result = new NetsisCreditCardIntegrationManager().GetExchangeRate(new DateTime(2026, 12, 14), 2, "DOV_ALIS");
            Assert.False(result.isSuccess);
            Assert.Equal("0", result.Data);
        }
    }
}
