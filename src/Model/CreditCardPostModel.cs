/*
 * Holds one payment's fields as received. The Logo booking reads the order, customer, amount, sync
 * type, bank, project, salesman and currency fields, and parses the amount from its text form.
 */
using System;

namespace AlvoDex.Model
{
    /// <summary>
    /// One credit-card payment, as the collection service sends it to be booked into the ERP.
    /// </summary>
    public class CreditCardPostModel
    {
        public int orderId { get; set; }
        public string Ordercode { get; set; }
        public DateTime OrderDate { get; set; }
        public string customerCode { get; set; }
        public string Customername { get; set; }
        /// <summary>
        /// Decimal text whose mark may be ',' or '.'; the booking normalises it before parsing.
        /// </summary>
        public string Lastamount { get; set; }
        /// <summary>
        /// Compared with LogoErpIntegrationType.CashAndCart to choose between a cash slip and an
        /// account voucher.
        /// </summary>
        public int ErpSyncType { get; set; }
        public string ErpBankCode { get; set; }
        public bool? Isbanktoaccount { get; set; }
        public string Erpdocumentserialcode { get; set; }
        public string Erpprojectcode { get; set; }
        public string Erpsalesmancode { get; set; }
        public string Erpreferencecode { get; set; }
        public int? Valordate { get; set; }
        /// <summary>
        /// Nullable; only an explicit true makes the booking set the line's currency from
        /// Erpexchangetypeno.
        /// </summary>
        public bool? Isexchangeon { get; set; }
        public int? Erpexchangetypeno { get; set; }
        public string Erpexchangetype { get; set; }
        public string Erpexchangesymbol { get; set; }
    }
}
