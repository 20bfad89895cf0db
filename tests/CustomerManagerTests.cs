/*
 * Drives CustomerManager against the two back ends chosen by the first argument of Session.Use.
 * The same calls give different answers for "TIGER" and "NETSIS", so every test sets the session
 * before creating a manager. OpenCustomerForm returns a JSON string that is read back into
 * CustomerModel. SelectSheetPaymentCustomers returns a result whose Data holds either a JSON array
 * of rows or the error text. Session.Values reads the entries of a returned select list, and an
 * optional second argument names the field to read.
 */
using AlvoDex.Business.Concrete;
using AlvoDex.Model.ClientModels;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlvoDex.Tests
{
    public class CustomerManagerTests
    {
        [Fact]
        public void OpenCustomerForm_ReturnsTheCheckedLogoCustomer()
        {
            Session.Use("TIGER", "2");
            var customer = JsonConvert.DeserializeObject<CustomerModel>(new CustomerManager().OpenCustomerForm());
            Assert.Equal("120.01.002", customer.code);
            Assert.Equal("Ege Tekstil A.Ş.", customer.description);
            Assert.Equal("9876543210", customer.tckn);
        }

        [Fact]
        public void OpenCustomerForm_NetsisCustomerWithoutTaxNumberFallsBackToTckn()
        {
            Session.Use("NETSIS", "M002");
            var customer = JsonConvert.DeserializeObject<CustomerModel>(new CustomerManager().OpenCustomerForm());
            Assert.Equal("M002", customer.code);
            // The test name says this customer has no tax number, so tckn must carry the fallback
            // value.
            Assert.Equal("12345678901", customer.tckn);
            Assert.Equal("ali.veli@example.com", customer.email);
        }

        [Theory]
        [InlineData("TIGER")]
        [InlineData("NETSIS")]
        public void OpenCustomerForm_NothingPickedGivesTheDefaultModel(string product)
        {
            // With an empty second argument nothing is picked, and both products return a default
            // model: null code and id 0.
            Session.Use(product, "");
            var customer = JsonConvert.DeserializeObject<CustomerModel>(new CustomerManager().OpenCustomerForm());
            Assert.Null(customer.code);
            Assert.Equal(0, customer.id);
        }

        [Fact]
        public void SelectGroupCodes_LogoListsSpecialCodesPerColumn()
        {
            Session.Use("TIGER");
            var model = new CustomerManager().SelectGroupCodes();
            Assert.Equal(new[] { "IST", "IZM" }, Session.Values(model.code1List));
            Assert.Equal(new[] { "TOPTAN", "PERAKENDE" }, Session.Values(model.code2List));
            // netsisGroupCodes stays null on TIGER and is filled only on NETSIS.
            Assert.Null(model.netsisGroupCodes);
        }

        [Fact]
        public void SelectGroupCodes_NetsisAddsGroupCodes()
        {
            Session.Use("NETSIS");
            var model = new CustomerManager().SelectGroupCodes();
            Assert.Equal(new[] { "R1", "R2" }, Session.Values(model.code1List));
            // code1List entries carry both a value and a label, and the "label" argument reads the
            // label.
            Assert.Equal(new[] { "Bayiler", "Bireysel" }, Session.Values(model.code1List, "label"));
            Assert.Equal(new[] { "BAYI", "SAHIS" }, Session.Values(model.netsisGroupCodes));
        }

        [Fact]
        public void SelectSheetPaymentCustomers_LogoFiltersCodesCurrencyAndBalance()
        {
            Session.Use("TIGER");
            // code1 is a comma-separated list, and the balance bounds travel as strings. Both
            // expected rows are the same customer at 1000, which lies inside 900..1200 and matches
            // currency "53".
            var filters = new CustomerSelectModel { code1 = "IST,IZM", currencyType = "53", balanceStart = "900", balanceEnd = "1200" };
            var result = new CustomerManager().SelectSheetPaymentCustomers(filters);
            Assert.True(result.isSuccess, result.Data);
            var rows = JArray.Parse(result.Data);
            Assert.Equal(2, rows.Count);
            Assert.All(rows, row => Assert.Equal("120.01.001", row["customercode"]));
            Assert.All(rows, row => Assert.Equal(1000.0, (double)row["toplam_borc"]));
            Assert.Equal("TIGER", rows[0]["platform"]);

            // With currencyType "-1", department "all" and no code or balance filter, three rows
            // come back, more than the filtered query returns.
            result = new CustomerManager().SelectSheetPaymentCustomers(new CustomerSelectModel { currencyType = "-1", department = "all" });
            Assert.True(result.isSuccess, result.Data);
            Assert.Equal(3, JArray.Parse(result.Data).Count);
        }

        [Fact]
        public void SelectSheetPaymentCustomers_NetsisFiltersCodesCurrencyAndBalance()
        {
            Session.Use("NETSIS");
            // One NETSIS row passes: customer M001 with amount 3500, inside the 1000..5000 range,
            // in group R1 and currency "0", for company 0 and firm 1.
            var filters = new CustomerSelectModel { code1 = "R1", currencyType = "0", balanceStart = "1000", balanceEnd = "5000", customerCode = "M001", companyNr = 0, firmNumber = 1 };
            var result = new CustomerManager().SelectSheetPaymentCustomers(filters);
            Assert.True(result.isSuccess, result.Data);
            var rows = JArray.Parse(result.Data);
            Assert.Single(rows);
            Assert.Equal("M001", rows[0]["customercode"]);
            Assert.Equal(3500.0, (double)rows[0]["amount"]);

            // Leaving out code, currency and balance filters still returns M001 alone, so unset
            // filters do not exclude it.
            result = new CustomerManager().SelectSheetPaymentCustomers(new CustomerSelectModel { customerCode = "M001", companyNr = 0, firmNumber = 1 });
            Assert.True(result.isSuccess, result.Data);
            Assert.Equal("M001", JArray.Parse(result.Data).Single()["customercode"]);
        }

        [Fact]
        public void SelectSheetPaymentCustomers_FailureComesBackAsErrorAndIsLogged()
        {
            // The period "third" makes the query fail with a FormatException. The failure is not
            // thrown: it comes back as isSuccess false with the exception text in Data.
            Session.Use("TIGER", period: "third");
            var result = new CustomerManager().SelectSheetPaymentCustomers(new CustomerSelectModel { code1 = "IST" });
            Assert.False(result.isSuccess);
            Assert.Contains("FormatException", result.Data);
            // The same failure is also written to the service log with an "error: " prefix. The
            // regex needs the exception type first and the expected marker text later in the same
            // entry.
            Assert.Matches("error: System.FormatException.*quweryyyy", Session.ServiceLog());
        }

        [Fact]
        public void strConvertToDatabaseString_QuotesEachItemAndDoublesQuotes()
        {
            // The input is split on commas, each item is wrapped in single quotes and any embedded
            // quote is doubled. "O'B" becomes 'O''B', and the leading space in " C" is kept.
            Assert.Equal("'A','O''B',' C'", new CustomerManager().strConvertToDatabaseString("A,O'B, C"));
            // Empty input still yields one quoted empty item.
            Assert.Equal("''", new CustomerManager().strConvertToDatabaseString(""));
        }
    }
}
