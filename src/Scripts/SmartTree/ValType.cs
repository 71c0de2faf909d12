namespace SmartTree
{
	// 값 타입
	public enum ValType
	{
		/// <summary>
		/// Values are explicit, from 0 to 2, and String is the default.
		/// </summary>
		String	= 0,		// 스트링
		Integer	= 1,		// 정수
		Float	= 2,		// 실수
	}
}
