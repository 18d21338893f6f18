/*
 * Colors a row of dot images to follow a slider value: OnSliderValueChanged passes the value to
 * ToggleDots, which recolors every non-null dot.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Stories
{
    [RequireComponent(typeof(Slider))]
    public class AutoPlaySliderPointToggle : MonoBehaviour
    {
        [SerializeField]
        private Image[] sliderDots;

        [SerializeField]
        private Color inactiveColor;

        [SerializeField]
        private Color activeColor;
        

        private void ToggleDots(float slideValue)
        {
            for (int i = 0; i < sliderDots.Length; i++)
            {
                Image dot = sliderDots[i];
                if(dot != null)
                {
                // Dot i is active once the value reaches i; with value 2.5 and five dots, dots 0
                // to 2 take activeColor and dots 3 and 4 take inactiveColor.
                dot.color = slideValue < i ? inactiveColor : activeColor;
                }
            }
        }

        public void OnSliderValueChanged(float value)
        {
            ToggleDots(value);
        }
    }
}
