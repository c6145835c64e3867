/*
 * Defines a small entity and checks the field rules a PersistentObject relies on: which null
 * fields ValidateRequiredFields reports, how the object's Dirty flag follows and sets its fields,
 * and that range and membership fields throw on a rejected value while keeping the value they
 * already held.
 */
using System;
using System.Collections;
using Xunit;

namespace JalmeLia.Tests
{
	/// <summary>
	/// An entity as a program derives it from PersistentObject.
	/// </summary>
	public class TestEntity : PersistentObject
	{
		public TestEntity()
		{
			AddField(new PersistentRangeField("Name", true, false, EDataType.eVarchar, 5, null));
			AddField(new PersistentRangeField("Age", true, false, EDataType.eInt, 0, 120));
			// Id has both flags set, and the first test shows it is not reported when null.
			AddField(new PersistentField("Id", true, true, EDataType.eInt));
			AddField(new PersistentField("Note", false, false, EDataType.eVarchar));
		}
	}

	public class PersistentObjectTests
	{
		[Fact]
		public void ValidateRequiredFieldsReportsEveryNullWritableField()
		{
			TestEntity aEntity = new TestEntity();
			Exception aException = Assert.Throws<Exception>(() => aEntity.ValidateRequiredFields());
			Assert.Contains("Required Field Name is NULL.", aException.Message);
			Assert.Contains("Required Field Age is NULL.", aException.Message);
			// Id is left out even though its first flag is set, and Note is left out because it is
			// optional.
			Assert.DoesNotContain("Id", aException.Message);
			Assert.DoesNotContain("Note", aException.Message);

			aEntity["Name"].Value = "Ann";
			aEntity["Age"].Value = 30;
			aEntity.ValidateRequiredFields();
		}

		[Fact]
		public void DirtyFollowsAnyFieldAndSetsEveryField()
		{
			TestEntity aEntity = new TestEntity();
			Assert.False(aEntity.Dirty);
			aEntity["Note"].Value = "x";
			Assert.True(aEntity.Dirty);

			// Clearing the object's flag clears every field's flag, as Note shows.
			aEntity.Dirty = false;
			Assert.False(aEntity["Note"].Dirty);
			aEntity.Dirty = true;
			Assert.True(aEntity["Name"].Dirty && aEntity["Age"].Dirty && aEntity["Id"].Dirty);
		}

		[Fact]
		public void RangeFieldStoresAValueInRangeAndKeepsTheOldOneOtherwise()
		{
			PersistentRangeField aField = new PersistentRangeField("Age", true, false, EDataType.eInt, 0, 120);
			aField.Value = 30;
			Assert.True(aField.Dirty);
			aField.Dirty = false;

			// 121 and -1 lie just outside 0 to 120; both throw, and neither changes the value or
			// the dirty flag.
			Assert.Throws<Exception>(() => aField.Value = 121);
			Assert.Throws<Exception>(() => aField.Value = -1);
			Assert.Equal(30, aField.Value);
			Assert.False(aField.Dirty);
		}

		[Fact]
		public void RangeFieldLimitsTextLengthByItsMinimum()
		{
			// For a text type the minimum, 5, acts as the maximum length: five characters pass and
			// six throw.
			PersistentRangeField aField = new PersistentRangeField("Name", true, false, EDataType.eVarchar, 5, null);
			aField.Value = "abcde";
			Exception aException = Assert.Throws<Exception>(() => aField.Value = "abcdef");
			Assert.Equal("Value specified does not fall within the required range.", aException.Message);
			Assert.Equal("abcde", aField.Value);
		}

		[Fact]
		public void RangeFieldOfAnUnlistedTypeRejectsEveryValueOnceALimitIsSet()
		{
			PersistentRangeField aField = new PersistentRangeField("Title", false, false, EDataType.eNVarchar);
			aField.Value = "free";
			// After setRange sets a limit, this type refuses even a one-character value, while
			// "free", which was set before the limit, stays.
			aField.setRange(1, null);
			Assert.Throws<Exception>(() => aField.Value = "a");
			Assert.Equal("free", aField.Value);
		}

		[Fact]
		public void MembershipFieldTakesOnlyItsLookupValues()
		{
			PersistentMembershipField aField = new PersistentMembershipField("Status", true, false, EDataType.eChar, new ArrayList(new object[] {"A", "I"}));
			aField.Value = "I";
			Assert.True(aField.Dirty);
			Exception aException = Assert.Throws<Exception>(() => aField.Value = "X");
			Assert.Equal("Value specified is not part of lookup values.", aException.Message);
			// null is not among the lookup values either, so it throws just as X does.
			Assert.Throws<Exception>(() => aField.Value = null);
			Assert.Equal("I", aField.Value);
		}
	}
}
