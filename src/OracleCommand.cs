/*
 * Wraps one System.Data.OracleClient command and at most one open reader behind the library's
 * Command interface, on a connection supplied at construction. Callers build the statement with
 * PrepareNew or Prepare, add parameters, then execute it into the held reader, a scalar, a row
 * count or a DataSet. Read, IsNull, getValue, getBytes and the field accessors all act on the
 * reader from the last ExecuteReader, so that call must come first. Release closes the reader and
 * disposes the command, after which Prepare builds a fresh one.
 */
namespace JalmeLia
{
	using System;
	using System.Data;
	using System.Data.OracleClient;

	/// <summary>
	/// Summary description for OracleCommand.
	/// </summary>
	public class OracleCommand : JalmeLia.Command
	{
		#region Instance Variables
		
		/// <summary>
		/// Connection handed in by the constructor; every command built by PrepareNew is bound to
		/// it, and this class never opens or closes it.
		/// </summary>
		private System.Data.OracleClient.OracleConnection _oraConnection = null;
		
		/// <summary>
		/// Null until PrepareNew or Prepare runs, and null again after Release; every AddParameter
		/// overload and every execute call dereferences it.
		/// </summary>
		private System.Data.OracleClient.OracleCommand _oraCommand = null;
		
		/// <summary>
		/// Reader from the last ExecuteReader, read by all the row and column accessors below.
		/// </summary>
		private System.Data.OracleClient.OracleDataReader _oraReader = null;

		#endregion
		
		#region Constructor
		
		public OracleCommand(System.Data.OracleClient.OracleConnection connection):base()
		{
			
			this._oraConnection = connection;
		}

		#endregion

		#region Overridden Methods

		/// <summary>
		/// Adds a parameter without a value, for output or return values read back later through
		/// getParameterValue; the type code is translated by getOracleType.
		/// </summary>
		public override void AddParameter(string name, EDataType eType, JalmeLia.EParamDirection direction)
		{
			System.Data.OracleClient.OracleParameter aParam = new System.Data.OracleClient.OracleParameter(name, getOracleType(eType));
			aParam.Direction = getParamDirection(direction);
			this._oraCommand.Parameters.Add(aParam);
		}

		/// <summary>
		/// Like the three-argument overload but also sets Size, the buffer length the provider uses
		/// for variable-length output values.
		/// </summary>
		public override void AddParameter(string name, EDataType eType, EParamDirection direction, int size)
		{
			System.Data.OracleClient.OracleParameter aParam = new System.Data.OracleClient.OracleParameter(name, getOracleType(eType));
			aParam.Direction = getParamDirection(direction);
			aParam.Size = size;
			this._oraCommand.Parameters.Add(aParam);
		}

		/// <summary>
		/// When bNull is true, paramValue is ignored and DBNull.Value is sent instead, so a
		/// database NULL can be passed whatever the caller holds.
		/// </summary>
		public override void AddParameter(string name, EDataType eType, object paramValue, EParamDirection direction, bool bNull)
		{
			System.Data.OracleClient.OracleParameter aParam = new System.Data.OracleClient.OracleParameter(name, getOracleType(eType));
			aParam.Direction = getParamDirection(direction);
			if (bNull)
			{
				aParam.Value = DBNull.Value;
			}
			else
			{
				aParam.Value = paramValue;
			}
			this._oraCommand.Parameters.Add(aParam);
		}

		/// <summary>
		/// Combines the size and bNull handling; here size is given to the OracleParameter
		/// constructor rather than the Size property.
		/// </summary>
		public override void AddParameter(string name, EDataType eType, object paramValue, EParamDirection direction, int size, bool bNull)
		{
			System.Data.OracleClient.OracleParameter aParam = new System.Data.OracleClient.OracleParameter(name, getOracleType(eType), size);
			aParam.Direction = getParamDirection(direction);
			if (bNull)
			{
				aParam.Value = DBNull.Value;
			}
			else
			{
				aParam.Value = paramValue;
			}
			this._oraCommand.Parameters.Add(aParam);
		}

		/// <summary>
		/// paramValue goes through unchanged with no DBNull substitution; the bNull overloads are
		/// the way to send a database NULL.
		/// </summary>
		public override void AddParameter(string name, EDataType eType, object paramValue, EParamDirection direction)
		{
			System.Data.OracleClient.OracleParameter aParam = new System.Data.OracleClient.OracleParameter(name, getOracleType(eType));
			aParam.Direction = getParamDirection(direction);
			aParam.Value = paramValue;
			this._oraCommand.Parameters.Add(aParam);
		}

		public override void AddParameter(string name, EDataType eType, object paramValue, EParamDirection direction, int size)
		{
			System.Data.OracleClient.OracleParameter aParam = new System.Data.OracleClient.OracleParameter(name, getOracleType(eType), size);
			aParam.Direction = getParamDirection(direction);
			aParam.Value = paramValue;
			this._oraCommand.Parameters.Add(aParam);
		}

		/// <summary>
		/// Builds a new provider command on the held connection, replacing the reference to any
		/// earlier one along with its parameters. Without isStoredProc the command keeps the
		/// ADO.NET default type, Text.
		/// </summary>
		public override void PrepareNew(string commandString, bool isStoredProc)
		{
			this._oraCommand = new System.Data.OracleClient.OracleCommand(commandString, this._oraConnection);
			if (isStoredProc)
			{
				this._oraCommand.CommandType = System.Data.CommandType.StoredProcedure;
			}
		}

		/// <summary>
		/// Reuses the existing command when there is one; with none yet it defers to PrepareNew.
		/// CommandType is set in both branches because a reused command may still be
		/// StoredProcedure from its previous statement.
		/// </summary>
		public override void Prepare(string commandString, bool isStoredProc)
		{
			if (this._oraCommand == null)
			{
				this.PrepareNew(commandString, isStoredProc);
				return;
			}
			// Clearing first keeps parameters of the previous statement from being sent with the
			// new one.
			this._oraCommand.Parameters.Clear();
			this._oraCommand.CommandText = commandString;
			if (isStoredProc)
			{
				this._oraCommand.CommandType = System.Data.CommandType.StoredProcedure;
			}
			else
			{
				this._oraCommand.CommandType = System.Data.CommandType.Text;
			}
		}

		public override int ExecuteNonQuery()
		{
			return this._oraCommand.ExecuteNonQuery();
		}

		public override void ExecuteReader()
		{
			// Closing the earlier reader first means only one reader from this command is open at
			// a time before the field is replaced.
			this.ReleaseReader();
			this._oraReader = this._oraCommand.ExecuteReader();
		}

		/// <summary>
		/// Returns the first column of the first row, or null when the result has no rows.
		/// </summary>
		public override object ExecuteScalar()
		{
			return this._oraCommand.ExecuteScalar();
		}
		
		/// <summary>
		/// The reader is closed before the command is disposed; the command field is cleared so a
		/// later Prepare builds a new one. The connection stays open for other commands.
		/// </summary>
		public override void Release()
		{
			this.ReleaseReader();

			if (this._oraCommand != null)
			{
				this._oraCommand.Dispose();
				this._oraCommand = null;
			}
		}

		/// <summary>
		/// Closes the reader from the last ExecuteReader; the field keeps referring to it until the
		/// next ExecuteReader replaces it.
		/// </summary>
		public override void ReleaseReader()
		{
			if (this._oraReader != null)
			{
				this._oraReader.Close();
			}
		}

		/// <summary>
		/// Runs the prepared command through a data adapter into a new DataSet. Fill opens the
		/// connection if it is closed and restores that state afterwards, and names the first table
		/// "Table".
		/// </summary>
		public override System.Data.DataSet GetDataSet()
		{
			System.Data.DataSet aSet = new System.Data.DataSet();
			System.Data.OracleClient.OracleDataAdapter aAdapter = new System.Data.OracleClient.OracleDataAdapter(this._oraCommand);
			aAdapter.Fill(aSet);
			return aSet;
		}

		/// <summary>
		/// Fills the caller's DataSet under dataTableName, creating the table if absent or adding
		/// rows to it if it exists; the ref argument is never reassigned.
		/// </summary>
		public override void PopulateDataSet(string dataTableName, ref System.Data.DataSet dataSet)
		{
			System.Data.OracleClient.OracleDataAdapter aAdapter = new System.Data.OracleClient.OracleDataAdapter(this._oraCommand);
			aAdapter.Fill(dataSet, dataTableName);
		}

		/// <summary>
		/// Writes the changes held in dataSet back to the database. The command builder is not kept
		/// in a variable but attaches itself to the adapter and derives INSERT, UPDATE and DELETE
		/// statements from the prepared command, which therefore has to be a single-table select
		/// that returns a key column. Update(DataSet) works on the table named "Table".
		/// </summary>
		public override void ProcessDataSet(System.Data.DataSet dataSet)
		{
			System.Data.OracleClient.OracleDataAdapter aAdapter = new System.Data.OracleClient.OracleDataAdapter(this._oraCommand);
			new System.Data.OracleClient.OracleCommandBuilder(aAdapter);
			aAdapter.Update(dataSet);
		}	
		
		/// <summary>
		/// Advances the held reader and returns false once the rows run out.
		/// </summary>
		public override bool Read()
		{
			return this._oraReader.Read();
		}

		/// <summary>
		/// The comparison is by reference, which works because DBNull.Value is the single DBNull
		/// instance.
		/// </summary>
		public override bool IsNull(string columnName)
		{
			if (this._oraReader[columnName]==DBNull.Value)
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
			return this._oraReader[columnName];
		}

		public override object getValue(int colIndex)
		{
			return this._oraReader.GetValue(colIndex);
		}

		/// <summary>
		/// Reads a parameter's value after execution, which is how output, input-output and
		/// return-value parameters are retrieved.
		/// </summary>
		public override object getParameterValue(string parameterName)
		{
			return this._oraCommand.Parameters[parameterName].Value;
		}

		/// <summary>
		/// With a null buffer, GetBytes copies nothing and returns the field's total length in
		/// bytes, so this gives the size of a binary column in the current row.
		/// </summary>
		public override long getByteSize(string columnName)
		{
			int columnIndex = this._oraReader.GetOrdinal(columnName);
			return this._oraReader.GetBytes(columnIndex,0, null, 0, 0);	
		}

		/// <summary>
		/// Reads a whole binary column in two passes: getByteSize gives the length, a buffer of
		/// exactly that length is allocated, and one GetBytes call copies from offset 0. Example: a
		/// 1,024-byte value gives size 1024 and a filled 1024-byte array; a zero-length value
		/// yields an empty array without the second read.
		/// </summary>
		public override byte[] getBytes(string columnName)
		{
			int columnIndex = this._oraReader.GetOrdinal(columnName);
			long size = this.getByteSize(columnName);

			byte[] tempBuffer = new byte[size];

			if (size>0)
			{
				this._oraReader.GetBytes(columnIndex,0, tempBuffer, 0, tempBuffer.GetLength(0));	
			}
		
			return tempBuffer;	
		}

		/// <summary>
		/// Copies one slice for chunked reads of large values: up to length bytes from position
		/// dataIndex in the column go into buffer starting at buffIndex. The count actually copied
		/// is discarded, so callers track their offsets themselves.
		/// </summary>
		public override void ReadBytes(string columnName, long dataIndex, byte[] buffer, int buffIndex, int length)
		{
			int columnIndex = this._oraReader.GetOrdinal(columnName);
			this._oraReader.GetBytes(columnIndex,dataIndex, buffer, buffIndex, length);	
		}

		/// <summary>
		/// Column count of the current result; with getFieldName it lets callers walk columns by
		/// index.
		/// </summary>
		public override int getFieldCount()
		{
			return this._oraReader.FieldCount;
		}

		public override string getFieldName(int index)
		{
			return this._oraReader.GetName(index);
		}
							
		#endregion
	
		/// <summary>
		/// Maps the neutral type codes onto OracleType. Several codes collapse: eBigInt, eNumeric,
		/// eDecimal and eCurrency all become Number, and the three date and time codes become
		/// DateTime. eBoolean and eGuid are bound as VarChar, and eVariant, which has no case,
		/// falls to the VarChar default.
		/// </summary>
		private System.Data.OracleClient.OracleType getOracleType(EDataType eType)
		{
			System.Data.OracleClient.OracleType oType ;

			switch (eType)
			{
				case EDataType.eVarchar:
					oType = System.Data.OracleClient.OracleType.VarChar;
					break;
				case EDataType.eChar:
					oType = System.Data.OracleClient.OracleType.Char;
					break;
				case EDataType.eNVarchar:
					oType = System.Data.OracleClient.OracleType.NVarChar;
					break;
				case EDataType.eNChar:
					oType = System.Data.OracleClient.OracleType.NChar;
					break;
				// Both binary kinds map to Raw, which binds a byte array.
				case EDataType.eVarBinary:
				case EDataType.eBinary:
					oType = System.Data.OracleClient.OracleType.Raw;
					break;
				case EDataType.eBigInt:
					oType = System.Data.OracleClient.OracleType.Number;
					break;
				case EDataType.eInt:
					oType = System.Data.OracleClient.OracleType.Int32;
					break;
				case EDataType.eSmallInt:
					oType = System.Data.OracleClient.OracleType.Int16;
					break;
				case EDataType.eTinyInt:
					oType = System.Data.OracleClient.OracleType.Byte;
					break;
				case EDataType.eDouble:
					oType = System.Data.OracleClient.OracleType.Double;
					break;
				case EDataType.eNumeric:
					oType = System.Data.OracleClient.OracleType.Number;
					break;
				case EDataType.eSingle:
					oType = System.Data.OracleClient.OracleType.Float;
					break;
				case EDataType.eDecimal:
					oType = System.Data.OracleClient.OracleType.Number;
					break;
				case EDataType.eBoolean:
					oType = System.Data.OracleClient.OracleType.VarChar;
					break;
				case EDataType.eCurrency:
					oType = System.Data.OracleClient.OracleType.Number;
					break;
				case EDataType.eDate:
				case EDataType.eDateTime:
				case EDataType.eTime:
					oType = System.Data.OracleClient.OracleType.DateTime;
					break;
				case EDataType.eCursor:
					oType = System.Data.OracleClient.OracleType.Cursor;
					break;
				case EDataType.eGuid:
					oType = System.Data.OracleClient.OracleType.VarChar;
					break;
				default:
					oType = System.Data.OracleClient.OracleType.VarChar;
					break;
			}

			return oType;
		}

	}
}
