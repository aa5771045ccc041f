using System.Collections.Generic;

namespace TeldaLio
{
    /// <summary>
    /// A screen that the NavigationManager can navigate to: registered under its end point, told when it is
    /// created, paused, resumed and destroyed, and asked first when the back key is pressed.
    /// </summary>
    public interface INavigable
    {
        string EndPoint();
        bool HistoryEnabled();
        bool IsFullscreenAndOpaque();
        bool OnBackPressed(Dictionary<string, object> context);
        void OnCreate(Dictionary<string, object> context);
        void OnResume(Dictionary<string, object> context);
        void OnPause(bool safeToHide, Dictionary<string, object> context);
        void OnDestroy(Dictionary<string, object> context);
    }
}
