/*
 * Backs the help screen. Each topic handler records an analytics event under the shared "Help"
 * category with a label for that topic, then asks the injected application wrapper to open a
 * hard-coded video link. OnBack returns to the playing main view. The handlers keep no state, so
 * they can run in any order and any number of times; each call logs one event and opens one link.
 */
using TorvaTia;

public class HelpViewController : VisualOnlyViewControllerTabletop, IHelpViewController, IBackViewController
{
    /// <summary>
    /// Passed as the first argument of every LogEvent call here, while the second argument carries
    /// the per-topic label, so all events from this screen share one category.
    /// </summary>
    private const string AnalyticsEventCategory = "Help";

    private ZalraDor.IApplicationWrapper application;

    public HelpViewController(
        IViewControllerFactoryTabletop vcf,
        ZalraDor.IApplicationWrapper application) : base(vcf)
    {
        this.application = application;
    }

    public void OnBack()
    {
        // The next controller is assigned before either transition starts. The playing main view
        // slides in beneath while this view leaves toward the bottom.
        nextViewController = viewControllerFactoryTabletop.CreatePlayingMainViewController();
        nextViewController.StartTransitionInBeneath();
        StartTransitionOutToBottom();
    }

    public void OnShowAddAMiniatureToTheMapVideo()
    {
        // Adding a topic follows the same two steps: log the event with a new label, then open its
        // link through the application wrapper.
        DraleVik.AnalyticsBridge.LogEvent(HelpViewController.AnalyticsEventCategory, "Adding a miniature to the tabletop");
        application.OpenURL("http://youtu.be/X4D72UT21K0");
    }

    public void OnShowChangingMapsVideo()
    {
        DraleVik.AnalyticsBridge.LogEvent(HelpViewController.AnalyticsEventCategory, "Changing maps");
        application.OpenURL("http://youtu.be/KiztBo9GMQs");
    }

    public void OnShowImportingAMapVideo()
    {
        DraleVik.AnalyticsBridge.LogEvent(HelpViewController.AnalyticsEventCategory, "Importing your own map");
        application.OpenURL("http://youtu.be/U5-RtV73R_E");
    }

    public void OnShowImportingAMiniatureVideo()
    {
        DraleVik.AnalyticsBridge.LogEvent(HelpViewController.AnalyticsEventCategory, "Importing your own miniatures");
        application.OpenURL("http://youtu.be/8bmuxyuoSBs");
    }

    public void OnShowRemoveAMiniatureFromTabletopVideo()
    {
        DraleVik.AnalyticsBridge.LogEvent(HelpViewController.AnalyticsEventCategory, "Remove a miniature from the tabletop");
        application.OpenURL("http://youtu.be/0G6EMViLnJc");
    }

    public void OnShowSnapToGridVideo()
    {
        DraleVik.AnalyticsBridge.LogEvent(HelpViewController.AnalyticsEventCategory, "Snap to Grid video");
        application.OpenURL("https://youtu.be/fV0nd1gxeso");
    }

    public void OnShowTopDownViewVideo()
    {
        DraleVik.AnalyticsBridge.LogEvent(HelpViewController.AnalyticsEventCategory, "Top down view");
        application.OpenURL("http://youtu.be/jZUQCJkLS3c");
    }
}
