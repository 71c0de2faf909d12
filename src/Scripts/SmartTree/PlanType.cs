namespace SmartTree
{
	// 계획 타입
	public enum PlanType
	{
		/// <summary>
		/// Values are explicit, from 0 to 5, and Priority is the default.
		/// </summary>
		Priority = 0,		// 우선순위
		Sequence = 1,		// 순차적
		SeqLoop = 2,		// 순차적 루프
		Rand = 3,			// 임의
		Only = 4,			// 단일
		Once = 5,			// 일회
	}
}
