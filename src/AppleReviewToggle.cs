/*
 * Hides its GameObject on each enable while ConfigManager.IsAppleReview parses as true.
 */
using UnityEngine;
using OBDATEC;

public class AppleReviewToggle : MonoBehaviour
{
    public void OnEnable ()
    {
        if (bool.Parse(ConfigManager.IsAppleReview) == true)
        {
            gameObject.SetActive(false);
        }
    }
}
