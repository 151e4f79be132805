using UnityEngine;

/// <summary>
/// The on-screen joystick: a finger dragged from where it went down steers the player's cat
/// (screen x to world x, screen y to world z); lifting it stops the cat.
/// </summary>
public class MovementAnalog : MonoBehaviour
{
    /// <summary>
    /// A drag shorter than this many pixels does not steer.
    /// </summary>
    private const float DeadZone = 10f;

    private BumperCat bumperCat;
    private Vector2 origin;
    private bool touching;

    public void SetBumperCat(BumperCat _bumperCat)
    {
        bumperCat = _bumperCat;
    }

    void Update()
    {
        if (!GameManager.instance.GetIsMatchStarted() || GameManager.instance.GetIsMatchEnded() || bumperCat.isEliminated)
        {
            touching = false;
            return;
        }

        if (Input.touchCount == 0)
        {
            if (touching)
            {
                StopCat();
            }
            return;
        }

        Touch touch = Input.GetTouch(0);
        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            StopCat();
            return;
        }

        // A finger first seen mid-drag marks its origin where it is now.
        if (touch.phase == TouchPhase.Began || !touching)
        {
            origin = touch.position;
            touching = true;
            return;
        }

        Vector2 drag = touch.position - origin;
        if (drag.magnitude < DeadZone)
        {
            return;
        }

        bumperCat.SetEulerAngleY(Mathf.Atan2(drag.x, drag.y) * Mathf.Rad2Deg);
        Vector3 direction = new Vector3(drag.x, 0, drag.y).normalized;
        bumperCat.rigidbodyRef.velocity = direction * bumperCat.speed;
    }

    void StopCat()
    {
        touching = false;
        bumperCat.rigidbodyRef.velocity = Vector3.zero;
    }
}
