/*
 * Holds inspector references for a special chapter slot and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

using I2.Loc;
using BranoVex.Unity;

namespace Stories{
public class UISpecialChapterSlot : MonoBehaviour {
    public Image characterImage;
    public Slider progressSlider;
    public Text characterName;
    public Image lockIcon;
}
}
