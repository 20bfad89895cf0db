namespace AlvoDex.Model
{
    /// <summary>
    /// The kinds of request the app's shell hands IntegrationRouter.
    /// </summary>
    public enum LogoIntegrationModelTypes
    {
        CreditCard = 1
    }
}
