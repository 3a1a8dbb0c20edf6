namespace sendSAFEExchange.Helpers
{
    /// <summary>
    /// A timer that carries one object to its Elapsed handler.
    /// </summary>
    public class ParameterizedTimer : System.Timers.Timer
    {
        public ParameterizedTimer(double interval) : base(interval)
        {
        }

        public object Parameter { get; set; }
    }
}
