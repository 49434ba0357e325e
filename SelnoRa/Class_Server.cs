namespace SelnoRa
{
    /// <summary>
    /// The service's server, created with Service1 and stopped in OnStop. Nothing in the service
    /// opens a listener, so stopping has nothing to close.
    /// </summary>
    internal class Class_Server
    {
        internal void StopListen()
        {
        }
    }
}
