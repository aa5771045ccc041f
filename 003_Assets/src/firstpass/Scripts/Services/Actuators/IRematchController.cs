/*
 * Declares rematch controller setup: initialization reports completion through onComplete, plus
 * registration.
 */
using System;
using UnityEngine;
using UniRx;

public interface IRematchController {
    void InitializeRematchControllers (Action onComplete);
    void Register ();
}
