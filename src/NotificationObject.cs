using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game pop-up: hides itself showDuration seconds after it shows, the spacing
/// GameManager.ShowStandbyNotification waits between two.
/// </summary>
public class NotificationObject : MonoBehaviour
{
    public Text notiText;
    public Image notiImage;
    public float showDuration = 2.5f;

    void OnEnable()
    {
        StartCoroutine(HideCorou());
    }

    IEnumerator HideCorou()
    {
        yield return new WaitForSeconds(showDuration);
        gameObject.SetActive(false);
    }
}
