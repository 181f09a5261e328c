// Stand-in for the application server, not the real server: hosts KNmProvaWCFService at
// net.tcp://localhost:PORT/KNmProvaWCF (PORT: the first argument, default 8090) until stopped.
using KNmProvaBD.ServiceReference;
using System;
using System.ServiceModel;
using System.Threading;

namespace KNmProvaWCF
{
    public static class Program
    {
        public static ServiceHost Host(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KNmProvaWCFService));
            host.AddServiceEndpoint(typeof(IKNmProvaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmProvaWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            Host(port);
            Console.WriteLine("KNmProvaWCF stand-in listening on port " + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
