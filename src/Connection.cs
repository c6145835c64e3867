/*
 * Holds the connection string and an open flag for the provider-specific connections that derive
 * from it; subclasses open and close the real connection and report it through setOpen, so IsOpen
 * shows only what they last reported.
 */
using System;

namespace JalmeLia
{
	/// <summary>
	/// Summary description for Connection.
	/// </summary>
	public abstract class Connection
	{
		protected bool _isOpen = false;
		protected string _connectionString = "";

		#region Constructors
		protected Connection()
		{
		}
		public Connection(string connectionString)
		{
			_connectionString = connectionString;
		}
		#endregion

		#region Connection functions
		public abstract Object getConnection();
		public bool IsOpen()
		{
			return _isOpen;
		}

		public abstract Object OpenConnection(string connectionString);
		public abstract void CloseConnection();
		public abstract void SetStatus(EStatus eStatus);
		public abstract void SetAbort();
		public abstract void SetComplete();
		public string getConnectionString()
		{
			return _connectionString;
		}
		#endregion
		#region private methods
		/// <summary>
		/// A subclass calls this after each open or close, because DbObject uses IsOpen to decide
		/// whether to open.
		/// </summary>
		protected void setOpen(bool isOpen)
		{
			_isOpen = isOpen;
		}
		#endregion
		public abstract Command CreateCommand(string commandString, bool isStoredProc);
	}
}
