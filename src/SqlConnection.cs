/*
 * Owns one System.Data.SqlClient connection, opened on demand, and creates commands bound to it.
 * OpenConnection returns the existing connection when the base class's open flag is set and the
 * object exists, otherwise it opens a new one and sets the flag; CloseConnection closes and drops
 * it and clears the flag. SetStatus converts the library's pass or fail code into a COM+
 * transaction vote through ContextUtil.
 */
namespace JalmeLia
{
	using System;
	using System.EnterpriseServices;
	using System.Data.SqlClient;

	/// <summary>
	/// Summary description for SqlConnection.
	/// </summary>
	public class SqlConnection:Connection
	{
		#region Instance Variables
		
		/// <summary>
		/// Null before OpenConnection and after CloseConnection; getConnection returns whatever it
		/// holds.
		/// </summary>
		System.Data.SqlClient.SqlConnection _sqlConnection = null;

		#endregion

		private SqlConnection(){}
		
		public SqlConnection(string connectionString):base(connectionString)
		{}

		#region overridden methods

		public override object getConnection()
		{
			return this._sqlConnection;
		}

		public override object OpenConnection(System.String connectionString)
		{
			// Both the flag and a live object are needed for reuse; calling again with another
			// connection string keeps the first connection.
			if (IsOpen() && this._sqlConnection!=null)
			{
				return this._sqlConnection;
			}
			
			this._sqlConnection = new System.Data.SqlClient.SqlConnection(connectionString);
			this._sqlConnection.Open();

			this.setOpen(true);
			return this._sqlConnection;
		}

		public override void CloseConnection()
		{
			this._sqlConnection.Close();
			this._sqlConnection = null;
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
		/// Binds to the current connection, so OpenConnection must come first. The command is
		/// prepared with the given statement.
		/// </summary>
		public override Command CreateCommand(string commandString, bool isStoredProc)
		{
			Command sqlCmd = new SqlCommand((System.Data.SqlClient.SqlConnection)getConnection());
			sqlCmd.PrepareNew(commandString, isStoredProc);
			return sqlCmd;	
		}

		/// <summary>
		/// eFail votes to abort the transaction; eSuccess or any other value votes to commit.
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
