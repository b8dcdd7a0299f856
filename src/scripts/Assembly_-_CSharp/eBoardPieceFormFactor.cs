/// <summary>
/// Two physical shapes a board piece can take: card or token.
/// </summary>
public enum eBoardPieceFormFactor
{
	Card,
	Token
}
