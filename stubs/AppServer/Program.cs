// Stand-in for the application server: hosts the stand-in service KFdPrccoWCF until stopped.
using System;
using System.ServiceModel;
using System.Threading;
using KFdPrccoBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// Opens a host for the stand-in service at net.tcp://localhost:{port}/IKFdPrccoWCF.
        /// </summary>
        public static ServiceHost Abrir(string port)
        {
            ServiceHost host = new ServiceHost(typeof(KFdPrccoWCF));
            host.AddServiceEndpoint(typeof(IKFdPrccoWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKFdPrccoWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("uso: mono AppServer.exe <puerto>");
                Environment.Exit(2);
            }
            ServiceHost host = Abrir(args[0]);
            Console.WriteLine(host.Description.Endpoints[0].Address.Uri);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
