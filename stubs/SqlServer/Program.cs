// Stands in for the SQL Server service: runs the TDS stand-in from the command line until killed.
using System;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            string data = "data", login = "sa", password = "sa";
            // The default is 14330, not SQL Server's default of 1433.
            int port = 14330;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": data = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--login": login = args[i + 1]; break;
                    case "--password": password = args[i + 1]; break;
                }
            }
            var server = new TdsServer(data, port, login, password);
            server.Start();
            Console.WriteLine("listening on 127.0.0.1:" + server.Port);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
