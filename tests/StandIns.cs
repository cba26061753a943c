using System;
using System.Data.SqlClient;
using System.IO;
using SqlServerStandIn;
using Xunit;

namespace ConverteIVACaixa2026.Tests
{
    /// <summary>
    /// The stand-ins the tests run on: the SQL Server stand-in on a free loopback port over a
    /// seeded temporary data folder, and the registry keys of the installed product pointing at it.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        private readonly string _data = Path.Combine(Path.GetTempPath(), "standins-" + Guid.NewGuid().ToString("N"));
        private TdsServer _server;

        public int Port { get; private set; }

        public StandIns()
        {
            Start();
        }

        private void Start()
        {
            _server = new TdsServer(_data, 0, "sa", "sa");
            _server.Start();
            Port = _server.Port;
            Erp10StandIn.Setup.WriteRegistry("127.0.0.1," + Port, "sa", "sa");
        }

        public string ConnectionString(string database)
            => $"Data Source=127.0.0.1,{Port};Initial Catalog={database};User ID=sa;Password=sa";

        /// <summary>Back to the seeded data: a new server over a fresh data folder.</summary>
        public void ResetData()
        {
            Stop();
            Start();
        }

        private void Stop()
        {
            SqlConnection.ClearAllPools();
            _server.Dispose();
            Directory.Delete(_data, true);
        }

        public void Dispose() => Stop();
    }

    [CollectionDefinition("StandIns")]
    public class StandInsCollection : ICollectionFixture<StandIns>
    {
    }
}
