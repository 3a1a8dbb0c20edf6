namespace sendSAFEExchange.Helpers
{
    /// <summary>
    /// A timer that carries one object to its Elapsed handler. Elapsed is raised on the thread that
    /// made the timer (Outlook's), since Outlook's objects may be used on that thread only.
    /// </summary>
    public class ParameterizedTimer : System.Timers.Timer
    {
        [System.ThreadStatic]
        private static System.Windows.Forms.Control synchronizer;

        public ParameterizedTimer(double interval) : base(interval)
        {
            if (synchronizer == null)
            {
                synchronizer = new System.Windows.Forms.Control();
                synchronizer.CreateControl();
            }
            SynchronizingObject = synchronizer;
        }

        public object Parameter { get; set; }
    }
}
