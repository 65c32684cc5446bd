/*
 * Eases the background image toward the selected king's colour, or back to its own starting colour
 * when none is selected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
    public class KingSelectionBackground : MonoBehaviour
    {
        private Image m_Image;
        private Color m_DefaultColor;

        private void Awake()
        {
            m_Image = GetComponent<Image>();
            m_DefaultColor = m_Image.color;
        }

        private void Update()
        {
            Color col = KingSelectionUI.KingSelection_Main.SelectedColor ?? m_DefaultColor;

            // Each frame covers 7 × deltaTime of the remaining gap, which is about 12% at 60 fps.
            m_Image.color = Color.Lerp(m_Image.color, col, Time.deltaTime * 7);
        }

    }
}
