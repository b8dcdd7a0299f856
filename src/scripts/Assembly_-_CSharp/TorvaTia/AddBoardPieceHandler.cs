/*
 * Event handler signature receiving the sender and an AddBoardPieceEventArgs.
 */
namespace TorvaTia
{
	public delegate void AddBoardPieceHandler(object sender, AddBoardPieceEventArgs me);
}
