/*
 * Implements the command contract over System.Data.OleDb. It holds the connection it was created
 * for, one OleDbCommand built by PrepareNew or reset by Prepare, and the data reader from the last
 * ExecuteReader. Parameters are appended to the current command after the library's type and
 * direction enums are mapped. Read methods all go through the stored reader, and the DataSet
 * methods wrap the command in an OleDbDataAdapter. Release closes the reader and disposes the
 * command, so PrepareNew or Prepare must run again before further use.
 */
using System;
using System.Data.OleDb;
using System.Data;

namespace JalmeLia
{
	/// <summary>
	/// Summary description for OleDbCommand.
	/// </summary>
	public class OleDbCommand : Command
	{
		#region Instance variables
		private System.Data.OleDb.OleDbConnection _oleDbConnection = null;
		/// <summary>
		/// Null until PrepareNew or Prepare runs, so parameters can only be added and commands only
		/// executed after one of them.
		/// </summary>
		private System.Data.OleDb.OleDbCommand _oleDbCommand = null;
		private System.Data.OleDb.OleDbDataReader _oleDbDataReader = null;
		#endregion
		public OleDbCommand(System.Data.OleDb.OleDbConnection connection)
		{
			_oleDbConnection = connection;
		}

		#region Command Parameter Methods
		public override void AddParameter(string name, EDataType eType, EParamDirection direction)
		{
			// Parameters are appended in call order; OLE DB binds them by position rather than by
			// name, so they must be added in the order the SQL or procedure expects.
			OleDbParameter aParam = new OleDbParameter(name, getOleDbType(eType));
			aParam.Direction = getParamDirection(direction);
			_oleDbCommand.Parameters.Add(aParam);			
		}

		public override void AddParameter(string name, EDataType eType, EParamDirection direction, int size)
		{
			OleDbParameter aParam = new OleDbParameter(name, getOleDbType(eType));
			aParam.Direction = getParamDirection(direction);
			aParam.Size = size;
			_oleDbCommand.Parameters.Add(aParam);			
		}

		public override void AddParameter(string name, EDataType eType, Object paramValue, EParamDirection direction, bool bNull)
		{
			OleDbParameter aParam = new OleDbParameter(name, getOleDbType(eType));
			aParam.Direction = getParamDirection(direction);
			// bNull wins over paramValue: the parameter gets DBNull.Value whatever value was
			// passed.
			if(bNull)
			{
				aParam.Value = System.DBNull.Value;
			}
			else
			{
				aParam.Value = paramValue;
			}
			_oleDbCommand.Parameters.Add(aParam);			
		}

		public override void AddParameter(string name, EDataType eType, Object paramValue, EParamDirection direction, int size, bool bNull)
		{
			// This overload passes size to the constructor rather than setting Size afterwards,
			// with the same effect on the parameter.
			OleDbParameter aParam = new OleDbParameter(name, getOleDbType(eType), size);
			aParam.Direction = getParamDirection(direction);
			if(bNull)
			{
				aParam.Value = System.DBNull.Value;
			}
			else
			{
				aParam.Value = paramValue;
			}
			_oleDbCommand.Parameters.Add(aParam);			
		}

		public override void AddParameter(string name, EDataType eType, Object paramValue, EParamDirection direction)
		{
			OleDbParameter aParam = new OleDbParameter(name, getOleDbType(eType));
			aParam.Direction = getParamDirection(direction);
			aParam.Value = paramValue;
			_oleDbCommand.Parameters.Add(aParam);			
		}

		public override void AddParameter(string name, EDataType eType, Object paramValue, EParamDirection direction, int size)
		{
			OleDbParameter aParam = new OleDbParameter(name, getOleDbType(eType), size);
			aParam.Direction = getParamDirection(direction);
			aParam.Value = paramValue;
			_oleDbCommand.Parameters.Add(aParam);			
		}
		#endregion
		#region Command Execute Methods
		public override void PrepareNew(string commandString, bool isStoredProc)
		{
			// A new OleDbCommand defaults to CommandType.Text, so only the stored-procedure case
			// needs setting.
			_oleDbCommand = new System.Data.OleDb.OleDbCommand(commandString, _oleDbConnection);
			if(isStoredProc)
			{
				_oleDbCommand.CommandType = CommandType.StoredProcedure;
			}
		}

		public override void Prepare(string commandString, bool isStoredProc)
		{
			if(_oleDbCommand == null)
			{
				PrepareNew(commandString, isStoredProc);
				return;
			}
			// Reusing the command clears the parameters of the last call and sets the command type
			// both ways, because the earlier use may have been a stored procedure.
			_oleDbCommand.Parameters.Clear();
			_oleDbCommand.CommandText = commandString;
			if(isStoredProc)
			{
				_oleDbCommand.CommandType = CommandType.StoredProcedure;
			}
			else
			{
				_oleDbCommand.CommandType = CommandType.Text;
			}
		}

		public override int ExecuteNonQuery()
		{
			return _oleDbCommand.ExecuteNonQuery();			
		}

		public override void ExecuteReader()
		{
			// Only one reader is kept. A new call closes the earlier reader first.
			ReleaseReader();
			_oleDbDataReader = _oleDbCommand.ExecuteReader();
		}

		public override Object ExecuteScalar()
		{
			return _oleDbCommand.ExecuteScalar();
		}
		#endregion

		public override void Release()
		{
			// The reader is closed before the command it was opened from is disposed.
			ReleaseReader();
			if(_oleDbCommand != null)
			{
				_oleDbCommand.Dispose();
				_oleDbCommand = null;
			}
		}

		public override void ReleaseReader()
		{
			if(_oleDbDataReader != null)
			{
				// The reference is kept after Close; closing an already closed reader again does
				// nothing.
				_oleDbDataReader.Close();
			}
		}
		#region DataSet methods
		public override DataSet GetDataSet()
		{
			DataSet aDataSet = new DataSet();
			OleDbDataAdapter oleDbAdapter = new OleDbDataAdapter(_oleDbCommand);
			// Fill runs the current command as the select command and puts each result set in its
			// own table of a new DataSet.
			oleDbAdapter.Fill(aDataSet);
			return aDataSet;
		}

		public override void PopulateDataSet(string dataTableName, ref DataSet dataSet)
		{
			OleDbDataAdapter oleDbAdapter = new OleDbDataAdapter(_oleDbCommand);
			// Rows go into the named table of the caller's DataSet, and Fill creates that table if
			// it does not exist yet.
			oleDbAdapter.Fill(dataSet, dataTableName);
		}
		/// <summary>
		/// Update uses an adapter built around the current command; its command builder writes the
		/// row changes back.
		/// </summary>
		public override void ProcessDataSet(DataSet dataSet)
		{
			OleDbDataAdapter oleDbAdapter = new OleDbDataAdapter(_oleDbCommand);
			// The builder attaches itself to the adapter and derives insert, update and delete
			// statements from the command's query, so that query must return a key column of a
			// single table.
			new OleDbCommandBuilder(oleDbAdapter);
			oleDbAdapter.Update(dataSet);
		}
		#endregion
		#region ReadMethods
		public override bool Read()
		{
			return _oleDbDataReader.Read();
		}
		public override bool IsNull(string columnName)
		{
			// An unknown column name throws from the indexer instead of returning false.
			return (_oleDbDataReader[columnName] == DBNull.Value);
		}

		public override bool IsNull(int colIndex)
		{
			if(getValue(colIndex) == DBNull.Value)
				return true;
			else
				return false;
		}
		
		public override Object getValue(string columnName)
		{
			return _oleDbDataReader[columnName];
		}

		public override Object getValue(int colIndex)
		{
			return _oleDbDataReader.GetValue(colIndex);
		}

		public override Object getParameterValue(string parameterName)
		{
			return _oleDbCommand.Parameters[parameterName].Value;
		}

		public override Int64 getByteSize(string columnName)
		{
			int colIdx = _oleDbDataReader.GetOrdinal(columnName);
			// GetBytes with a null buffer returns the field's total length in bytes without
			// copying any data.
			return _oleDbDataReader.GetBytes(colIdx,0,null,0,0);
		}

		public override Byte []getBytes(string columnName)
		{
			int colIdx = _oleDbDataReader.GetOrdinal(columnName);
			Int64 size = getByteSize(columnName);
			// The length is cast to Int32 for the array, so a zero-length field yields an empty
			// array and no read, while a 1000-byte value is copied in one call from offset 0.
			Byte [] buffer = new Byte[(Int32)size];
			if(size > 0)
			{
				_oleDbDataReader.GetBytes(colIdx,0,buffer,0,buffer.GetLength(0));
			}			
			return buffer;					
		}
		public override void ReadBytes(string columnName,Int64 dataIndex, byte[] buffer, 
									   int buffIndex, int length)
		{
			int colIdx = _oleDbDataReader.GetOrdinal(columnName);
			// Copies up to length bytes, starting at dataIndex within the field, into buffer at
			// buffIndex, which lets a large value be read in pieces by advancing dataIndex.
			_oleDbDataReader.GetBytes(colIdx, dataIndex, buffer, buffIndex, length);
		}
		public override int getFieldCount()
		{
			return _oleDbDataReader.FieldCount;
		}
		public override string getFieldName(int index)
		{
			return _oleDbDataReader.GetName(index);
		}
		#endregion
		/// <summary>
		/// Unlisted values fall back to VarChar; eCursor maps to IDispatch, and the date kinds map
		/// to DBDate, DBTimeStamp and DBTime.
		/// </summary>
		private OleDbType getOleDbType(EDataType eType)
		{
			OleDbType oleDbType;	
			switch(eType)
			{
				case EDataType.eVarchar:
					oleDbType = OleDbType.VarChar;
					break;
				case EDataType.eChar:
					oleDbType = OleDbType.Char;
					break;
				case EDataType.eNVarchar:
					oleDbType = OleDbType.VarWChar;
					break;
				case EDataType.eNChar:
					oleDbType = OleDbType.WChar;
					break;
				case EDataType.eVarBinary:
					oleDbType = OleDbType.VarBinary;
					break;
				case EDataType.eBinary:
					oleDbType = OleDbType.Binary;
					break;
				case EDataType.eBigInt:
					oleDbType = OleDbType.BigInt;
					break;
				case EDataType.eInt:
					oleDbType = OleDbType.Integer;
					break;
				case EDataType.eSmallInt:
					oleDbType = OleDbType.SmallInt;
					break;
				case EDataType.eTinyInt:
					oleDbType = OleDbType.TinyInt;
					break;
				case EDataType.eDouble:
					oleDbType = OleDbType.Double;
					break;
				case EDataType.eNumeric:
					oleDbType = OleDbType.Numeric;
					break;
				case EDataType.eSingle:
					oleDbType = OleDbType.Single;
					break;
				case EDataType.eDecimal:
					oleDbType = OleDbType.Decimal;
					break;
				case EDataType.eBoolean:
					oleDbType = OleDbType.Boolean;
					break;
				case EDataType.eCurrency:
					oleDbType = OleDbType.Currency;
					break;
				case EDataType.eDate:
					oleDbType = OleDbType.DBDate;
					break;
				case EDataType.eDateTime:
					oleDbType = OleDbType.DBTimeStamp;
					break;
				case EDataType.eTime:
					oleDbType = OleDbType.DBTime;
					break;
				case EDataType.eVariant:
					oleDbType = OleDbType.Variant;
					break;
				case EDataType.eCursor:
					oleDbType = OleDbType.IDispatch;
					break;
				case EDataType.eGuid:
					oleDbType = OleDbType.Guid;
					break;
				default:
					oleDbType = OleDbType.VarChar;
					break;
			}
			return oleDbType;
		}
	}
}
