/*
 * Provider-neutral codes shared by the command and connection classes: which provider to use,
 * parameter types and directions, and the pass or fail status that the connections turn into a
 * transaction vote.
 */
namespace JalmeLia
{
	public enum EDBProvider : int
	{
		OLEDB = 1,
		SQLCLIENT = 2,
		ORACLECLIENT = 3
	}

	public enum EDataType : int
	{
		eVarchar = 0,
		eChar = 1,
		eNVarchar = 2,
		eNChar = 3,
		eVarBinary = 4,
		eBinary = 5,
		eBigInt = 6,
		eInt = 7,
		eSmallInt = 8,
		eTinyInt = 9,
		eDouble = 10,
		eNumeric = 11,
		eSingle = 12,
		eDecimal = 13,
		eBoolean = 14,
		eCurrency = 15,
		eDate = 16,
		eDateTime = 17,
		eTime = 18,
		eVariant = 19,
		eCursor = 20,
		eGuid = 21
	}

	public enum EParamDirection : int
	{
		eInput = 0,
		eOutput = 1,
		eInputOutput = 2,
		eReturnValue = 3
	}

	public enum EStatus : int
	{
		eFail = 0,
		eSuccess = 1
	}
}
