// Stand-in for the readiness server, the maker's activation server, which can't be had here. It
// hosts, on the addresses given on its command line, the readiness contract, whose PAK check is an
// activation check and so refuses every key, and the LANTARIA core web service (the management
// server) of stubs/ManagementServer, with no package to offer, whose connection test the
// readiness client makes. Both over WS2007HttpBinding without security, as the client binds.
//   mono ReadinessServer.exe <LANTARIA core URL, ".../ws"> <readiness URL, ".../ws">
// ENTER stops it.
using System;
using System.ServiceModel;
using LANTARIAReadinessCheck;

namespace ReadinessServer
{
    public class ReadinessCheckService : IReadinessCheckService
    {
        /// <summary>
        /// Every key is refused: no activation is to be had from a stand-in.
        /// </summary>
        public ReadinessCheckStatus ValidatePak(string pak)
        {
            Console.WriteLine("ValidatePak refused");
            return new ReadinessCheckStatus { Status = false, ReadinessCheckClientErrorCode = ReadinessCheckClientErrorCode.InvalidPak, VerificationCode = string.Empty };
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var core = new ServiceHost(new ManagementServer.ManagementService()))
            using (var readiness = new ServiceHost(typeof(ReadinessCheckService)))
            {
                core.AddServiceEndpoint(typeof(NextGenDMClientWebSvc.GeneralWCFService.IGeneralWCFService), new WS2007HttpBinding(SecurityMode.None), args[0]);
                readiness.AddServiceEndpoint(typeof(IReadinessCheckService), new WS2007HttpBinding(SecurityMode.None), args[1]);
                core.Open();
                readiness.Open();
                Console.WriteLine("The service is ready.");
                Console.ReadLine();
            }
        }
    }
}
