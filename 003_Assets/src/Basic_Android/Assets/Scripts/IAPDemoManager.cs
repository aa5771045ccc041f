using TeldaLio;
using UnityEngine;

/// <summary>
/// The in-app purchase manager that MMWrapperBS.InitiateIAPManager adds. No store is available here, so nothing
/// can be bought: it only records that it started (receipts are validated by IAPHelper, which answers unpaid).
/// </summary>
public class IAPDemoManager : MonoBehaviour
{
	void Awake()
	{
		MiviVo.Info("IAPDemoManager started: no store available");
	}
}
