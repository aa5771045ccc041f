/*
 * Provides a winner pulse particle system and the Diwali frame, diyas and wishes transforms, each
 * injected by Zenject by type and Id.
 */
using UnityEngine.UI;
using Zenject;
using UnityEngine;

public class IntroScreenViewModel : MonoBehaviour
{
    [Inject(Id = "PulseEffectWinner")]
    public ParticleSystem _PulseEffectWinner;

	[Inject(Id = "DiwaliFrame")]
    public RectTransform _DiwaliFrame;

	[Inject(Id = "DiwaliDiyas")]
    public RectTransform _DiwaliDiyas;

	[Inject(Id = "DiwaliWishes")]
    public RectTransform _DiwaliWishes;
}
