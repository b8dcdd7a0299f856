/*
 * Holds one rectangular map area and, through the model factory, creates or drops the single fog
 * rect for it, using the grid setting read when Fill runs.
 */
using UnityEngine;

public class FogOfWarNode
{
    protected Rect area;

    protected IMapRect mapRect;

    protected IModelFactory modelFactory;

    protected ISettingsInfo settingsInfo;

    public FogOfWarNode(Rect area, IModelFactory modelFactory, ISettingsInfo settingsInfo)
    {
        this.area = area;
        this.modelFactory = modelFactory;
        this.settingsInfo = settingsInfo;
    }

    private void CalculateSplit()
    {
    }

    public void Clear()
    {
        mapRect = null;
    }

    public void Fill(bool visible)
    {
        mapRect = modelFactory.CreateMapRect(visible, settingsInfo.ShowGrid, area);
    }
}
