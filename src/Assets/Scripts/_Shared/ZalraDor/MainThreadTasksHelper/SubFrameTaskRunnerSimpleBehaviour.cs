/// <summary>
/// Runs queued tasks one a frame; a task queued while the queue is empty runs at once if the frame's time budget allows.
/// This is the runner of Bugs.SubFrameTaskRunnerBehaviour.
/// </summary>
public class SubFrameTaskRunnerSimpleBehaviour : Bugs.SubFrameTaskRunnerBehaviour
{
}
