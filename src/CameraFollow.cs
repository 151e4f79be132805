using System.Collections;
using UnityEngine;

/// <summary>
/// On the match camera: follows the target at offset, after an intro that parks at introPosition
/// and glides down to the follow position.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public Vector3 offset = new Vector3(0, 10, -8);
    public Vector3 introPosition = new Vector3(0, 25, -25);
    public float introDuration = 3f;

    private BumperCat target;
    private bool inIntro;

    public void SetTarget(BumperCat _target)
    {
        target = _target;
    }

    public void LerpMainCatCameraPos()
    {
        StopAllCoroutines();
        inIntro = false;
        FollowTarget();
    }

    /// <summary>
    /// The camera stays parked until IntroLerp has glided it to the target.
    /// </summary>
    public void IntroLerpStandby()
    {
        StopAllCoroutines();
        inIntro = true;
        transform.position = introPosition;
        transform.LookAt(target.transform);
    }

    public void IntroLerp()
    {
        StartCoroutine(IntroLerpCorou());
    }

    IEnumerator IntroLerpCorou()
    {
        inIntro = true;
        Vector3 start = transform.position;
        float elapsed = 0;
        while (elapsed < introDuration)
        {
            elapsed += Time.deltaTime;
            transform.position = Vector3.Lerp(start, target.transform.position + offset, Mathf.Clamp01(elapsed / introDuration));
            transform.LookAt(target.transform);
            yield return null;
        }
        inIntro = false;
    }

    void LateUpdate()
    {
        if (target != null && !inIntro)
        {
            FollowTarget();
        }
    }

    void FollowTarget()
    {
        transform.position = target.transform.position + offset;
        transform.LookAt(target.transform);
    }
}
