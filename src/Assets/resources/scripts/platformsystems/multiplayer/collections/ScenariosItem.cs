/*
 * ScenariosItemUser is one scenario entry in the user's collection and adds no data of its own. It
 * fixes the kind to "scenarios" and the color to white, and starts with a new empty string list.
 * Thumbnail requests always go to the user-side load URL, and its JSON form is exactly the base
 * dictionary.
 */
using System;
using System.Collections.Generic;

using DraleVik.UI;

using UnityEngine;

using ZalraDor;

public class ScenariosItemUser : ThumbnailedItemUser, IThumbnailedItem
{
    #region lifecycle

    public ScenariosItemUser(
        Guid assetID, 
        DateTime createdAtUTC, 
        DateTime lastModifiedUTC, 
        string name, 
        IApplicationWrapper applicationWrapper,
        IJSONHelper jsonHelper,
        IStorage storage,
        ITimeWrapper timeWrapper) : 
        base("scenarios", assetID, Color.white, createdAtUTC, lastModifiedUTC, name, new List<string>(), applicationWrapper, jsonHelper, storage, timeWrapper)
    {
    }

    #endregion    //  lifecycle
    #region GetThumbnailURL

    public override void GetThumbnailLoadUrlAsync(
        eThumbnailSize size, 
        Action<string> onSucceeded, 
        Action<string> onFailed)
    {
        // Routes every size to the user load path; the base decides the URL.
        GetThumbnailUserLoadUrlAsync(size, onSucceeded, onFailed);
    }

    #endregion    //  GetThumbnailURL
    #region IJSONable interface implementation

    /// <summary>
    /// Returns the same dictionary as JSONableDictionary, typed as object for the interface.
    /// </summary>
    public override object JSONable(
        IJSONHelper jsonHelper)
    {
        return JSONableDictionary(jsonHelper);
    }

    protected override Dictionary<string, object> JSONableDictionary(
        IJSONHelper jsonHelper)
    {
        Dictionary<string, object> jsonDict = base.JSONableDictionary(jsonHelper);
        return jsonDict;
    }

    #endregion    //  IJSONable interface implementation
}
