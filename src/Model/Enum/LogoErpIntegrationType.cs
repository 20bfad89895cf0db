namespace AlvoDex.Model.Enum
{
    /// <summary>
    /// How a payment is booked: CashAndCart goes to the cash register, every other type to a receipt.
    /// </summary>
    public enum LogoErpIntegrationType
    {
        CashAndCart = 1
    }
}
