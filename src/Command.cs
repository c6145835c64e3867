/*
 * Declares the provider-neutral command contract that DbObject forwards to. A command is prepared
 * with SQL text or a stored-procedure name and given typed parameters. It is then run as a
 * non-query, a scalar, a forward-only reader walked with Read and the get methods, or a DataSet
 * fill or update. Reader methods act on the reader opened by the last ExecuteReader, and Release
 * frees the command. Subclasses share getParamDirection to turn the library's direction enum into
 * the ADO.NET one.
 */
using System;
using System.Data;

namespace JalmeLia
{
	/// <summary>
	/// Summary description for Command.
	/// </summary>
	public abstract class Command
	{
		public abstract void AddParameter(string name, EDataType eType, EParamDirection direction);
		public abstract void AddParameter(string name, EDataType eType, EParamDirection direction, int size);
		public abstract void AddParameter(string name, EDataType eType, Object paramValue, EParamDirection direction);
		public abstract void AddParameter(string name, EDataType eType, Object paramValue, EParamDirection direction, int size);
		public abstract void AddParameter(string name, EDataType eType, Object paramValue, EParamDirection direction, bool bNull);
		public abstract void AddParameter(string name, EDataType eType, Object paramValue, EParamDirection direction, int size, bool bNull);

		/// <summary>
		/// PrepareNew always builds a new underlying command, while Prepare may reuse the existing
		/// one and reset its text and parameters.
		/// </summary>
		public abstract void PrepareNew(string commandString, bool isStoredProc);
		public abstract void Prepare(string commandString, bool isStoredProc);
		public abstract int ExecuteNonQuery();
		public abstract void ExecuteReader();
		public abstract Object ExecuteScalar();
		public abstract void Release();
		public abstract void ReleaseReader();
  		public abstract DataSet GetDataSet();
		public abstract void PopulateDataSet(string dataTableName, ref DataSet dataSet);
		public abstract void ProcessDataSet(DataSet dataSet);
		public abstract bool Read();
		public abstract bool IsNull(string columnName);
		public abstract bool IsNull(int colIndex);
		public abstract Object getValue(string columnName);
		public abstract Object getValue(int colIndex);
		public abstract Object getParameterValue(string parameterName);
		public abstract Int64 getByteSize(string columnName);
		public abstract byte[] getBytes(string columnName);
		public abstract void ReadBytes(string columnName, Int64 dataIndex, byte[] buffer, 
									   int buffIndex, int length);
		public  abstract int getFieldCount();
		public abstract string getFieldName(int index);
		public Command()
		{
		}
		/// <summary>
		/// Any value other than input, output or input-output, including one outside the enum,
		/// becomes ParameterDirection.ReturnValue, so an unknown direction turns into a
		/// return-value parameter instead of an error.
		/// </summary>
		protected ParameterDirection getParamDirection(EParamDirection direction)
		{
			ParameterDirection result;
			switch(direction)
			{
				case EParamDirection.eInput:
					result = ParameterDirection.Input;
					break;
				case EParamDirection.eOutput:
					result = ParameterDirection.Output;
					break;
				case EParamDirection.eInputOutput:
					result = ParameterDirection.InputOutput;
					break;
				default:
					result = ParameterDirection.ReturnValue;
					break;
			}

			return result;
		}
	}
}
