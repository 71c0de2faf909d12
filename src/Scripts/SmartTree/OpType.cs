namespace SmartTree
{
	public enum OpType
	{
		Noop = 0,			// 연산없음
		Equal = 1,			// 같다
		NotEqual = 2,		// 같지않다
		Less = 3,			// 보다 작음
		Greater = 4,		// 보다 큼
		LessEqual = 5,		// 보다 작거나 같음
		GreaterEqual = 6,	// 보다 크거나 같음
		Set = 7,			// 대입
		AddSet = 8,			// 더하기 대입
		SubSet = 9,			// 빼기 대입
		MulSet = 10,		// 곱하기 대입
		DecSet = 11,		// 나누기 대입
		ExpSet = 12,		// 제곱 대입
		NegaSet = 13,		// 반대값 대입
		AbsSet = 14,		// 절대값 대입
		RandomSet = 15,		// 랜덤값 대입
		RandSet = RandomSet,
		/// <summary>
		/// MAX takes 16, one past RandSet's 15. SendMsg's explicit 17 follows it.
		/// </summary>
		MAX,
		SendMsg = 17,		// 메시지 보내기
		PlayAnim = 18,		// 애니메이션 재생
		PlaySound = 19,		// 사운드 재생
		SwitchAnim = 20,    // 에니메이션 교체
		BlendAnim = 21,    // 애니메이션 블렌딩
	}
}
