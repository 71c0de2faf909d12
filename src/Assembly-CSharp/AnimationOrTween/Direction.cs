namespace AnimationOrTween
{
	/// <summary>Direction enum is used by OnClick, OnHover, OnPress, and UIButtonPlayAnimation.</summary>
	public enum Direction
	{
		/// <summary>
		/// Reverse and Forward share the values -1 and 1 with DisableCondition's matching members.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
