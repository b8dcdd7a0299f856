namespace BestHTTP.Forms
{
	/// <summary>
	/// Automatic is 0, so a default-initialized usage picks the encoding itself.
	/// </summary>
	public enum HTTPFormUsage
	{
		Automatic, // Default, the client sets it automatically. If there is a BinaryData or UploadStream then Multipart, otherwise UrlEncoded will be used.
		UrlEncoded, // Urlencoded form
		Multipart, // multipart/form-data
		Unity // Unity's own form implementation, it always uses Post. Only here for backwards compability reasons. If possible please avoid it, because only the first field is really uploaded.
	}
}
