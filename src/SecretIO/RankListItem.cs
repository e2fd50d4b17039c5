/*
 * Shows a row with the given name, score and colour, or hides it. Both methods call SetActive only
 * when the active state actually changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SecretIO
{
    // One row of the in-game rank list: name and score, with the unit's colour.
    public class RankListItem : MonoBehaviour
    {
        [SerializeField] private Text nameText;
        [SerializeField] private Text scoreText;
        [SerializeField] private Image colorImage;

        public void ShowItem(string unitName, int score, Color color)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            nameText.text = unitName;
            scoreText.text = score.ToString();
            // colorImage is optional; a row without it still shows its name and score.
            if (colorImage != null)
            {
                colorImage.color = color;
            }
        }

        public void HideItem()
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
