/*
 * Forwards rematch state changes to the rematch scene. SetUpListeners registers the presenter
 * singleton and both player prefabs as recipients of two events, and the Send methods pass an id
 * and a state to each recipient.
 */
using UnityEngine;

public class RematchPanelHandler
{
    private RematchParticipantEventForScene SceneEvent;
    private RematchParticipantEventForPlayer PlayerEvent;

    public RematchPanelHandler()
    {

    }

    /// <summary>
    /// Must run before either Send method, because both event fields stay null until then. A second
    /// call replaces both events and discards the recipients added earlier.
    /// </summary>
    public void SetUpListeners()
    {
        SceneEvent = new RematchParticipantEventForScene();
        SceneEvent.AddEventRecepient(RematchScenePresenter.GetInstance());
        PlayerEvent = new RematchParticipantEventForPlayer();
        PlayerEvent.AddEventRecepient(RematchScenePresenter.GetInstance().GetPlayer1Prefab());
        PlayerEvent.AddEventRecepient(RematchScenePresenter.GetInstance().GetPlayer2Prefab());
        PlayerEvent.AddEventRecepient(RematchScenePresenter.GetInstance());
    }

    public void SendPlayerEvent(int id, RematchStatesForPlayer state)
    {
        PlayerEvent.SendEvent(id, state);
    }

    public void SendSceneEvent(int id, RematchStatesForScene state)
    {
        SceneEvent.SendEvent(id, state);
    }
}
