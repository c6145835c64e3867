/*
 * Checks what Collection records: removals only of items already stored, additions only when they
 * are marked, and that Items returns a copy.
 */
using Xunit;

namespace JalmeLia.Tests
{
	public class CollectionTests
	{
		/// <summary>
		/// IsNew set to false marks an item as already in the database.
		/// </summary>
		private static TestEntity Stored()
		{
			TestEntity aEntity = new TestEntity();
			aEntity.IsNew = false;
			return aEntity;
		}

		[Fact]
		public void RemoveAndRemoveAtRecordOnlyStoredItems()
		{
			Collection aCollection = new Collection();
			TestEntity aStored = Stored();
			TestEntity aNew = new TestEntity();
			TestEntity aStoredToo = Stored();
			aCollection.Add(aStored);
			aCollection.Add(aNew);
			aCollection.Add(aStoredToo);
			aCollection.Add(new TestEntity());

			aCollection.Remove(aNew);
			aCollection.Remove(aStored);
			// After the two Remove calls the list holds aStoredToo and then the unsaved entity, so
			// index 1 drops the unsaved one and index 0 drops aStoredToo.
			aCollection.RemoveAt(1);
			aCollection.RemoveAt(0);

			Assert.Empty(aCollection);
			Assert.Equal(new object[] {aStored, aStoredToo}, aCollection.DeletedItems.ToArray());
		}

		[Fact]
		public void AddMarkedAsAddedIsRecordedAndItemsIsACopy()
		{
			Collection aCollection = new Collection();
			TestEntity aAdded = new TestEntity();
			aCollection.Add(new TestEntity());
			aCollection.Add(aAdded, true);

			Assert.Equal(new object[] {aAdded}, aCollection.AddedItems.ToArray());
			aCollection.Items.Clear();
			Assert.Equal(2, aCollection.Count);
			Assert.Same(aAdded, aCollection.Items[1]);
		}
	}
}
