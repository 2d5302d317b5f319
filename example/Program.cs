/*
 * Command-line client that logs in to an application server through AppServerGateway, prints the
 * server date and, given a provider and a delta, writes the delta and reads that provider back;
 * exit code 1 means the login failed.
 */
using System;
using ServiceBridge;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            AppServerGateway gateway = new AppServerGateway();
            // args[0] is host:port and args[1] the service name, as the tests pass them; fewer
            // than four arguments throw IndexOutOfRangeException here or on the next line.
            gateway.Set_Appserver(args[0], args[1]);
            int status = gateway.ProgramLogin(new object[] { args[2], args[3] }, out object dataOut, out string error);
            Console.WriteLine("ProgramLogin: " + status + " " + error);
            if (status != 0)
            {
                gateway.Dispose();
                return 1;
            }
            Console.WriteLine("BuscarFechaServidor: " + gateway.BuscarFechaServidor());
            // With six or more arguments, args[4] names the provider and args[5] is the delta.
            if (args.Length > 5)
            {
                object ownerData = null, parameters = null;
                gateway.AS_ApplyUpdates(args[4], args[5], 0, out int errorCount, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + gateway.AS_GetRecords(args[4], -1, out int recsOut, 0, "", ref parameters, ref ownerData));
            }
            gateway.Dispose();
            return 0;
        }
    }
}
