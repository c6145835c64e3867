using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace JalmeLia.Tests
{
	/// <summary>
	/// Starts the SQL Server stand-in (stubs/SqlServer) on a free loopback port for the tests.
	/// </summary>
	public class SqlServerFixture : IDisposable
	{
		private Process _server;

		public string ConnectionString;

		public SqlServerFixture()
		{
			TcpListener aListener = new TcpListener(IPAddress.Loopback, 0);
			aListener.Start();
			int nPort = ((IPEndPoint)aListener.LocalEndpoint).Port;
			aListener.Stop();

			string sServer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServer.exe");
			ProcessStartInfo aStart = new ProcessStartInfo("mono", "\"" + sServer + "\" " + nPort);
			aStart.UseShellExecute = false;
			aStart.RedirectStandardOutput = true;
			this._server = Process.Start(aStart);
			// The stand-in prints its first line once it accepts connections.
			this._server.StandardOutput.ReadLine();
			this.ConnectionString = "Data Source=127.0.0.1," + nPort + ";User ID=test;Password=test";
		}

		public void Dispose()
		{
			this._server.Kill();
			this._server.WaitForExit();
		}
	}
}
