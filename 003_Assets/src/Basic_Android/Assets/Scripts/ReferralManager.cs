using TeldaLio;
using UnityEngine;

/// <summary>
/// The install-referral tracker that MMWrapperBS requires on its object. Referrals come through the Branch
/// component beside it; there is no referral store here, so it only records that it started.
/// </summary>
public class ReferralManager : MonoBehaviour
{
	void Awake()
	{
		MiviVo.Info("ReferralManager started");
	}
}
