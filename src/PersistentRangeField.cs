/*
 * Restricts a field to bounds given at construction or through setRange; assigning Value checks
 * the bounds according to the data type and throws before anything is stored. With both bounds
 * null every value passes.
 */
namespace JalmeLia
{
	using System;

	/// <summary>
	/// Summary description for PersistentRangeField.
	/// </summary>
	[Serializable]
	public class PersistentRangeField:PersistentField
	{
	
		/// <summary>
		/// Bounds are unboxed to the field's type, so they must be boxed as exactly that type: an
		/// eInt field needs int bounds, because unboxing a boxed long to int throws
		/// InvalidCastException. The same holds for the assigned value.
		/// </summary>
		object _minValue = null;
		object _maxValue = null;

		public PersistentRangeField(string name, bool isRequired, bool isReadOnly, EDataType dataType):base(name, isRequired, isReadOnly, dataType)
		{
		}
		
		public PersistentRangeField()
		{}

		public PersistentRangeField(string name, bool isRequired, bool isReadOnly, EDataType dataType, object minValue, object maxValue):base(name, isRequired, isReadOnly, dataType)
		{
			this._minValue = minValue;
			this._maxValue = maxValue;
		}

		public void setRange(object minValue, object maxValue)
		{
			this._minValue = minValue;
			this._maxValue = maxValue;
		}

		public object getMinValue()
		{
			return this._minValue;
		}

		public object getMaxValue()
		{
			return this._maxValue;
		}
		
		public override object Value
		{
			get{return base.Value;}
			set
			{
				bool isValid = false;

				if ((this._minValue==null) && (this._maxValue==null))
				{
					isValid = true;
				}
				else
				{
					// Each numeric case checks the minimum, then the maximum; the break inside the
					// minimum check leaves the switch early with isValid false. Example for eInt
					// with bounds 1 and 10: 0 fails at the minimum, 11 passes the minimum and
					// fails the maximum, 5 passes both. A null value with a bound set throws at
					// the unboxing cast.
					switch (this._dataType)
					{
						case EDataType.eBigInt:
							if (this._minValue!=null)
							{
								isValid = ((long)value>=(long)this._minValue);
								if (!isValid)
								{
									break;
								}
							}

							if (this._maxValue!=null)
							{
								isValid = ((long)value<=(long)this._maxValue);
							}
						
							break;
						case EDataType.eInt:
							if (this._minValue!=null)
							{
								isValid = ((int)value>=(int)this._minValue);
								if (!isValid)
								{
									break;
								}
							}

							if (this._maxValue!=null)
							{
								isValid = ((int)value<=(int)this._maxValue);
							}
						
							break;
						case EDataType.eSmallInt:
							if (this._minValue!=null)
							{
								isValid = ((short)value>=(short)this._minValue);
								if (!isValid)
								{
									break;
								}
							}

							if (this._maxValue!=null)
							{
								isValid = ((short)value<=(short)this._maxValue);
							}
						
							break;
						case EDataType.eTinyInt:
							if (this._minValue!=null)
							{
								isValid = ((byte)value>=(byte)this._minValue);
								if (!isValid)
								{
									break;
								}
							}

							if (this._maxValue!=null)
							{
								isValid = ((byte)value<=(byte)this._maxValue);
							}
						
							break;
						// For strings only _minValue is used, as a maximum length, and _maxValue
						// is ignored. Example with _minValue 5: "abc" (3) and "hello" (5) pass,
						// "hello!" (6) fails. _minValue must be a boxed int here.
						case EDataType.eVarchar:
						case EDataType.eChar:
							if (this._minValue!=null)
							{
								isValid = !( ((string)value).Length > (int)this._minValue);
							}
							else
							{
								isValid = true;
							}
						
							break;
						case EDataType.eDecimal:

							if (this._minValue!=null)
							{
								isValid = ((decimal)value>=(decimal)this._minValue);
								if (!isValid)
								{
									break;
								}
							}

							if (this._maxValue!=null)
							{
								isValid = ((decimal)value<=(decimal)this._maxValue);
							}
						
							break;
						case EDataType.eDouble:
						case EDataType.eNumeric:

							if (this._minValue!=null)
							{
								isValid = ((double)value>=(double)this._minValue);
								if (!isValid)
								{
									break;
								}
							}

							if (this._maxValue!=null)
							{
								isValid = ((double)value<=(double)this._maxValue);
							}
						
							break;
						case EDataType.eDateTime:
						case EDataType.eTime:

							if (this._minValue!=null)
							{
								isValid = ((DateTime)value>=(DateTime)this._minValue);
								if (!isValid)
								{
									break;
								}
							}

							if (this._maxValue!=null)
							{
								isValid = ((DateTime)value<=(DateTime)this._maxValue);
							}
						
							break;
						// Types with no case here, such as eDate, eSingle and eBoolean, keep
						// isValid false, so once any bound is set every assignment to such a field
						// throws.
						default:
							break;
					}
				}

				

				// Checking before base.Value means a rejected value leaves the stored value and
				// Dirty unchanged.
				if (!isValid)
				{
					throw new Exception("Value specified does not fall within the required range.");
				}
				
				base.Value=value;
			}
		}
	}
}
