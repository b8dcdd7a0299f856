/// <summary>
/// Adds the edited miniature to the shared values, along with a flag that starts false and is set
/// once a press happens during edit mode.
/// </summary>
public class ManipulationStateValuesMiniEdit : ManipulationStateValues
{ 
    public ManipulationStateValuesMiniEdit(ManipulationStateValues oldState, IMiniature mini)
        : base(oldState)
    {
        HasBeenPressedOutside = false;
        Mini = mini;
    }
    public bool HasBeenPressedOutside { get; set; }
    public IMiniature Mini { get; private set; }
}
