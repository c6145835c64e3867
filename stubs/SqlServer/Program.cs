// STAND-IN for SQL Server, which these machines lack. A small console program that speaks just enough
// TDS 7.4 for System.Data.SqlClient and hands every statement to one SQLite database (Mono.Data.Sqlite),
// held in memory for all its connections. It listens on 127.0.0.1 only.
// Run: mono SqlServer.exe PORT    (it prints "Listening on PORT" once it accepts connections)
namespace SqlServer
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Globalization;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Numerics;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading;
	using Mono.Data.Sqlite;

	/// <summary>
	/// Opens the database, then serves each connection on its own thread.
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			SqliteConnection aDatabase = new SqliteConnection("Data Source=:memory:");
			aDatabase.Open();

			TcpListener aListener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			aListener.Start();
			Console.WriteLine("Listening on " + args[0]);

			while (true)
			{
				TdsSession aSession = new TdsSession(aListener.AcceptTcpClient(), aDatabase);
				new Thread(aSession.Run).Start();
			}
		}
	}

	/// <summary>
	/// One client connection: reads its TDS messages and answers them from the SQLite database.
	/// </summary>
	public class TdsSession
	{
		#region Constants
		private const byte SQL_BATCH = 0x01;
		private const byte RPC = 0x03;
		private const byte TABULAR_RESULT = 0x04;
		private const byte LOGIN7 = 0x10;
		private const byte PRELOGIN = 0x12;

		private const byte DONE = 0xFD;
		private const byte DONEPROC = 0xFE;
		private const byte DONEINPROC = 0xFF;
		private const int DONE_MORE = 0x01;
		private const int DONE_ERROR = 0x02;
		private const int DONE_COUNT = 0x10;
		private const int CMD_SELECT = 0xC1;

		/// <summary>
		/// sp_executesql, as SqlClient sends every command that has parameters.
		/// </summary>
		private const int PROC_EXECUTESQL = 10;
		private const int PACKET_SIZE = 4096;
		private const string SERVER_NAME = "SqlServer stand-in";

		/// <summary>
		/// Latin1_General_CI_AS: LCID 0x0409, code page 1252.
		/// </summary>
		private static readonly byte[] COLLATION = {0x09, 0x04, 0xD0, 0x00, 0x34};
		private static readonly Encoding CODE_PAGE = Encoding.GetEncoding(1252);

		/// <summary>
		/// SqlCommandBuilder wraps its select in SET statements, which SQLite does not know.
		/// </summary>
		private static readonly Regex LEADING_SET = new Regex(@"^\s*SET\s+(\w+)\s+(ON|OFF)\s*;?", RegexOptions.IgnoreCase);
		private static readonly Regex TRAILING_SET = new Regex(@"(\s*SET\s+\w+\s+(ON|OFF)\s*;?)+\s*$", RegexOptions.IgnoreCase);
		#endregion

		#region Instance Variables
		private TcpClient _client;
		private NetworkStream _stream;
		private SqliteConnection _database;
		#endregion

		public TdsSession(TcpClient client, SqliteConnection database)
		{
			this._client = client;
			this._stream = client.GetStream();
			this._database = database;
		}

		/// <summary>
		/// Answers messages until the client closes the connection.
		/// </summary>
		public void Run()
		{
			try
			{
				byte bType;
				byte[] aMessage;
				while ((aMessage = this.ReadMessage(out bType)) != null)
				{
					switch (bType)
					{
						case PRELOGIN:
							// VERSION 15.0.2000 at offset 11, then ENCRYPTION = 2 (not supported).
							this.Send(new byte[] {0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF,
													 0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00, 0x02});
							break;
						case LOGIN7:
							this.Send(LoginAnswer());
							break;
						case SQL_BATCH:
						case RPC:
							this.Send(this.Answer(bType == RPC, aMessage));
							break;
					}
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				this._client.Close();
			}
		}

		#region Packets
		/// <summary>
		/// Joins the packets of one message; null when the client has closed the connection.
		/// </summary>
		private byte[] ReadMessage(out byte bType)
		{
			MemoryStream aMessage = new MemoryStream();
			byte[] aHeader = new byte[8];
			bType = 0;
			do
			{
				if (!this.ReadFull(aHeader))
				{
					return null;
				}
				bType = aHeader[0];
				byte[] aData = new byte[((aHeader[2] << 8) | aHeader[3]) - 8];
				if (!this.ReadFull(aData))
				{
					return null;
				}
				aMessage.Write(aData, 0, aData.Length);
			}
			while ((aHeader[1] & 0x01) == 0);

			return aMessage.ToArray();
		}

		private bool ReadFull(byte[] aBuffer)
		{
			int nRead = 0;
			while (nRead < aBuffer.Length)
			{
				int nCount = this._stream.Read(aBuffer, nRead, aBuffer.Length - nRead);
				if (nCount == 0)
				{
					return false;
				}
				nRead += nCount;
			}

			return true;
		}

		/// <summary>
		/// Sends one tabular result, split into packets; the last one carries the end-of-message bit.
		/// </summary>
		private void Send(byte[] aData)
		{
			int nOffset = 0;
			byte nPacket = 1;
			do
			{
				int nLength = Math.Min(PACKET_SIZE - 8, aData.Length - nOffset);
				byte bLast = (byte)((nOffset + nLength == aData.Length) ? 1 : 0);
				byte[] aHeader = {TABULAR_RESULT, bLast, (byte)((nLength + 8) >> 8), (byte)(nLength + 8), 0, 0, nPacket++, 0};
				this._stream.Write(aHeader, 0, aHeader.Length);
				this._stream.Write(aData, nOffset, nLength);
				nOffset += nLength;
			}
			while (nOffset < aData.Length);
		}
		#endregion

		#region Requests
		/// <summary>
		/// Any user and password are accepted: the collation, LOGINACK for TDS 7.4, DONE.
		/// </summary>
		private static byte[] LoginAnswer()
		{
			MemoryStream aBuffer = new MemoryStream();
			BinaryWriter w = new BinaryWriter(aBuffer);
			w.Write((byte)0xE3);
			w.Write((ushort)8);
			w.Write((byte)7);
			w.Write((byte)COLLATION.Length);
			w.Write(COLLATION);
			w.Write((byte)0);

			w.Write((byte)0xAD);
			w.Write((ushort)(1 + 4 + 1 + SERVER_NAME.Length * 2 + 4));
			w.Write((byte)1);
			w.Write(new byte[] {0x74, 0x00, 0x00, 0x04});
			WriteBVarchar(w, SERVER_NAME);
			w.Write(new byte[] {0x0F, 0x00, 0x07, 0xD0});

			WriteDone(w, DONE, 0, 0, 0);
			return aBuffer.ToArray();
		}

		/// <summary>
		/// Runs a batch or an sp_executesql call. Any failure replaces the answer with an ERROR
		/// token and a DONE with its error bit.
		/// </summary>
		private byte[] Answer(bool bRpc, byte[] aMessage)
		{
			MemoryStream aBuffer = new MemoryStream();
			BinaryWriter w = new BinaryWriter(aBuffer);
			byte bFinal = bRpc ? DONEPROC : DONE;
			try
			{
				// ALL_HEADERS comes first; its first DWORD is its whole length.
				int nHeaders = BitConverter.ToInt32(aMessage, 0);
				ArrayList aParams = new ArrayList();
				string sText;
				if (bRpc)
				{
					sText = ReadRpc(new BinaryReader(new MemoryStream(aMessage, nHeaders, aMessage.Length - nHeaders)), aParams);
				}
				else
				{
					sText = Encoding.Unicode.GetString(aMessage, nHeaders, aMessage.Length - nHeaders);
				}
				this.Execute(w, sText, aParams, bRpc ? DONEINPROC : DONE);
				WriteDone(w, bFinal, 0, 0, 0);
			}
			catch (Exception e)
			{
				aBuffer.SetLength(0);
				WriteError(w, e.Message);
				WriteDone(w, bFinal, DONE_ERROR, 0, 0);
			}

			return aBuffer.ToArray();
		}

		/// <summary>
		/// Reads an sp_executesql call: the statement, the declarations (unused), then the named
		/// values, which are added to aParams.
		/// </summary>
		private static string ReadRpc(BinaryReader r, ArrayList aParams)
		{
			if ((r.ReadUInt16() != 0xFFFF) || (r.ReadUInt16() != PROC_EXECUTESQL))
			{
				throw new NotSupportedException("Stored procedures are not supported: SQLite has none.");
			}
			r.ReadUInt16();

			string sText = null;
			while (r.BaseStream.Position < r.BaseStream.Length)
			{
				string sName = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
				r.ReadByte();
				object oValue = ReadValue(r);
				if (sName.Length > 0)
				{
					aParams.Add(new SqliteParameter(sName, oValue));
				}
				else if (sText == null)
				{
					sText = (string)oValue;
				}
			}

			return sText;
		}

		/// <summary>
		/// Runs the statement on SQLite and writes its result sets, or its change count when it
		/// has none. SET FMTONLY ON sends no rows; SET NO_BROWSETABLE ON adds the base tables,
		/// columns and keys.
		/// </summary>
		private void Execute(BinaryWriter w, string sText, ArrayList aParams, byte bDone)
		{
			bool bFmtOnly = false;
			bool bBrowse = false;
			Match aSet;
			while ((aSet = LEADING_SET.Match(sText)).Success)
			{
				bool bOn = aSet.Groups[2].Value.ToUpper() == "ON";
				switch (aSet.Groups[1].Value.ToUpper())
				{
					case "FMTONLY":
						bFmtOnly = bOn;
						break;
					case "NO_BROWSETABLE":
						bBrowse = bOn;
						break;
				}
				sText = sText.Substring(aSet.Length);
			}
			sText = TRAILING_SET.Replace(sText, "");
			sText = Regex.Replace(sText, "@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);

			lock (this._database)
			{
				using (SqliteCommand aCommand = new SqliteCommand(sText, this._database))
				{
					foreach (SqliteParameter aParam in aParams)
					{
						aCommand.Parameters.Add(aParam);
					}
					using (SqliteDataReader aReader = aCommand.ExecuteReader(bBrowse ? CommandBehavior.KeyInfo : CommandBehavior.Default))
					{
						bool bResults = false;
						do
						{
							if (aReader.FieldCount > 0)
							{
								WriteResultSet(w, aReader, bFmtOnly, bBrowse, bDone);
								bResults = true;
							}
						}
						while (aReader.NextResult());

						if (!bResults)
						{
							WriteDone(w, bDone, DONE_MORE | DONE_COUNT, 0, aReader.RecordsAffected);
						}
					}
				}
			}
		}
		#endregion

		#region Parameter values
		/// <summary>
		/// Reads one parameter's TYPE_INFO and value; a null of any type gives DBNull.
		/// </summary>
		private static object ReadValue(BinaryReader r)
		{
			byte bType = r.ReadByte();
			int nScale = 0;
			int nLength;
			bool bNull;
			switch (bType)
			{
				case 0x62:
					// sql_variant: its length, then the base type and its properties before the value.
					r.ReadInt32();
					nLength = r.ReadInt32();
					if (nLength == 0)
					{
						return DBNull.Value;
					}
					bType = r.ReadByte();
					byte[] aProps = r.ReadBytes(r.ReadByte());
					if (aProps.Length > 0)
					{
						nScale = aProps[aProps.Length - 1];
					}
					return Decode(bType, nScale, r.ReadBytes(nLength - 2 - aProps.Length));
				case 0xA7:
				case 0xAF:
				case 0xE7:
				case 0xEF:
					// Maximum length and collation.
					r.ReadBytes(7);
					nLength = r.ReadUInt16();
					bNull = nLength == 0xFFFF;
					break;
				case 0xA5:
				case 0xAD:
					r.ReadUInt16();
					nLength = r.ReadUInt16();
					bNull = nLength == 0xFFFF;
					break;
				case 0x6A:
				case 0x6C:
					// Length and precision, then the scale.
					r.ReadBytes(2);
					nScale = r.ReadByte();
					nLength = r.ReadByte();
					bNull = nLength == 0;
					break;
				case 0x2A:
					nScale = r.ReadByte();
					nLength = r.ReadByte();
					bNull = nLength == 0;
					break;
				default:
					r.ReadByte();
					nLength = r.ReadByte();
					bNull = nLength == 0;
					break;
			}

			return bNull ? DBNull.Value : Decode(bType, nScale, r.ReadBytes(nLength));
		}

		/// <summary>
		/// Turns the bytes of a value of the given TDS type into its .NET value.
		/// </summary>
		private static object Decode(byte bType, int nScale, byte[] aData)
		{
			switch (bType)
			{
				case 0x26:
				case 0x30:
				case 0x34:
				case 0x38:
				case 0x7F:
					switch (aData.Length)
					{
						case 1:
							return aData[0];
						case 2:
							return BitConverter.ToInt16(aData, 0);
						case 4:
							return BitConverter.ToInt32(aData, 0);
						default:
							return BitConverter.ToInt64(aData, 0);
					}
				case 0x68:
				case 0x32:
					return aData[0] != 0;
				case 0x6D:
				case 0x3B:
				case 0x3E:
					return (aData.Length == 4) ? (object)BitConverter.ToSingle(aData, 0) : BitConverter.ToDouble(aData, 0);
				case 0x6E:
				case 0x3C:
					// money: the high DWORD first, in ten-thousandths.
					return (((long)BitConverter.ToInt32(aData, 0) << 32) | BitConverter.ToUInt32(aData, 4)) / 10000m;
				case 0x6F:
				case 0x3D:
					// datetime: days since 1900, then three-hundredths of a second, read to the millisecond.
					return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(aData, 0))
						.AddMilliseconds((int)(BitConverter.ToUInt32(aData, 4) / 0.3 + 0.5));
				case 0x2A:
					// datetime2: the time in units of 10^-scale seconds, then 3 bytes of days since 0001.
					long nTime = 0;
					for (int nIdx = aData.Length - 4; nIdx >= 0; nIdx--)
					{
						nTime = (nTime << 8) | aData[nIdx];
					}
					int nDays = aData[aData.Length - 3] | (aData[aData.Length - 2] << 8) | (aData[aData.Length - 1] << 16);
					return new DateTime(nDays * TimeSpan.TicksPerDay + nTime * (long)Math.Pow(10, 7 - nScale));
				case 0x6A:
				case 0x6C:
					// decimal: the sign (1 is positive), then the unscaled value, low byte first.
					byte[] aValue = new byte[16];
					Array.Copy(aData, 1, aValue, 0, aData.Length - 1);
					return new decimal(BitConverter.ToInt32(aValue, 0), BitConverter.ToInt32(aValue, 4),
						BitConverter.ToInt32(aValue, 8), aData[0] == 0, (byte)nScale);
				case 0x24:
					return new Guid(aData);
				case 0xA7:
				case 0xAF:
					return CODE_PAGE.GetString(aData);
				case 0xE7:
				case 0xEF:
					return Encoding.Unicode.GetString(aData);
				case 0xA5:
				case 0xAD:
					return aData;
				default:
					throw new NotSupportedException("Parameter type 0x" + bType.ToString("X2") + " is not supported.");
			}
		}
		#endregion

		#region Result tokens
		/// <summary>
		/// COLMETADATA, the browse tokens when asked for, the rows, then a DONE with their count.
		/// Each column takes the type SQLite gives it; types without a TDS match go as nvarchar.
		/// </summary>
		private static void WriteResultSet(BinaryWriter w, SqliteDataReader aReader, bool bFmtOnly, bool bBrowse, byte bDone)
		{
			int nColumns = aReader.VisibleFieldCount;
			Type[] aTypes = new Type[nColumns];
			int[] aScales = new int[nColumns];
			for (int nIdx = 0; nIdx < nColumns; nIdx++)
			{
				aTypes[nIdx] = aReader.GetFieldType(nIdx);
				if ((Type.GetTypeCode(aTypes[nIdx]) == TypeCode.Object) && (aTypes[nIdx] != typeof(Guid)) && (aTypes[nIdx] != typeof(byte[])))
				{
					aTypes[nIdx] = typeof(string);
				}
			}

			ArrayList aRows = new ArrayList();
			while (aReader.Read())
			{
				object[] aRow = new object[nColumns];
				for (int nIdx = 0; nIdx < nColumns; nIdx++)
				{
					aRow[nIdx] = aReader.GetValue(nIdx);
					if ((aTypes[nIdx] == typeof(decimal)) && (aRow[nIdx] != DBNull.Value))
					{
						aScales[nIdx] = Math.Max(aScales[nIdx], (decimal.GetBits(Convert.ToDecimal(aRow[nIdx]))[3] >> 16) & 0xFF);
					}
				}
				aRows.Add(aRow);
			}

			w.Write((byte)0x81);
			w.Write((ushort)nColumns);
			for (int nIdx = 0; nIdx < nColumns; nIdx++)
			{
				// User type 0; nullable and updatable.
				w.Write(0);
				w.Write((ushort)0x0009);
				WriteTypeInfo(w, aTypes[nIdx], aScales[nIdx]);
				WriteBVarchar(w, aReader.GetName(nIdx));
			}

			if (bBrowse)
			{
				WriteBrowseInfo(w, aReader.GetSchemaTable(), nColumns);
			}

			if (bFmtOnly)
			{
				aRows.Clear();
			}
			foreach (object[] aRow in aRows)
			{
				w.Write((byte)0xD1);
				for (int nIdx = 0; nIdx < nColumns; nIdx++)
				{
					WriteValue(w, aTypes[nIdx], aScales[nIdx], aRow[nIdx]);
				}
			}

			WriteDone(w, bDone, DONE_MORE | DONE_COUNT, CMD_SELECT, aRows.Count);
		}

		private static void WriteTypeInfo(BinaryWriter w, Type tType, int nScale)
		{
			switch (Type.GetTypeCode(tType))
			{
				case TypeCode.Int64:
					w.Write(new byte[] {0x26, 8});
					break;
				case TypeCode.Int32:
					w.Write(new byte[] {0x26, 4});
					break;
				case TypeCode.Int16:
					w.Write(new byte[] {0x26, 2});
					break;
				case TypeCode.Byte:
					w.Write(new byte[] {0x26, 1});
					break;
				case TypeCode.Boolean:
					w.Write(new byte[] {0x68, 1});
					break;
				case TypeCode.Double:
					w.Write(new byte[] {0x6D, 8});
					break;
				case TypeCode.Single:
					w.Write(new byte[] {0x6D, 4});
					break;
				case TypeCode.Decimal:
					w.Write(new byte[] {0x6A, 17, 38, (byte)nScale});
					break;
				case TypeCode.DateTime:
					// datetime2(7) keeps every tick, so values read back compare equal to those stored.
					w.Write(new byte[] {0x2A, 7});
					break;
				default:
					if (tType == typeof(Guid))
					{
						w.Write(new byte[] {0x24, 16});
					}
					else if (tType == typeof(byte[]))
					{
						w.Write((byte)0xA5);
						w.Write((ushort)8000);
					}
					else
					{
						w.Write((byte)0xE7);
						w.Write((ushort)8000);
						w.Write(COLLATION);
					}
					break;
			}
		}

		/// <summary>
		/// Writes a value as its column's type, converting what SQLite stored under another type.
		/// </summary>
		private static void WriteValue(BinaryWriter w, Type tType, int nScale, object oValue)
		{
			bool bVarLength = (tType == typeof(string)) || (tType == typeof(byte[]));
			if (oValue == DBNull.Value)
			{
				if (bVarLength)
				{
					w.Write((ushort)0xFFFF);
				}
				else
				{
					w.Write((byte)0);
				}
				return;
			}

			byte[] aData;
			switch (Type.GetTypeCode(tType))
			{
				case TypeCode.Int64:
					aData = BitConverter.GetBytes(Convert.ToInt64(oValue));
					break;
				case TypeCode.Int32:
					aData = BitConverter.GetBytes(Convert.ToInt32(oValue));
					break;
				case TypeCode.Int16:
					aData = BitConverter.GetBytes(Convert.ToInt16(oValue));
					break;
				case TypeCode.Byte:
					aData = new byte[] {Convert.ToByte(oValue)};
					break;
				case TypeCode.Boolean:
					aData = new byte[] {(byte)(Convert.ToBoolean(oValue) ? 1 : 0)};
					break;
				case TypeCode.Double:
					aData = BitConverter.GetBytes(Convert.ToDouble(oValue));
					break;
				case TypeCode.Single:
					aData = BitConverter.GetBytes(Convert.ToSingle(oValue));
					break;
				case TypeCode.Decimal:
					decimal dValue = Convert.ToDecimal(oValue);
					aData = new byte[17];
					aData[0] = (byte)((dValue < 0) ? 0 : 1);
					string sDigits = Math.Abs(dValue).ToString("F" + nScale, CultureInfo.InvariantCulture).Replace(".", "");
					BigInteger.Parse(sDigits).ToByteArray().CopyTo(aData, 1);
					break;
				case TypeCode.DateTime:
					DateTime dtValue = Convert.ToDateTime(oValue);
					aData = new byte[8];
					Array.Copy(BitConverter.GetBytes(dtValue.TimeOfDay.Ticks), aData, 5);
					Array.Copy(BitConverter.GetBytes((int)(dtValue.Ticks / TimeSpan.TicksPerDay)), 0, aData, 5, 3);
					break;
				default:
					if (tType == typeof(Guid))
					{
						aData = ((Guid)oValue).ToByteArray();
					}
					else if (tType == typeof(byte[]))
					{
						aData = (byte[])oValue;
					}
					else
					{
						aData = Encoding.Unicode.GetBytes(Convert.ToString(oValue, CultureInfo.InvariantCulture));
					}
					break;
			}

			if (bVarLength)
			{
				w.Write((ushort)aData.Length);
			}
			else
			{
				w.Write((byte)aData.Length);
			}
			w.Write(aData);
		}

		/// <summary>
		/// TABNAME lists the base tables; COLINFO gives each column its table, its key flag and its
		/// base name where that differs. SqlCommandBuilder builds its commands from these.
		/// </summary>
		private static void WriteBrowseInfo(BinaryWriter w, DataTable aSchema, int nColumns)
		{
			ArrayList aTables = new ArrayList();
			MemoryStream aInfo = new MemoryStream();
			BinaryWriter wInfo = new BinaryWriter(aInfo);
			for (int nIdx = 0; nIdx < nColumns; nIdx++)
			{
				DataRow aColumn = aSchema.Rows[nIdx];
				string sTable = Convert.ToString(aColumn["BaseTableName"]);
				string sColumn = Convert.ToString(aColumn["BaseColumnName"]);
				wInfo.Write((byte)(nIdx + 1));
				if (sTable.Length == 0)
				{
					// An expression: no table.
					wInfo.Write(new byte[] {0, 0x04});
					continue;
				}
				if (!aTables.Contains(sTable))
				{
					aTables.Add(sTable);
				}
				bool bRenamed = sColumn != Convert.ToString(aColumn["ColumnName"]);
				wInfo.Write((byte)(aTables.IndexOf(sTable) + 1));
				wInfo.Write((byte)((true.Equals(aColumn["IsKey"]) ? 0x08 : 0) | (bRenamed ? 0x20 : 0)));
				if (bRenamed)
				{
					WriteBVarchar(wInfo, sColumn);
				}
			}

			MemoryStream aNames = new MemoryStream();
			BinaryWriter wNames = new BinaryWriter(aNames);
			foreach (string sTable in aTables)
			{
				// One part: the table name.
				wNames.Write((byte)1);
				wNames.Write((ushort)sTable.Length);
				wNames.Write(Encoding.Unicode.GetBytes(sTable));
			}

			w.Write((byte)0xA4);
			w.Write((ushort)aNames.Length);
			w.Write(aNames.ToArray());
			w.Write((byte)0xA5);
			w.Write((ushort)aInfo.Length);
			w.Write(aInfo.ToArray());
		}

		/// <summary>
		/// Severity 16, so SqlClient throws a SqlException with the message.
		/// </summary>
		private static void WriteError(BinaryWriter w, string sMessage)
		{
			w.Write((byte)0xAA);
			w.Write((ushort)(4 + 1 + 1 + 2 + sMessage.Length * 2 + 1 + SERVER_NAME.Length * 2 + 1 + 4));
			w.Write(50000);
			w.Write((byte)1);
			w.Write((byte)16);
			w.Write((ushort)sMessage.Length);
			w.Write(Encoding.Unicode.GetBytes(sMessage));
			WriteBVarchar(w, SERVER_NAME);
			w.Write((byte)0);
			w.Write(1);
		}

		private static void WriteDone(BinaryWriter w, byte bToken, int nStatus, int nCommand, long nCount)
		{
			w.Write(bToken);
			w.Write((ushort)nStatus);
			w.Write((ushort)nCommand);
			w.Write(nCount);
		}

		private static void WriteBVarchar(BinaryWriter w, string sValue)
		{
			w.Write((byte)sValue.Length);
			w.Write(Encoding.Unicode.GetBytes(sValue));
		}
		#endregion
	}
}
