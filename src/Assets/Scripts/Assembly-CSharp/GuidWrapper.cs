using System;

/// <summary>
/// Reaches System.Guid through IGuidWrapper.
/// </summary>
public class GuidWrapper : IGuidWrapper
{
    public GuidWrapper() { }

    public Guid NewGuid()
    {
        return Guid.NewGuid();
    }
}
