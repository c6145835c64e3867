/*
 * Keeps an ordered list of objects and, beside it, two change lists: AddedItems collects values
 * added through the marking overload, and DeletedItems collects removed values whose IsNew is
 * false, so a caller can later tell what to insert and what to delete. Removal casts each item to
 * PersistentObject, so every item that may be removed must be of that type.
 */
using System;
using System.Collections;

namespace JalmeLia
{	
	/// <summary>
	/// Summary description for Collection.
	/// </summary>
	[Serializable]
	public class Collection : CollectionBase
	{
		#region Instance variables
		ArrayList mDeletedItems = null;
		ArrayList mAddedItems = null;
		#endregion
		
		#region Constructors
		public Collection()
		{
			mDeletedItems = new ArrayList();
			mAddedItems = new ArrayList();
		}
		#endregion
		#region Misc Methods
		public int IndexOf(Object value)
		{
			return List.IndexOf(value);
		}

		public bool Contains(Object value)
		{
			return List.Contains(value);
		}

		public ArrayList DeletedItems
		{
			get 
			{
				if(mDeletedItems == null)
				{
					mDeletedItems = new ArrayList();
				}
				return mDeletedItems;
			}
		}

		public ArrayList AddedItems
		{
			get 
			{
				if(mAddedItems == null)
				{
					mAddedItems = new ArrayList();
				}
				return mAddedItems;
			}
		}

		/// <summary>
		/// Returns current items from the list, 
		/// does not include items marked as "deleted" 
		/// </summary>
		public ArrayList Items
		{
			get 
			{
				ArrayList result = new ArrayList();
				// Items is a fresh ArrayList filled from the live list, so adding to or removing
				// from the result leaves the collection unchanged.
				for(int nIdx = 0; nIdx < this.Count; nIdx++)
				{
					result.Add(this[nIdx]);
				}

				return result;
			}
		}
		/// <summary>
		/// Return item at a specified position in the collection
		/// </summary>
		public object this[int index]
		{
			get
			{
				return List[index];					
			}
		}
		#endregion
		#region Change Methods
		public void Add(Object value)
		{
			List.Add(value);
		}

		public void Add(Object value, bool bMarkAsAdded)
		{
			List.Add(value);
			if(bMarkAsAdded)
			{
				mAddedItems.Add(value);
			}
		}

		/// <summary>
		/// Removing a new object just drops it, while one already stored is remembered in
		/// DeletedItems.
		/// </summary>
		public void Remove(Object value)
		{
			List.Remove(value);
			if(((PersistentObject)value).IsNew == false)
			{
				mDeletedItems.Add(value);
			}
		}

		public void RemoveAt(int nIndex)
		{
			// The item is fetched before RemoveAt because afterwards the same index points to the
			// following item.
			Object item = List[nIndex];
			List.RemoveAt(nIndex);
			if(((PersistentObject)item).IsNew == false)
			{
				mDeletedItems.Add(item);
			}
		}
		#endregion
	}
}
