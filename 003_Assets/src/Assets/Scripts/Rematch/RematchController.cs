/*
 * Connects a rematch game service to the RematchActuator singleton. Initialization builds the
 * service from the injected factory, makes this controller its delegate, and caches the actuator.
 * Status updates and acceptance from the service are forwarded to the actuator. SetUpRematch hands
 * the actuator closures that call back into the service. InitializeRematchControllers must run
 * before any other method, because they all use the cached service or actuator.
 */
using System;
using UnityEngine;
using Zenject;

public class RematchController : IRematchController, IRematchCommonGameServiceDelegate
{
    RematchActuator _actuator;

    [Inject] RematchGameServiceFactory _servicefactory;

    IRematchGameService _rematchService;

    public void InitializeRematchControllers(Action onComplete)
    {
        var servicefactory = _servicefactory.Create();
        // The delegate is set before the service is stored, so service callbacks such as
        // OnRematchStatusUpdate can reach this controller.
        servicefactory.SetDelegate(this);
        this._rematchService = servicefactory;

        var actuator = RematchActuator.GetInstance();
        this._actuator = actuator;
    }

    public void OnRematchStatusUpdate(RematchSceneInfoHolder info)
    {
        _actuator.OnRematchStatusUpdate(info);
    }

    public void Register()
    {
        _rematchService.Register();
    }

    public void SetUpRematch()
    {

        // These closures read _rematchService when the actuator invokes them, not when they are
        // created.
        Action<int, PlayerIDMapping> action = (id, mapping) =>
        {
            _rematchService.SendRematchRequest(id, mapping);
        };

        Action actionForCleanUp = () =>
        {
            _rematchService.CleanUpRematch();
        };

        Action actionForCloseConnection = () =>
        {
            _rematchService.CloseConnection();
        };


        _actuator.SetUpRematch(action);
        _actuator.CleanUpOnRematch(actionForCleanUp);
        _actuator.CloseConnection(actionForCloseConnection);
    }

    public void OnRematchAccepted()
    {
        _actuator.OnRematchAccepted();
    }
}
