// Stand-in for the Branch.io SDK's Branch component (global namespace): MMWrapperBS adds it to its object; nothing else is called, so it only logs that it started.
using UnityEngine;

public class Branch : MonoBehaviour
{
    void Awake() { Debug.Log("Branch: added (stand-in, no deep links)"); }
}
