/*
 * Holds one column value of a persistent object together with flags for null, changed, required
 * and read-only. Assigning Value sets the null flag from whether the value is null and marks the
 * field dirty; setting Null to true discards the value.
 */
namespace JalmeLia
{
	using System;

	/// <summary>
	/// Summary description for PersistentField.
	/// </summary>
	[Serializable]
	public class PersistentField
	{
		private string _name;
		/// <summary>
		/// Starts true, so a new field counts as null until a value is assigned.
		/// </summary>
		private bool _null = true;
		private bool _dirty = false;
		private bool _required = false;
		private bool _readOnly = false;
		protected EDataType _dataType;
		private object _value = null;

		public PersistentField()
		{}
		
		public PersistentField(string name, bool isRequired, bool isReadOnly, EDataType dataType)
		{
			this._name = name;
			this._required = isRequired;
			this._readOnly = isReadOnly;
			this._dataType = dataType;
		}
		
		public string Name
		{
			get{return this._name;}
		}
		
		public bool Required
		{
			get{return this._required;}
		}

		public bool ReadOnly
		{
			get{return this._readOnly;}
			set{this._readOnly = value;}
		}

		/// <summary>
		/// Setting false leaves the value and Dirty untouched, and neither direction marks the
		/// field dirty.
		/// </summary>
		public bool Null
		{
			get{return this._null;}
			set
			{
				this._null = value;
				if (value)
				{
					this._value = null;
				}
			}
		}

		public bool Dirty
		{
			get{return this._dirty;}
			set{this._dirty = value;}
		}

		public EDataType Type
		{
			get{return this._dataType;}
		}

		public virtual object Value
		{
			get{return this._value;}
			set
			{
				this._value=value;
				if (value==null)
				{
					this._null = true;
				}
				else
				{
					this._null = false;
				}
				this.Dirty=true;
			}
		}
	}
}
