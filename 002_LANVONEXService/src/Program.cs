using System;
using System.ServiceModel;
using System.Threading;
using LANVONEX.Interface;

namespace LANVONEX.Service
{
    /// <summary>
    /// Console host: serves <see cref="MyBaseService"/> on http://127.0.0.1:PORT/ (PORT from the first argument,
    /// default 8733) with BasicHttpBinding until the process is stopped.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var address = new Uri("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8733") + "/");
            var host = new ServiceHost(typeof(MyBaseService), address);
            host.AddServiceEndpoint(typeof(IBase), new BasicHttpBinding(), "");
            host.Open();
            Console.WriteLine("LANVONEX service on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
