/*
 * Writable settings with Save and Load. The new members add setters to ISettingsInfo's read-only
 * properties.
 */
using ZalraDor;

public interface ISettings : ISettingsInfo, ISettingsLabelInfo
{
	void Save();
	void Load();

	new bool MapsStartHidden { get; set; }
	new bool MinisFaceCamera { get; set; }
	new bool NameMinisWhenAdding { get; set; }
	new bool ShowGrid { get; set; }
	new bool ShowMiniNames { get; set; }
	new bool SnapToGrid { get; set; }
}
