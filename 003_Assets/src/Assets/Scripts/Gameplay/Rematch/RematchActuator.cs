/*
 * Gives rematch callers a static access point that forwards status updates, acceptance and
 * callback registrations to the RematchScenePresenter singleton. The instance is set in Awake, so
 * GetInstance returns null before the component has awoken.
 */
using UnityEngine;
using System;

public class RematchActuator : MonoBehaviour, IRematchActuator
{
    private static RematchActuator _instance;
    private void Awake() {
        _instance = this;
    }
    public void OnRematchStatusUpdate(RematchSceneInfoHolder info)
    {
        RematchScenePresenter.GetInstance().OnRematchStatusUpate(info);
    }


    public void OnRematchAccepted()
    {
        RematchScenePresenter.GetInstance().OnRematchAccepted();
    }

    /// <summary>
    /// Only hands the callback to the presenter; the actuator keeps no state besides its static
    /// instance.
    /// </summary>
    public void SetUpRematch(Action<int, PlayerIDMapping> onSendRematchRequest)
    {
        RematchScenePresenter.GetInstance().SetUpCallbackForRematchAction(onSendRematchRequest);
    }

    public static RematchActuator GetInstance(){
        return _instance;
    }

    public void CleanUpOnRematch(Action CleanUpAction)
    {
        RematchScenePresenter.GetInstance().SetUpCallbackForRematchTriggerCleanUp(CleanUpAction);
    }

    public void CloseConnection(Action d)
    {
        RematchScenePresenter.GetInstance().SetUpCallbackForWsCleanUp(d);
    }
}
