using System;

namespace SmartTree
{	
	// 데이터 타입
	public enum DataType
	{
		/// <summary>
		/// Values are explicit, from 0 to 3, and Static is the default.
		/// </summary>
		Static = 0,			// 스태틱
		Variable = 1,		// 변수
		System = 2,			// 시스템
		Enum = 3,
	}
}
