/*
 * Owns one System.Data.OracleClient connection, opened on demand, and issues commands bound to it.
 * OpenConnection hands back the open connection when the base class's open flag is set and the
 * object exists, otherwise it creates and opens a new one and sets the flag; CloseConnection
 * closes it, drops it and clears the flag. SetStatus turns the library's pass or fail code into a
 * COM+ transaction vote through ContextUtil.
 */
namespace JalmeLia
{
	using System;
	using System.EnterpriseServices;
	using System.Data.OracleClient;

	/// <summary>
	/// Summary description for OracleConnection.
	/// </summary>
	public class OracleConnection:Connection
	{
		#region Instance Variables
		
		/// <summary>
		/// Null until OpenConnection runs and again after CloseConnection; getConnection returns it
		/// as it stands.
		/// </summary>
		System.Data.OracleClient.OracleConnection _oraConnection = null;

		#endregion

		private OracleConnection(){}
		
		public OracleConnection(string connectionString):base(connectionString)
		{}

		#region overridden methods

		public override object getConnection()
		{
			return this._oraConnection;
		}

		public override object OpenConnection(System.String connectionString)
		{
			// The early return needs both the flag and a live object; a repeat call with a
			// different connection string keeps the first connection.
			if (IsOpen() && this._oraConnection!=null)
			{
				return this._oraConnection;
			}
			
			this._oraConnection = new System.Data.OracleClient.OracleConnection(connectionString);
			this._oraConnection.Open();

			this.setOpen(true);
			return this._oraConnection;
		}

		public override void CloseConnection()
		{
			this._oraConnection.Close();
			this._oraConnection = null;
			this.setOpen(false);
		}

		public override void SetAbort()
		{
			ContextUtil.SetAbort();
		}

		public override void SetComplete()
		{
			ContextUtil.SetComplete();
		}

		/// <summary>
		/// The command is bound to the current connection, so OpenConnection must come first. It is
		/// prepared with the given statement.
		/// </summary>
		public override Command CreateCommand(string commandString, bool isStoredProc)
		{
			Command oraCmd = new OracleCommand((System.Data.OracleClient.OracleConnection)getConnection());
			oraCmd.PrepareNew(commandString, isStoredProc);
			return oraCmd;	
		}

		/// <summary>
		/// eFail votes to abort; eSuccess and any other value vote to commit.
		/// </summary>
		public override void SetStatus(EStatus eStatus)
		{
			if (eStatus == JalmeLia.EStatus.eFail)
			{
				SetAbort();
			}
			else
			{
				SetComplete();
			}
		}	
		
		#endregion
	}

}
