/*
 * Restricts a field to values found in a lookup list: assigning Value checks the list first and
 * throws before anything is stored.
 */
namespace JalmeLia
{
	using System;
	using System.Collections;

	/// <summary>
	/// Summary description for PersistentMembershipField.
	/// </summary>
	[Serializable]
	public class PersistentMembershipField:PersistentField
	{
		
		/// <summary>
		/// Held by reference; setMembers and the constructor store the caller's list, so later
		/// changes to that list change what is accepted. The parameterless constructor leaves it
		/// null until setMembers is called.
		/// </summary>
		public ArrayList _values;

		public PersistentMembershipField(string name, bool isRequired, bool isReadOnly, EDataType dataType):base(name, isRequired, isReadOnly, dataType)
		{
			_values = new ArrayList();
		}

		public PersistentMembershipField()
		{}

		public PersistentMembershipField(string name, bool isRequired, bool isReadOnly, EDataType dataType, ArrayList values):base(name, isRequired, isReadOnly, dataType)
		{
			this._values = values;
		}

		public void setMembers(ArrayList values)
		{
			this._values = values;
		}

		public ArrayList getMembers()
		{
			return this._values;
		}

		public bool IsMember(object objValue)
		{
			return this._values.Contains(objValue);	
		}

		public override object Value
		{
			get{return base.Value;}
			set
			{
				// Contains compares with Equals, so the boxed type matters: a boxed int 5 does not
				// match a boxed long 5 in the list.
				if (!this._values.Contains(value))
				{
					throw new Exception("Value specified is not part of lookup values.");
				}

				base.Value=value;
			}
		}
	}
}
