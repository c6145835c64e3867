/*
 * Base class for data-access components that run as serviced components. It owns one Connection
 * and the single Command most recently created on it. Protected helpers prepare commands and add
 * parameters, and public methods execute them and read results. Every constructor runs the license
 * check before anything else. A typical sequence is Prepare, AddCmdParameter calls, an Execute
 * method, Read and getValue, then ReleaseCommand, which releases the command and closes the
 * connection.
 */
using System;
using System.Data;
using System.Resources;
using System.Reflection;
using System.EnterpriseServices;
using Licensing;

namespace JalmeLia
{
	/// <summary>
	/// Summary description for DbObject.
	/// </summary>
	public abstract class DbObject : System.EnterpriseServices.ServicedComponent
	{
		#region Instance variables
		private string _connectionString = "";
		private Connection _connection = null;
		/// <summary>
		/// The command made by the last CreateCommand; every execute, read and parameter method
		/// forwards to it, so calling them before any command exists fails with a null reference.
		/// </summary>
		private Command _command = null;
		private EDBProvider _eDbProvider = EDBProvider.OLEDB;
		#endregion
		#region Property implementation
		/// <summary>
		/// Property
		/// </summary>
		/// <returns>EDBProvider value(s)</returns>
		public EDBProvider DBProvider
		{
			set {_eDbProvider = value;}
			get {return _eDbProvider;}
		}
		#endregion
		#region Constructors
		protected DbObject()
		{
			// The parameterless constructor sets no connection, so the connection methods need one
			// of the other constructors.
			LicenseChecker.CheckLicense();
		}
		protected DbObject(string connectionString, EDBProvider eDbProvider)
		{
			LicenseChecker.CheckLicense();
			_connectionString = connectionString;
			_eDbProvider = eDbProvider;
			// The provider value picks the connection wrapper; a value outside these three leaves
			// _connection null.
			if (_eDbProvider == EDBProvider.OLEDB)
			{
				_connection = new OleDbConnection(connectionString);
			}
			else if (_eDbProvider == EDBProvider.ORACLECLIENT)
			{
				_connection = new OracleConnection(connectionString);
			}
			else if (_eDbProvider == EDBProvider.SQLCLIENT)
			{
				_connection = new SqlConnection(connectionString);
			}
		}
		protected DbObject(Connection connection)
		{
			LicenseChecker.CheckLicense();
			_connection = connection;
			// The string is copied from the given connection so that reopening through
			// CreateCommand uses the same one.
			_connectionString = _connection.getConnectionString();
		}
		#endregion
		#region Database Connection Methods
		protected string getConnectionString()
		{
			return _connectionString;
		}

		protected void setConnectionString(string connectionString)
		{
			_connectionString =  connectionString;
		}

		protected object getConnection()
		{
			return _connection;
		}

		protected virtual object OpenConnection(string connectionString)
		{
			return _connection.OpenConnection(connectionString);
		}

		protected virtual void CloseConnection()
		{
			// Only an open connection is closed, and its command is released first so the reader
			// and command are let go before the connection they run on.
			if(_connection.IsOpen())
			{
				if(_command != null)
				{
					_command.Release();
					_command = null;
				}
				_connection.CloseConnection();
			}
		}

		protected Command CreateCommand(string commandString, bool isStoredProc)
		{
			// Opens lazily with the stored string, because the provider's command is bound to the
			// live connection when it is created.
			if(! _connection.IsOpen())
			{
				OpenConnection(_connectionString);
			}

			_command = _connection.CreateCommand(commandString, isStoredProc);
			return _command;
		}

		protected void SetAbort()
		{
			_connection.SetAbort();
		}

		protected void SetComplete()
		{
			_connection.SetComplete();
		}
		#endregion
		#region Command Methods
		protected void PrepareCommand(string sqlCmd, bool isStoredProc)
		{
			// CreateCommand already prepares the new command with sqlCmd.
			_command = CreateCommand(sqlCmd, isStoredProc);
		}

		protected void Prepare(string sqlCmd, bool isStoredProc)
		{
			// With no current command a new one is created; otherwise the existing one is reset to
			// the new text, which in OleDbCommand also clears its parameters.
			if(_command == null)
			{
				PrepareCommand(sqlCmd, isStoredProc);
			}
			else
			{
				_command.Prepare(sqlCmd, isStoredProc);
			}
		}

		protected void AddCmdParameter(string name, EDataType eType, EParamDirection direction)
		{
			_command.AddParameter(name, eType, direction);
		}

		protected void AddCmdParameter(string name, EDataType eType, EParamDirection direction, int size)
		{
			_command.AddParameter(name, eType, direction, size);
		}

		protected void AddCmdParameter(string name, EDataType eType, Object paramValue, EParamDirection direction, bool bNull)
		{
			_command.AddParameter(name, eType, paramValue, direction, bNull);
		}

		protected void AddCmdParameter(string name, EDataType eType, Object paramValue, EParamDirection direction, int size, bool bNull)
		{
			_command.AddParameter(name, eType, paramValue, direction, size, bNull);
		}

		protected void AddCmdParameter(string name, EDataType eType, Object paramValue, EParamDirection direction)
		{
			_command.AddParameter(name, eType, paramValue, direction);
		}

		protected void AddCmdParameter(string name, EDataType eType, Object paramValue, EParamDirection direction, int size)
		{
			_command.AddParameter(name, eType, paramValue, direction, size);
		}
		#endregion
		#region Execute Command Methods
		public int ExecuteNonQuery()
		{
			return _command.ExecuteNonQuery();
		}

		public void ExecuteReader()
		{
			_command.ExecuteReader();
		}

		public Object ExecuteScalar()
		{
			return _command.ExecuteScalar();
		}

		/// <summary>
		/// Releasing also closes the connection and clears _command, so the next Prepare creates a
		/// command and reopens the connection through CreateCommand.
		/// </summary>
		public void ReleaseCommand()
		{
			CloseConnection();
		}

		public void ReleaseReader()
		{
			_command.ReleaseReader();
		}
		#endregion
		#region DataSet Methods
		public DataSet GetDataSet()
		{
			return _command.GetDataSet();
		}

		public void PopulateDataSet(string dataTableName, ref DataSet dataSet)
		{
			_command.PopulateDataSet(dataTableName, ref dataSet);
		}

		public void ProcessDataSet(DataSet dataSet)
		{
			_command.ProcessDataSet(dataSet);
		}
		#endregion
		#region Data Field Get Methods
		public bool Read()
		{
			return _command.Read();
		}

		public int getFieldCount()
		{
			return _command.getFieldCount();
		}

		public string getFieldName(int index)
		{
			return _command.getFieldName(index);
		}

		protected bool IsNull(string columnName)
		{
			return _command.IsNull(columnName);
		}

		public Object getValue(string columnName)
		{
			return _command.getValue(columnName);
		}

		public Object getValue(int colIndex)
		{
			return _command.getValue(colIndex);
		}

		public Object getIDNTValue(string columnName)
		{
			// The column name is bracket-quoted with any ] doubled, so a name like a]b becomes
			// [a]]b], and the result column carries the caller's name for getValue.
			string mySql = "SELECT @@IDENTITY AS [" + (columnName == null ? "" : columnName.Replace("]", "]]")) + "]";
			// The current command is released and replaced by this query on the same connection,
			// so any reader or parameters of the earlier command are gone after this call.
			_command.Release();
			PrepareCommand(mySql, false);
			ExecuteReader();
			if(Read())
				return getValue(columnName);
			else
				return null;
		}

		/// <summary>
		/// Returns the provider's Int64 length boxed as Object.
		/// </summary>
		public Object getByteSize(string columnName)
		{
			return _command.getByteSize(columnName);
		}

		public Byte []getBytes(string columnName)
		{
			return _command.getBytes(columnName);					
		}
		#endregion
		/// <summary>
		///  Get string from resource file
		/// </summary>
		protected string GetResString(string resKey)
		{
			// The assembly's simple name is used as the resource base name.
			ResourceManager rm = 
				new ResourceManager(Assembly.GetExecutingAssembly().GetName().Name, 
				Assembly.GetExecutingAssembly());
		
			// GetString returns null when the key is missing from the resources.
			string s = rm.GetString(resKey);
			return s;
		}

		/// <summary>
		/// Sets Abort/Complete in the DB connection based on eStatus value specified
		/// </summary>
		/// <param name="eStatus"></param>
		protected void SetStatus(EStatus eStatus)
		{
			_connection.SetStatus(eStatus);
		}

		/// <summary>
		/// Returns the value of the Parameter specified by the name
		/// </summary>
		/// <param name="parameterName"></param>
		public Object getParameterValue(string parameterName)
		{
			return _command.getParameterValue(parameterName);
		}
	}
}
