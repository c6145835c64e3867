/*
 * Builds three customers in memory, catching on the way a missing required field and an
 * out-of-range age, then opens the connection from the ConnectionString setting and sends every
 * statement through one Command. Added customers are inserted and given their Ids, one is removed
 * and its row deleted, and one age is changed through a DataSet; the Command is released before
 * the connection closes.
 */
namespace Example
{
	using System;
	using System.Configuration;
	using System.Data;
	using JalmeLia;

	/// <summary>
	/// Keeps customers in PersistentObjects and a Collection, and stores and reads them through
	/// JalmeLia.SqlConnection and its Command against the SQL Server stand-in.
	/// </summary>
	public class Program
	{
		public static void Main()
		{
			#region Entities
			Customer aAnn = new Customer("Ann", 34, "A");
			aAnn.ValidateRequiredFields();

			Customer aNameless = new Customer();
			// Setting Status leaves Name as the one required field still null, so the exception
			// should name only that field.
			aNameless["Status"].Value = "I";
			try
			{
				aNameless.ValidateRequiredFields();
			}
			catch (Exception e)
			{
				Console.WriteLine("Mistake caught: " + e.Message);
			}
			try
			{
				// 200 lies outside the 0 to 150 range, so the field throws and keeps 34, which the
				// message prints.
				aAnn["Age"].Value = 200;
			}
			catch (Exception e)
			{
				Console.WriteLine("Mistake caught: " + e.Message + " Age stays " + aAnn["Age"].Value);
			}

			Collection aCustomers = new Collection();
			aCustomers.Add(aAnn, true);
			aCustomers.Add(new Customer("Bob", 51, "A"), true);
			aCustomers.Add(new Customer("Cid", 27, "I"), true);
			#endregion

			string sConnection = ConfigurationManager.AppSettings["ConnectionString"];
			Connection aConnection = new SqlConnection(sConnection);
			aConnection.OpenConnection(sConnection);

			#region Store, remove, read back
			Command aCommand = aConnection.CreateCommand("CREATE TABLE Customer (Id INTEGER PRIMARY KEY, Name VARCHAR(20) NOT NULL, Age INT, Status CHAR(1) NOT NULL)", false);
			aCommand.ExecuteNonQuery();
			foreach (Customer aCustomer in aCustomers.AddedItems)
			{
				aCommand.Prepare("INSERT INTO Customer (Name, Age, Status) VALUES (@Name, @Age, @Status)", false);
				aCommand.AddParameter("@Name", EDataType.eVarchar, aCustomer["Name"].Value, EParamDirection.eInput, 20);
				aCommand.AddParameter("@Age", EDataType.eInt, aCustomer["Age"].Value, EParamDirection.eInput, aCustomer["Age"].Null);
				aCommand.AddParameter("@Status", EDataType.eChar, aCustomer["Status"].Value, EParamDirection.eInput, 1);
				aCommand.ExecuteNonQuery();
				// @@IDENTITY returns the Id that the insert just generated, and it becomes the
				// customer's read-only Id.
				aCommand.Prepare("SELECT @@IDENTITY", false);
				aCustomer["Id"].Value = Convert.ToInt32(aCommand.ExecuteScalar());
				// Marking the customer as stored lets the later RemoveAt record it in
				// DeletedItems; the tests show that removing an item still marked new leaves no
				// record.
				aCustomer.IsNew = false;
				aCustomer.Dirty = false;
			}
			aCustomers.AddedItems.Clear();
			Console.WriteLine("Stored " + aCustomers.Count + " customers.");

			// Index 1 is Bob, so his is the row deleted below.
			aCustomers.RemoveAt(1);
			foreach (Customer aCustomer in aCustomers.DeletedItems)
			{
				Console.WriteLine("Deleted item: " + aCustomer);
				aCommand.Prepare("DELETE FROM Customer WHERE Id = @Id", false);
				aCommand.AddParameter("@Id", EDataType.eInt, aCustomer["Id"].Value, EParamDirection.eInput);
				aCommand.ExecuteNonQuery();
			}
			PrintCustomers(aCommand);
			#endregion

			#region Change one row through a DataSet
			aCommand.Prepare("SELECT Id, Name, Age, Status FROM Customer ORDER BY Id", false);
			DataSet aSet = aCommand.GetDataSet();
			// Rows are ordered by Id and Ann was inserted first, so row 0 is Ann, and her age goes
			// from 34 to 35.
			aSet.Tables[0].Rows[0]["Age"] = 35;
			aCommand.ProcessDataSet(aSet);
			Console.WriteLine("After Ann's birthday:");
			PrintCustomers(aCommand);
			#endregion

			aCommand.Release();
			aConnection.CloseConnection();
		}

		/// <summary>
		/// Reads the table back through the reader the command keeps.
		/// </summary>
		private static void PrintCustomers(Command aCommand)
		{
			aCommand.Prepare("SELECT Id, Name, Age, Status FROM Customer ORDER BY Id", false);
			aCommand.ExecuteReader();
			while (aCommand.Read())
			{
				Console.WriteLine("  " + aCommand.getValue("Id") + " " + aCommand.getValue("Name") + ", " + aCommand.getValue("Age") + ", " + aCommand.getValue("Status"));
			}
			aCommand.ReleaseReader();
		}
	}
}
