// The players' pictures and names shown with a Cricket banner (EE): the leaders at the end of an over, or the player who is all out.
using System.Linq;
using TMPro;
using UnityEngine;

namespace EE
{
    public class VFXPlayerProfile : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro namesText;

        private PlayerProfile[] profiles = new PlayerProfile[0];
        private bool isWinner;

        public void SetProfile(PlayerProfile[] newProfiles, int count, bool winners)
        {
            profiles = newProfiles.Take(count).ToArray();
            isWinner = winners;

            if (namesText != null)
            {
                namesText.SetText(string.Join(", ", profiles.Select(p => p.name).ToArray()));
            }
        }
    }
}
