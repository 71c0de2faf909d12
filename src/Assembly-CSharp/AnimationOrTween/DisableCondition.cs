namespace AnimationOrTween
{
	/// <summary>Action to apply to the collider used by OnClick, OnHover, and OnPress.</summary>
	public enum DisableCondition
	{
		/// <summary>
		/// DisableAfterReverse and DisableAfterForward mirror Direction's -1 and 1, and
		/// DoNotDisable is 0.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
