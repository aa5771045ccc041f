/*
 * Two Zenject installers, a scene MonoInstaller and an asset-menu ScriptableObject installer, that
 * register no bindings.
 */
using UnityEngine;
using Zenject;

public class FirstScreenInstaller : MonoInstaller<FirstScreenInstaller>
{
    public override void InstallBindings()
    {
    }
}

[CreateAssetMenu(fileName = "GameInstaller", menuName = "Installers/GameInstaller")]
public class GameInstaller : ScriptableObjectInstaller<GameInstaller>
{
    public override void InstallBindings()
    {

    }
}
