/*
 * Base for serviced COM+ business objects whose data lives in named PersistentField entries.
 * Subclasses register fields with AddField; callers reach them by name, check or reset change
 * tracking across all fields through Dirty, and call ValidateRequiredFields to reject required
 * fields that are still null.
 */
namespace JalmeLia
{
	using System;
	using System.EnterpriseServices;
	using System.Collections;

	/// <summary>
	/// Summary description for PersistentObject.
	/// </summary>
	/// 
	[Serializable]
	public abstract class PersistentObject: ServicedComponent
	{
		/// <summary>
		/// Keyed by field name; AddField with a name already present replaces the earlier field.
		/// </summary>
		private Hashtable _fields;
		bool _isNew = true;
		public PersistentObject()
		{
			this._fields = new Hashtable();
		}

		public bool IsNew
		{
			get{return this._isNew;}
			set{this._isNew = value;}
		}

		public bool Dirty
		{
			get
			{
				bool bDirty = false;
				PersistentField aField = null;

				IDictionaryEnumerator aEnum = this._fields.GetEnumerator();

				while(aEnum.MoveNext())
				{
					aField = (PersistentField)aEnum.Entry.Value;
					if (aField.Dirty)
					{
						bDirty = true;
						break;
					}
				}

				return bDirty;
			}
			// Applies the same flag to every field, for example false to clear all changes at
			// once.
			set
			{
				PersistentField aField = null;

				IDictionaryEnumerator aEnum = this._fields.GetEnumerator();

				while(aEnum.MoveNext())
				{
					aField = (PersistentField)aEnum.Entry.Value;
					aField.Dirty = value;
				}
			}
		}

		/// <summary>
		/// Returns null for a name that was never added.
		/// </summary>
		public PersistentField this[string name]
		{
			get
			{
				return (PersistentField)(this._fields[name]);
			}
		}

		protected void AddField(PersistentField value)
		{
			this._fields[value.Name]=value;
		}

		protected void RemoveField(string name)
		{
			this._fields.Remove(name);
		}

		/// <summary>
		/// Read-only fields are skipped. Every missing required field is gathered before a single
		/// exception is raised; example: null required fields A and B give "Required Field A is
		/// NULL. Required Field B is NULL. ", in hashtable order. With no fields nothing is thrown.
		/// </summary>
		public virtual void ValidateRequiredFields()
		{
			bool bValid = true;
			string sError = "";

			PersistentField aField = null;

			IDictionaryEnumerator aEnum = this._fields.GetEnumerator();

			while(aEnum.MoveNext())
			{
				aField = (PersistentField)aEnum.Entry.Value;
				if (!aField.ReadOnly)
				{
					if (aField.Required)
					{	
						if (aField.Null)
						{
							sError += "Required Field " + aField.Name + " is NULL. ";
							bValid = false;
						}
					}
				}
			}

			if (!bValid)
			{
				throw new Exception(sError);
			}
		}
	}
}
