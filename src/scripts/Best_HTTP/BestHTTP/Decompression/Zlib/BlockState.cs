namespace BestHTTP.Decompression.Zlib
{
	// block not completed, need more input or more output
	// finish started, need only more output at next deflate
	// finish done, accept no more input or output 
	internal enum BlockState
	{
		NeedMore,
		/// <summary>
		/// The current block has been flushed.
		/// </summary>
		BlockDone,
		FinishStarted,
		FinishDone
	}
}
