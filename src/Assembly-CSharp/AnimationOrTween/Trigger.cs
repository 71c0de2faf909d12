namespace AnimationOrTween
{
	/// <summary>Trigger used by UIButtonPlayAnimation.</summary>
	public enum Trigger
	{
		/// <summary>
		/// Zero, the default value, is OnClick.
		/// </summary>
		OnClick = 0, // Play the specified animation when the button is clicked
		OnHover = 1, // Play the specified animation when the button is hovered
		OnPress = 2, // Play the specified animation when the button is pressed
		/// <summary>
		/// OnHoverTrue through OnPressFalse split OnHover and OnPress into their start and end
		/// edges.
		/// </summary>
		OnHoverTrue = 3, // Play the specified animation when the mouse hovers over this collider
		OnHoverFalse = 4, // Play the specified animation when the mouse stops hovering over this collider
		OnPressTrue = 5, // Play the specified animation when the mouse/touch gets pressed on this collider
		OnPressFalse = 6, // Play the specified animation when the mouse/touch gets released
	}
}
