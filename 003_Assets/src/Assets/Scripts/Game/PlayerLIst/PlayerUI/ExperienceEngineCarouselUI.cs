// A carousel of choices (EE), e.g. the dice skins: a click on an element reports its index.
using System;
using UnityEngine;

namespace EE
{
    public class ExperienceEngineCarouselUI : MonoBehaviour
    {
        public event Action<int> ElementClickedEvent;

        /// <summary>
        /// Handler of the elements' buttons
        /// </summary>
        public void ClickElement(int elementIndex)
        {
            if (ElementClickedEvent != null)
            {
                ElementClickedEvent(elementIndex);
            }
        }
    }
}
