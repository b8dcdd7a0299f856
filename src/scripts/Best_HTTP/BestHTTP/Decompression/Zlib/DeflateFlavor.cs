namespace BestHTTP.Decompression.Zlib
{
	// DEFLATE algorithm type to use 
	internal enum DeflateFlavor
	{
		/// <summary>
		/// Store writes uncompressed blocks. Fast and Slow trade speed against compression ratio.
		/// </summary>
		Store,
		Fast,
		Slow
	}
}
