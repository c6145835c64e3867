/*
 * Runs the SqlClient-backed connection and command classes against a server process started by
 * SqlServerFixture, which xUnit shares across every test in this class. xUnit builds a new
 * instance for each test, so the constructor opens a fresh connection and Dispose releases the
 * last command and closes that connection. Each test goes through Execute first, which creates the
 * command, and then reuses that one command by calling Prepare with new text. The tests cover
 * typed parameters, readers, binary fields, DataSet write-back and server errors. Each test
 * creates a table under its own name.
 */
using System;
using System.Data;
using Xunit;

namespace JalmeLia.Tests
{
	/// <summary>
	/// The SqlClient provider against the SQL Server stand-in, called in the order DbObject calls it.
	/// </summary>
	public class SqlConnectionTests : IClassFixture<SqlServerFixture>, IDisposable
	{
		private SqlConnection _connection;
		/// <summary>
		/// Holds only the command from the latest Execute call, so Dispose relies on every test
		/// having called Execute before it ends.
		/// </summary>
		private Command _command;

		public SqlConnectionTests(SqlServerFixture server)
		{
			this._connection = new SqlConnection(server.ConnectionString);
			this._connection.OpenConnection(server.ConnectionString);
		}

		/// <summary>
		/// Releases and closes as DbObject.CloseConnection does.
		/// </summary>
		public void Dispose()
		{
			// TypedParametersAreStoredAndCounted closes the connection itself, so this check stops
			// Release and CloseConnection from running a second time.
			if (this._connection.IsOpen())
			{
				this._command.Release();
				this._connection.CloseConnection();
			}
		}

		private int Execute(string sql)
		{
			this._command = this._connection.CreateCommand(sql, false);
			return this._command.ExecuteNonQuery();
		}

		[Fact]
		public void TypedParametersAreStoredAndCounted()
		{
			Assert.True(this._connection.IsOpen());
			// Id is left out of the INSERT column list, so the server assigns it, and the
			// @@IDENTITY query below expects 1 for this first row.
			Execute("CREATE TABLE Typed (Id INTEGER PRIMARY KEY, Name VARCHAR(20), Title NVARCHAR(20), Age INT, Total BIGINT, Price DECIMAL(10,2), Rate FLOAT, Paid MONEY, Active BIT, Born DATETIME, Code UNIQUEIDENTIFIER, Note VARCHAR(20))");
			Guid gCode = Guid.NewGuid();
			this._command.Prepare("INSERT INTO Typed (Name, Title, Age, Total, Price, Rate, Paid, Active, Born, Code, Note) VALUES (@Name, @Title, @Age, @Total, @Price, @Rate, @Paid, @Active, @Born, @Code, @Note)", false);
			// The trailing 20 is a size, matching VARCHAR(20).
			this._command.AddParameter("@Name", EDataType.eVarchar, "Ann", EParamDirection.eInput, 20);
			this._command.AddParameter("@Title", EDataType.eNVarchar, "Dr. \u00c5", EParamDirection.eInput);
			this._command.AddParameter("@Age", EDataType.eInt, 42, EParamDirection.eInput);
			// 5000000000 is larger than Int32.MaxValue (2147483647), so it is passed as a long
			// literal to a BIGINT column.
			this._command.AddParameter("@Total", EDataType.eBigInt, 5000000000L, EParamDirection.eInput);
			this._command.AddParameter("@Price", EDataType.eDecimal, 12.34m, EParamDirection.eInput);
			this._command.AddParameter("@Rate", EDataType.eDouble, 0.5, EParamDirection.eInput);
			this._command.AddParameter("@Paid", EDataType.eCurrency, 99.95m, EParamDirection.eInput);
			this._command.AddParameter("@Active", EDataType.eBoolean, true, EParamDirection.eInput);
			this._command.AddParameter("@Born", EDataType.eDateTime, new DateTime(1980, 5, 17, 10, 30, 0), EParamDirection.eInput);
			this._command.AddParameter("@Code", EDataType.eGuid, gCode, EParamDirection.eInput);
			// This overload ends in true instead of a size, and the SELECT below expects Note IS
			// NULL, so the value "ignored" must not reach the row.
			this._command.AddParameter("@Note", EDataType.eVarchar, "ignored", EParamDirection.eInput, true);
			Assert.Equal(1, this._command.ExecuteNonQuery());

			this._command.Prepare("SELECT @@IDENTITY", false);
			// The identity is compared with 1L, so ExecuteScalar is expected to box it as a long
			// rather than an int.
			Assert.Equal(1L, this._command.ExecuteScalar());
			// Most columns are matched against literals. Only Code, Born and Paid go through
			// parameters, and they are added again for this new statement.
			this._command.Prepare("SELECT Title FROM Typed WHERE Name = 'Ann' AND Age = 42 AND Total = 5000000000 AND Price = 12.34 AND Rate = 0.5 AND Active = 1 AND Code = @Code AND Note IS NULL AND Born = @Born AND Paid = @Paid", false);
			this._command.AddParameter("@Code", EDataType.eGuid, gCode, EParamDirection.eInput);
			this._command.AddParameter("@Born", EDataType.eDateTime, new DateTime(1980, 5, 17, 10, 30, 0), EParamDirection.eInput);
			this._command.AddParameter("@Paid", EDataType.eCurrency, 99.95m, EParamDirection.eInput);
			// Reading Title back checks that the NVARCHAR parameter kept its non-ASCII character.
			Assert.Equal("Dr. \u00c5", this._command.ExecuteScalar());

			this._command.Release();
			this._connection.CloseConnection();
			Assert.False(this._connection.IsOpen());
			// Once CloseConnection has run, getConnection is expected to return null.
			Assert.Null(this._connection.getConnection());
		}

		[Fact]
		public void ReaderReadsRowsByNameAndIndex()
		{
			// The second row holds NULL in both Name and Born, which lets IsNull be checked by
			// name and by index.
			Execute("CREATE TABLE People (Id INT, Name NVARCHAR(20), Born DATETIME); INSERT INTO People VALUES (1, 'Ann', '2000-01-02 03:04:05'); INSERT INTO People VALUES (2, NULL, NULL)");
			this._command.Prepare("SELECT Id, Name, Born FROM People ORDER BY Id", false);
			this._command.ExecuteReader();

			Assert.Equal(3, this._command.getFieldCount());
			// Field indexes are zero-based, so index 1 is Name.
			Assert.Equal("Name", this._command.getFieldName(1));
			Assert.True(this._command.Read());
			Assert.Equal(1, this._command.getValue("Id"));
			Assert.Equal("Ann", this._command.getValue(1));
			Assert.Equal(new DateTime(2000, 1, 2, 3, 4, 5), this._command.getValue("Born"));
			Assert.False(this._command.IsNull("Name"));
			Assert.True(this._command.Read());
			Assert.True(this._command.IsNull("Name"));
			Assert.True(this._command.IsNull(2));
			// Only two rows exist, so the third Read returns false.
			Assert.False(this._command.Read());
			this._command.ReleaseReader();
		}

		[Fact]
		public void BinaryFieldIsReadWholeAndInParts()
		{
			byte[] aData = new byte[3000];
			// The fixed seed 7 makes every run produce the same 3000 bytes.
			new Random(7).NextBytes(aData);
			Execute("CREATE TABLE Files (Id INT, Data VARBINARY(8000))");
			this._command.Prepare("INSERT INTO Files VALUES (1, @Data)", false);
			this._command.AddParameter("@Data", EDataType.eVarBinary, aData, EParamDirection.eInput, aData.Length);
			this._command.ExecuteNonQuery();

			this._command.Prepare("SELECT Data FROM Files WHERE Id = 1", false);
			this._command.ExecuteReader();
			Assert.True(this._command.Read());
			Assert.Equal(3000L, this._command.getByteSize("Data"));
			Assert.Equal(aData, this._command.getBytes("Data"));
			byte[] aPart = new byte[10];
			// This copies 5 bytes, starting at field offset 2990, into aPart starting at index 5,
			// which gives source bytes 2990 to 2994.
			this._command.ReadBytes("Data", 2990, aPart, 5, 5);
			Assert.Equal(new ArraySegment<byte>(aData, 2990, 5), new ArraySegment<byte>(aPart, 5, 5));
			this._command.ReleaseReader();
		}

		[Fact]
		public void DataSetChangesAreWrittenBack()
		{
			Execute("CREATE TABLE Stock (Id INTEGER PRIMARY KEY, Item NVARCHAR(20), Qty INT); INSERT INTO Stock VALUES (1, 'nut', 5); INSERT INTO Stock VALUES (2, 'bolt', 7); INSERT INTO Stock VALUES (3, 'gear', 1)");
			this._command.Prepare("SELECT Id, Item, Qty FROM Stock ORDER BY Id", false);
			DataSet aSet = this._command.GetDataSet();
			DataTable aTable = aSet.Tables[0];
			Assert.Equal(3, aTable.Rows.Count);

			aTable.Rows[0]["Qty"] = 50;
			aTable.Rows[2].Delete();
			aTable.Rows.Add(4, "cog", 9);
			// Writes back one update (Id 1), one delete (Id 3) and one insert (Id 4). Rereading
			// should give rows 1, 2 and 4.
			this._command.ProcessDataSet(aSet);

			DataSet aAgain = new DataSet();
			this._command.PopulateDataSet("Stock", ref aAgain);
			DataRowCollection aRows = aAgain.Tables["Stock"].Rows;
			Assert.Equal(3, aRows.Count);
			Assert.Equal(50, aRows[0]["Qty"]);
			Assert.Equal("bolt", aRows[1]["Item"]);
			Assert.Equal("cog", aRows[2]["Item"]);
		}

		[Fact]
		public void MistakeInStatementGivesSqlException()
		{
			// The keyword is misspelled on purpose, so the server rejects the statement and the
			// provider raises a SqlException.
			Exception aException = Assert.Throws<System.Data.SqlClient.SqlException>(() => Execute("SELEC 1"));
			Assert.Contains("syntax error", aException.Message);
		}
	}
}
