/*
 * ScenariosCollection is a user-owned collection of thumbnailed scenario items, stored under the
 * kind name "scenarios". Besides the base constructor's services, it keeps a time wrapper and
 * passes it to each item it creates for deserialization. Loading and saving simply forward to the
 * base overloads with KindName.
 */
using System;

using UnityEngine;

using DraleVik.UI;

using ZalraDor;

public class ScenariosCollection : ThumbnailedItemUserCollection<ScenariosItemUser>
{
    #region lifecycle

    public ScenariosCollection(
        int capacity, 
        IApplicationWrapper application, 
        IJSONHelper jsonHelper, 
        IMainThreadTasksQueue mainThreadQueue, 
        IStorage storage,
        ITimeWrapper timeWrapper) : 
        base(capacity, application, jsonHelper, mainThreadQueue, storage)
    {
        this.timeWrapper = timeWrapper;
    }

    #endregion    //  lifecycle
    #region ItemUserCollection

    /// <summary>
    /// Returns an empty item with Guid.Empty, DateTime.MinValue dates and an empty name, for base
    /// deserialization to fill in. It carries the same services a real item needs.
    /// </summary>
    protected override ScenariosItemUser CreateItemForDeserializationInTo()
    {
        ScenariosItemUser scenariosItem = new ScenariosItemUser(
            Guid.Empty,
            System.DateTime.MinValue,
            System.DateTime.MinValue,
            string.Empty,
            application,
            jsonHelper,
            storage,
            timeWrapper);

        return scenariosItem;
    }

    #endregion    //  ItemUserCollection
    #region DataCloudItemUserCollection

    public override void LoadUserItemsAsync(IJSONHelper jsonHelper, Action onComplete, Action<string> onFailed)
    {
        LoadUserItemsAsync(KindName, jsonHelper, onComplete, onFailed);
    }

    public override void SaveUserItemsAsync(IJSONHelper jsonHelper, Action onComplete, Action<string> onFailed)
    {
        SaveUserItemsAsync(KindName, jsonHelper, onComplete, onFailed);
    }

    #endregion    //  DataCloudItemUserCollection
    #region constants

    /// <summary>
    /// Matches the kind literal that ScenariosItemUser passes to its base constructor.
    /// </summary>
    public const string KindName = "scenarios";

    #endregion   //  constants
    #region variables

    ITimeWrapper timeWrapper;

    #endregion    //  variables

}
