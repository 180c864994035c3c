/*
 * One day's slot in a login reward list, coloured by state. It is pale yellow for the current day,
 * pale blue with a flag when showFlag is set, and otherwise white; the flag stays hidden for the
 * current day.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VeldaVel
{
    public class LoginRewardButton : MonoBehaviour
    {
        public int idNumber;
        public Image rewardImage;
        public Image flagImage;
        public TMP_Text amountLabel;
        public TMP_Text dayLabel;

        public void Setup(Sprite sprite, int rewardQuantity, bool isCurrent, bool showFlag)
        {
            flagImage.gameObject.SetActive(false);
            if (isCurrent)
            {
                GetComponent<Image>().color = new Color32(255, 255, 204, 255);
            }
            else if (showFlag)
            {
                flagImage.gameObject.SetActive(true);
                GetComponent<Image>().color = new Color32(236, 253, 255, 255);
            }
            else
            {
                GetComponent<Image>().color = Color.white;
            }

            rewardImage.sprite = sprite;
            amountLabel.text = rewardQuantity.ToString();
        }

        void Start()
        {
            // Reads only the character at index 12 of the object name as one digit, so ids range
            // from 0 to 9 and the name needs a digit there.
            idNumber = int.Parse(gameObject.name[12].ToString());
        }
    }
}
