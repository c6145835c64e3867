namespace Example
{
	using System.Collections;
	using JalmeLia;

	/// <summary>
	/// A business entity: a required name of at most 20 characters, an age from 0 to 150, a status
	/// that is A (active) or I (inactive), and the read-only Id the database gives it.
	/// </summary>
	public class Customer : PersistentObject
	{
		public Customer()
		{
			AddField(new PersistentField("Id", false, true, EDataType.eInt));
			AddField(new PersistentRangeField("Name", true, false, EDataType.eVarchar, 20, null));
			AddField(new PersistentRangeField("Age", false, false, EDataType.eInt, 0, 150));
			AddField(new PersistentMembershipField("Status", true, false, EDataType.eChar, new ArrayList(new object[] {"A", "I"})));
		}

		public Customer(string name, int age, string status) : this()
		{
			this["Name"].Value = name;
			this["Age"].Value = age;
			this["Status"].Value = status;
		}

		public override string ToString()
		{
			return this["Name"].Value + " (" + this["Age"].Value + ", " + this["Status"].Value + ")";
		}
	}
}
