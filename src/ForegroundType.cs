public enum ForegroundType {
	/// <summary>
	/// LeftSide is 0, the default for an unset field.
	/// </summary>
	LeftSide, // for things like logos and copyright text
	RightSide, // for icons and text elements
}
