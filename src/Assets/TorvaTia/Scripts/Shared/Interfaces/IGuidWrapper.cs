/*
 * Produces new Guid values through an interface.
 */
using System;

public interface IGuidWrapper
{
	Guid NewGuid();
}
