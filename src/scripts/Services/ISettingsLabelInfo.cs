/*
 * The show-mini-names setting, with an event that carries its new value.
 */
using System;

namespace ZalraDor
{
    public interface ISettingsLabelInfo
    {
        event Action<Boolean> ShowMiniNamesChanged;
        Boolean ShowMiniNames { get; }
    }
}
