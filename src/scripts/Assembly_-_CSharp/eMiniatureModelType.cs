/// <summary>
/// Miniature model types; only one value, RoundedCardFullHeight, is defined.
/// </summary>
public enum eMiniatureModelType
{
	RoundedCardFullHeight
}
