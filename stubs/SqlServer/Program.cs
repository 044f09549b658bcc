// Stand-in for SQL Server, which cannot run here. It listens on 127.0.0.1 (port from the setting
// SQLSERVER_PORT, 1433 by default), speaks the part of TDS 7.4 that Mono's SqlClient uses, and hands
// every statement and procedure call on to MariaDB (connection string in the first argument, or
// the setting MARIADB) through MySqlConnector. It computes nothing itself and keeps no answers.
using System.Net;
using System.Net.Sockets;
using System.Text;
using SqlServerStandIn;

Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
string mariaDb = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("MARIADB");
int port = int.Parse(Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "1433");
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new Session(client, mariaDb).Run());
}
