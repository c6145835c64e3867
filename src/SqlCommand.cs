/*
 * Wraps one System.Data.SqlClient command and at most one open reader behind the library's Command
 * interface, on a connection supplied at construction. Callers build the statement with PrepareNew
 * or Prepare, add parameters, then execute it into the held reader, a scalar, a row count or a
 * DataSet. The row and column accessors all read from the reader of the last ExecuteReader, so
 * that call must come first. Release closes the reader and disposes the command, after which
 * Prepare builds a new one.
 */
namespace JalmeLia
{
	using System;
	using System.Data;
	using System.Data.SqlClient;

	/// <summary>
	/// Summary description for SqlCommand.
	/// </summary>
	public class SqlCommand: Command
	{

		#region Instance Variables
		
		/// <summary>
		/// Connection handed in by the constructor; commands built by PrepareNew are bound to it,
		/// and this class never opens or closes it.
		/// </summary>
		private System.Data.SqlClient.SqlConnection _sqlConnection = null;
		
		/// <summary>
		/// Null until PrepareNew or Prepare runs and again after Release; each AddParameter
		/// overload and execute call dereferences it.
		/// </summary>
		private System.Data.SqlClient.SqlCommand _sqlCommand = null;
		
		/// <summary>
		/// Reader from the last ExecuteReader, used by Read, IsNull, getValue, getBytes and the
		/// field accessors.
		/// </summary>
		private System.Data.SqlClient.SqlDataReader _sqlReader = null;

		#endregion
		
		#region Constructor
		
		public SqlCommand(System.Data.SqlClient.SqlConnection connection):base()
		{
			
			this._sqlConnection = connection;
		}

		#endregion

		#region Overridden Methods

		/// <summary>
		/// Adds a valueless parameter, for output or return values read back through
		/// getParameterValue; getSqlDbType translates the type code.
		/// </summary>
		public override void AddParameter(string name, EDataType eType, JalmeLia.EParamDirection direction)
		{
			System.Data.SqlClient.SqlParameter aParam = new System.Data.SqlClient.SqlParameter(name, getSqlDbType(eType));
			aParam.Direction = getParamDirection(direction);
			this._sqlCommand.Parameters.Add(aParam);
		}

		/// <summary>
		/// Also sets Size, which bounds the buffer used for variable-length output values such as
		/// strings and binary data.
		/// </summary>
		public override void AddParameter(string name, EDataType eType, EParamDirection direction, int size)
		{
			System.Data.SqlClient.SqlParameter aParam = new System.Data.SqlClient.SqlParameter(name, getSqlDbType(eType));
			aParam.Direction = getParamDirection(direction);
			aParam.Size = size;
			this._sqlCommand.Parameters.Add(aParam);
		}

		/// <summary>
		/// When bNull is true, paramValue is ignored and DBNull.Value is sent, so a database NULL
		/// can be passed regardless of what the caller holds.
		/// </summary>
		public override void AddParameter(string name, EDataType eType, object paramValue, EParamDirection direction, bool bNull)
		{
			System.Data.SqlClient.SqlParameter aParam = new System.Data.SqlClient.SqlParameter(name, getSqlDbType(eType));
			aParam.Direction = getParamDirection(direction);
			if (bNull)
			{
				aParam.Value = DBNull.Value;
			}
			else
			{
				aParam.Value = paramValue;
			}
			this._sqlCommand.Parameters.Add(aParam);
		}

		/// <summary>
		/// Size and bNull together; size here goes to the SqlParameter constructor instead of the
		/// Size property.
		/// </summary>
		public override void AddParameter(string name, EDataType eType, object paramValue, EParamDirection direction, int size, bool bNull)
		{
			System.Data.SqlClient.SqlParameter aParam = new System.Data.SqlClient.SqlParameter(name, getSqlDbType(eType), size);
			aParam.Direction = getParamDirection(direction);
			if (bNull)
			{
				aParam.Value = DBNull.Value;
			}
			else
			{
				aParam.Value = paramValue;
			}
			this._sqlCommand.Parameters.Add(aParam);
		}

		/// <summary>
		/// paramValue is passed through as given; only the bNull overloads substitute DBNull.Value.
		/// </summary>
		public override void AddParameter(string name, EDataType eType, object paramValue, EParamDirection direction)
		{
			System.Data.SqlClient.SqlParameter aParam = new System.Data.SqlClient.SqlParameter(name, getSqlDbType(eType));
			aParam.Direction = getParamDirection(direction);
			aParam.Value = paramValue;
			this._sqlCommand.Parameters.Add(aParam);
		}

		public override void AddParameter(string name, EDataType eType, object paramValue, EParamDirection direction, int size)
		{
			System.Data.SqlClient.SqlParameter aParam = new System.Data.SqlClient.SqlParameter(name, getSqlDbType(eType), size);
			aParam.Direction = getParamDirection(direction);
			aParam.Value = paramValue;
			this._sqlCommand.Parameters.Add(aParam);
		}

		/// <summary>
		/// Creates a new provider command on the held connection, replacing the reference to any
		/// previous one and its parameters; CommandType stays at its default, Text, unless
		/// isStoredProc is set.
		/// </summary>
		public override void PrepareNew(string commandString, bool isStoredProc)
		{
			this._sqlCommand = new System.Data.SqlClient.SqlCommand(commandString, this._sqlConnection);
			if (isStoredProc)
			{
				this._sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
			}
		}

		/// <summary>
		/// With no command yet this defers to PrepareNew; otherwise the command is reused.
		/// CommandType is set in both branches because a reused command may still be
		/// StoredProcedure from the previous statement.
		/// </summary>
		public override void Prepare(string commandString, bool isStoredProc)
		{
			if (this._sqlCommand == null)
			{
				this.PrepareNew(commandString, isStoredProc);
				return;
			}
			// Clearing keeps the previous statement's parameters from going out with the new one.
			this._sqlCommand.Parameters.Clear();
			this._sqlCommand.CommandText = commandString;
			if (isStoredProc)
			{
				this._sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
			}
			else
			{
				this._sqlCommand.CommandType = System.Data.CommandType.Text;
			}
		}

		public override int ExecuteNonQuery()
		{
			return this._sqlCommand.ExecuteNonQuery();
		}

		public override void ExecuteReader()
		{
			// SqlClient allows one open reader per connection unless multiple active result sets
			// are enabled, so the earlier reader is closed before a new one is opened.
			this.ReleaseReader();
			this._sqlReader = this._sqlCommand.ExecuteReader();
		}

		/// <summary>
		/// Returns the first column of the first row, or null when no row comes back.
		/// </summary>
		public override object ExecuteScalar()
		{
			return this._sqlCommand.ExecuteScalar();
		}
		
		/// <summary>
		/// Closes the reader before disposing the command, then clears the command so a later
		/// Prepare builds a new one; the connection is left open.
		/// </summary>
		public override void Release()
		{
			this.ReleaseReader();

			if (this._sqlCommand != null)
			{
				this._sqlCommand.Dispose();
				this._sqlCommand = null;
			}
		}

		/// <summary>
		/// Closes the reader from the last ExecuteReader; the field keeps that reference until the
		/// next ExecuteReader replaces it.
		/// </summary>
		public override void ReleaseReader()
		{
			if (this._sqlReader != null)
			{
				this._sqlReader.Close();
			}
		}

		

		/// <summary>
		/// Runs the prepared command through a data adapter into a new DataSet; Fill opens a closed
		/// connection and closes it again afterwards, and names the first table "Table".
		/// </summary>
		public override System.Data.DataSet GetDataSet()
		{
			System.Data.DataSet aSet = new System.Data.DataSet();
			System.Data.SqlClient.SqlDataAdapter aAdapter = new System.Data.SqlClient.SqlDataAdapter(this._sqlCommand);
			aAdapter.Fill(aSet);
			return aSet;
		}

		/// <summary>
		/// Fills the caller's DataSet under dataTableName, creating the table or adding rows to an
		/// existing one; the ref argument itself is not reassigned.
		/// </summary>
		public override void PopulateDataSet(string dataTableName, ref System.Data.DataSet dataSet)
		{
			System.Data.SqlClient.SqlDataAdapter aAdapter = new System.Data.SqlClient.SqlDataAdapter(this._sqlCommand);
			aAdapter.Fill(dataSet, dataTableName);
		}

		/// <summary>
		/// Saves dataSet's pending changes. The unreferenced SqlCommandBuilder attaches to the
		/// adapter and generates INSERT, UPDATE and DELETE statements from the prepared select,
		/// which must query one table and return its key column. Update(DataSet) acts on the table
		/// named "Table".
		/// </summary>
		public override void ProcessDataSet(System.Data.DataSet dataSet)
		{
			System.Data.SqlClient.SqlDataAdapter aAdapter = new System.Data.SqlClient.SqlDataAdapter(this._sqlCommand);
			new System.Data.SqlClient.SqlCommandBuilder(aAdapter);
			aAdapter.Update(dataSet);
		}	
		
		/// <summary>
		/// Moves the held reader to its next row; false means no rows remain.
		/// </summary>
		public override bool Read()
		{
			return this._sqlReader.Read();
		}

		/// <summary>
		/// DBNull.Value is the only DBNull instance, so the reference comparison detects a database
		/// NULL.
		/// </summary>
		public override bool IsNull(string columnName)
		{
			if (this._sqlReader[columnName]==DBNull.Value)
			{
				return true;
			}

			return false;
		}

		public override bool IsNull(int colIndex)
		{
			if (this.getValue(colIndex)==DBNull.Value)
			{
				return true;
			}

			return false;
		}
							
		public override object getValue(string columnName)
		{
			return this._sqlReader[columnName];
		}

		public override object getValue(int colIndex)
		{
			return this._sqlReader.GetValue(colIndex);
		}

		/// <summary>
		/// Gives a parameter's value after execution; with SqlClient, output and return values of a
		/// command run through ExecuteReader are filled in only once that reader is closed.
		/// </summary>
		public override object getParameterValue(string parameterName)
		{
			return this._sqlCommand.Parameters[parameterName].Value;
		}

		/// <summary>
		/// A null buffer makes GetBytes return the field's full length without copying, giving the
		/// byte size of a binary column in the current row.
		/// </summary>
		public override long getByteSize(string columnName)
		{
			int columnIndex = this._sqlReader.GetOrdinal(columnName);
			return this._sqlReader.GetBytes(columnIndex,0, null, 0, 0);	
		}

		/// <summary>
		/// Two-pass read of a whole binary column: measure with getByteSize, allocate that many
		/// bytes, copy everything from offset 0 in one call. Example: a 300-byte image gives a
		/// 300-byte array; an empty value gives a zero-length array and skips the copy.
		/// </summary>
		public override byte[] getBytes(string columnName)
		{
			int columnIndex = this._sqlReader.GetOrdinal(columnName);
			long size = this.getByteSize(columnName);

			byte[] tempBuffer = new byte[size];

			if (size>0)
			{
				this._sqlReader.GetBytes(columnIndex,0, tempBuffer, 0, tempBuffer.GetLength(0));	
			}
		
			return tempBuffer;	
		}

		/// <summary>
		/// Reads one chunk for large values: up to length bytes from column position dataIndex into
		/// buffer at buffIndex. The returned count is dropped, so the caller must know how much
		/// remains.
		/// </summary>
		public override void ReadBytes(string columnName, long dataIndex, byte[] buffer, int buffIndex, int length)
		{
			int columnIndex = this._sqlReader.GetOrdinal(columnName);
			this._sqlReader.GetBytes(columnIndex,dataIndex, buffer, buffIndex, length);	
		}

		/// <summary>
		/// Column count of the current result, used with getFieldName to walk columns by index.
		/// </summary>
		public override int getFieldCount()
		{
			return this._sqlReader.FieldCount;
		}

		public override string getFieldName(int index)
		{
			return this._sqlReader.GetName(index);
		}
							
		#endregion
		
		/// <summary>
		/// Maps the neutral type codes onto SqlDbType: eDouble becomes Float and eSingle Real,
		/// eNumeric and eDecimal both become Decimal, eCurrency Money, eBoolean Bit and eGuid
		/// UniqueIdentifier. The three date and time codes share DateTime, and eCursor, having no
		/// case, falls to the Variant default.
		/// </summary>
		private System.Data.SqlDbType getSqlDbType(EDataType eType)
		{
			System.Data.SqlDbType sqlType ;

			switch (eType)
			{
				case EDataType.eVarchar:
					sqlType = System.Data.SqlDbType.VarChar;
					break;
				case EDataType.eChar:
					sqlType = System.Data.SqlDbType.Char;
					break;
				case EDataType.eNVarchar:
					sqlType = System.Data.SqlDbType.NVarChar;
					break;
				case EDataType.eNChar:
					sqlType = System.Data.SqlDbType.NChar;
					break;
				case EDataType.eVarBinary:
					sqlType = System.Data.SqlDbType.VarBinary;
					break;
				case EDataType.eBinary:
					sqlType = System.Data.SqlDbType.Binary;
					break;
				case EDataType.eBigInt:
					sqlType = System.Data.SqlDbType.BigInt;
					break;
				case EDataType.eInt:
					sqlType = System.Data.SqlDbType.Int;
					break;
				case EDataType.eSmallInt:
					sqlType = System.Data.SqlDbType.SmallInt;
					break;
				case EDataType.eTinyInt:
					sqlType = System.Data.SqlDbType.TinyInt;
					break;
				case EDataType.eDouble:
					sqlType = System.Data.SqlDbType.Float;
					break;
				case EDataType.eNumeric:
					sqlType = System.Data.SqlDbType.Decimal;
					break;
				case EDataType.eSingle:
					sqlType = System.Data.SqlDbType.Real;
					break;
				case EDataType.eDecimal:
					sqlType = System.Data.SqlDbType.Decimal;
					break;
				case EDataType.eBoolean:
					sqlType = System.Data.SqlDbType.Bit;
					break;
				case EDataType.eCurrency:
					sqlType = System.Data.SqlDbType.Money;
					break;
				case EDataType.eDate:
				case EDataType.eDateTime:
				case EDataType.eTime:
					sqlType = System.Data.SqlDbType.DateTime;
					break;
				case EDataType.eVariant:
					sqlType = System.Data.SqlDbType.Variant;
					break;
				case EDataType.eGuid:
					sqlType = System.Data.SqlDbType.UniqueIdentifier;
					break;
				default:
					sqlType = System.Data.SqlDbType.Variant;
					break;
			}

			return sqlType;
		}

	}
}
