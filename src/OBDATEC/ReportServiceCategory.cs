namespace OBDATEC
{
    /// <summary>
    /// The category of a customer-service (GM) report, sent to the server as its number under
    /// "type"; the report form lists them in this order.
    /// </summary>
    public enum ReportServiceCategory
    {
        Guide,
        Account,
        Suggest,
        Hackers,
        System,
        Other
    }
}
