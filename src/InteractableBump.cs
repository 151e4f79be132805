using UnityEngine;

/// <summary>
/// A map obstacle (such as a mushroom) that pushes away a cat running into it. Its critical form
/// is handled by the cat's CriticalHitSpot.
/// </summary>
public class InteractableBump : MonoBehaviour
{
    public float bumpPower;

    private void OnCollisionEnter(Collision _collision)
    {
        if (!_collision.gameObject.CompareTag("BumperCat"))
        {
            return;
        }
        BumperCat _cat = _collision.gameObject.GetComponent<BumperCat>();
        if (_cat == null)
        {
            return;
        }

        Vector3 _away = _cat.transform.position - transform.position;
        _away.y = 0f;
        _away.Normalize();
        _cat.PushCat(_away, bumpPower);
        if (_cat.isMainCharacter)
        {
            AudioManager.instance.PlayMushroomBumpSFX();
        }
    }
}
