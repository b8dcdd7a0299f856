/*
 * Log severity levels in ascending order, from All through Exception to None.
 */
using System;

namespace BestHTTP.Logger
{
	public enum Loglevels
	{
		All,
		Information,
		Warning,
		Error,
		Exception,
		None
	}
}
