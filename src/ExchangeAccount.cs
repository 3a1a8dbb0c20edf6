namespace sendSAFEExchange
{
    /// <summary>
    /// The Exchange account a workflow mail is sent from.
    /// </summary>
    public class ExchangeAccount
    {
        public string SmtpAddress { get; set; }
    }
}
