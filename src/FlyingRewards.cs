using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A coin or exp icon of the end-of-match reward, pooled by GameManager: it appears scattered
/// around a point, converges on it, then hides so the pool can reuse it.
/// </summary>
public class FlyingRewards : MonoBehaviour
{
    public Image rewardImage;

    /// <summary>
    /// How far, in UI units, a random offset of 1 scatters the icon from its point.
    /// </summary>
    public float spread = 100f;

    /// <summary>
    /// _from is the point (an anchoredPosition under the pool's pocket), _offset a random -1..1
    /// scatter. _rewardType (0 coin, 1 exp) is not needed here: GameManager passes the
    /// matching sprite.
    /// </summary>
    public void Initialize(Vector2 _from, Vector2 _offset, float _duration, Sprite _sprite, Action _onReached, int _rewardType)
    {
        rewardImage.sprite = _sprite;
        gameObject.SetActive(true);
        StartCoroutine(FlyCorou(_from + _offset * spread, _from, _duration, _onReached));
    }

    IEnumerator FlyCorou(Vector2 _start, Vector2 _end, float _duration, Action _onReached)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        float elapsed = 0;
        while (elapsed < _duration)
        {
            rectTransform.anchoredPosition = Vector2.Lerp(_start, _end, elapsed / _duration);
            elapsed += Time.deltaTime;
            yield return null;
        }
        rectTransform.anchoredPosition = _end;
        _onReached();
        gameObject.SetActive(false);
    }
}
