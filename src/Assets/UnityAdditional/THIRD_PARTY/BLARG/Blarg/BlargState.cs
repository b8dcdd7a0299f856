/*
 * Bundles the behaviour, logger, serial queue and biller with two working lists and a set of
 * public result callbacks, all passed to billing code as one object.
 */
using System.Collections.Generic;
using DraleVik;
using TorvaTia;
using ZalraDor;
using SerialTaskQueue = DraleVik.SerialTaskQueue;
public class BlargState
{
    /// <summary>
    /// These are public fields, so any holder of the state can set or replace these callbacks.
    /// </summary>
    public System.Action<string> OnOperationSucceededString;
    public System.Action<List<PurchasableItem>> OnOperationSucceededListPurchasableItems;
    public System.Action<List<string>> OnOperationSucceededListStrings;
    public System.Action OnOperationCancelled;
    public System.Action<string> OnOperationFailedString;

    public BlargState(IBlargBehaviour blargBehaviour, ILogger logger, SerialTaskQueue tasks, IUniBiller unibiller)
    {
        this.BlargBehaviour = blargBehaviour;
        this.Logger = logger;
        // The lists are created here, so they start empty and never null; the properties cannot be
        // reassigned from outside, but the list contents can change.
        this.PawnedTubs = new List<string>();
        this.PurchaseableItems = new List<PurchasableItem>();
        this.Tasks = tasks;
        this.Unibiller = unibiller;
    }

    public IBlargBehaviour BlargBehaviour { get; private set; }
    public ILogger Logger { get; private set; }
    public List<string> PawnedTubs { get; private set; }
    public List<PurchasableItem> PurchaseableItems { get; private set; }
    public SerialTaskQueue Tasks { get; private set; }
    public IUniBiller Unibiller { get; private set; }
}
