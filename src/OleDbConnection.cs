using System;
using System.Data.OleDb;
using System.EnterpriseServices;

namespace JalmeLia
{
	/// <summary>
	/// Summary description for OleDbConnection.
	/// </summary>
	public class OleDbConnection : Connection 
	{
		#region Instance variables
		private System.Data.OleDb.OleDbConnection _oledbConn = null;
		#endregion
		#region Constructors
		private OleDbConnection()
		{
		}
		public OleDbConnection(string connectionString)
			: base(connectionString)
		{
		}
		#endregion

		#region Connection functions
		public override Object getConnection()
		{
			return _oledbConn;
		}
		/// <summary>
		/// When the connection is already open, the existing connection is returned and the passed
		/// string is ignored.
		/// </summary>
		public override Object OpenConnection(string connectionString)
		{

			if(IsOpen() && (_oledbConn != null))
				return _oledbConn;

			// A new provider connection is created every time, so closing and reopening never
			// reuses the old object.
			_oledbConn = new System.Data.OleDb.OleDbConnection(connectionString);
			_oledbConn.Open();
			setOpen(true);
			return _oledbConn;
		}

		public override void CloseConnection()
		{
			// Throws when the connection was never opened, because _oledbConn is then null.
			_oledbConn.Close();
			_oledbConn = null;
			setOpen(false);
		}

		public override void SetAbort()
		{
			// Votes on the COM+ context's transaction and deactivates the object; the OleDb
			// connection itself is not touched.
			ContextUtil.SetAbort();
		}

		public override void SetComplete()
		{
			ContextUtil.SetComplete();
		}

		public override Command CreateCommand(string commandString, bool isStoredProc)
		{
			// The connection must already be open, otherwise the command is bound to null.
			Command oleDbCmd = 
				new OleDbCommand((System.Data.OleDb.OleDbConnection)getConnection());
			oleDbCmd.PrepareNew(commandString, isStoredProc);

			return oleDbCmd;
		}
		#endregion
		#region Abstract methods implemented - db transaction
		/// <summary>
		/// Sets Abort/Complete in the DB connection based on eStatus value specified
		/// </summary>
		/// <param name="eStatus"></param>
		public override void SetStatus(EStatus eStatus)
		{
			// Any status other than eFail is treated as complete.
			if(eStatus == EStatus.eFail)
				SetAbort();
			else
			SetComplete();
		}
		#endregion
	}
}
