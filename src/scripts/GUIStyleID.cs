/// <summary>
/// Indexes of the custom styles in the GUI skins (GUISkin.customStyles), in skin order, as GUIView's
/// ...StyleIndex constants give them.
/// </summary>
public enum GUIStyleID
{
	/// <summary>The style of a message in the middle of a page: the centred, word-wrapped label ("labelcentredwordwrapped").</summary>
	MessageLabel = 17,
}
