using ObraZo.Utils.Remoting;

namespace ObraZo.Utils.RemoteWorker
{
    /// <summary>
    /// The worker process of RemoteInstanceContainer; the work is done in ObraZo.Utils.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            RemoteInstanceWorker.Run(args);
        }
    }
}
