/*
 * Critical-hit trigger on a cat. When another cat or a bumper interactable enters it, the owning
 * cat is knocked back by the intruder's power times its own criticalMultiplier and plays the hit
 * animation, sound and particle. For cat hits, both cats also record each other as the last
 * hitter.
 */
using UnityEngine;

public class CriticalHitSpot : MonoBehaviour
{
    public BumperCat bumperCatRef;

    void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.CompareTag("BumperCat"))
        {
            BumperCat opponent = collision.gameObject.GetComponent<BumperCat>();
            if (opponent != null)
            {
                // The owner records the opponent's player number here, and the opponent records
                // the owner's below.
                bumperCatRef.RegisterHitByPlayer(opponent.playerNumber);

                Vector3 awayFromSelf = opponent.transform.position - transform.position;
                awayFromSelf.y = 0f; // Ignore height differences
                awayFromSelf.Normalize();
                // awayFromSelf points from this spot to the opponent, so negating it pushes the
                // owner away horizontally; collisionPower 10 with criticalMultiplier 1.5 gives 15.
                // If the opponent is straight above, the vector normalizes to zero and the push
                // has no direction.
                bumperCatRef.PushCat(-awayFromSelf, opponent.collisionPower * bumperCatRef.criticalMultiplier);
                bumperCatRef.PlayAnimNo(2);

                opponent.RegisterHitByPlayer(bumperCatRef.playerNumber);
                opponent.PlayAnimNo(2);
                // When the owner is a bot, it turns on the opponent that hit it.
                if (bumperCatRef.isEnemy)
                {
                    bumperCatRef.target = opponent;
                }

                // The player crit sound plays when the player's cat is involved; a fight between
                // two bots uses the owner's own AudioSource instead.
                if (bumperCatRef.isMainCharacter || opponent.isMainCharacter)
                {
                    AudioManager.instance.PlayCritSFX();
                }
                if (bumperCatRef.isEnemy && opponent.isEnemy)
                {
                    bumperCatRef.catAS.PlayOneShot(AudioManager.instance.botCritSFX);
                }
                bumperCatRef.ActivateCriticalParticle();
            }
        }
        if (collision.gameObject.CompareTag("Interactable"))
        {
            InteractableBump _interactable = collision.gameObject.GetComponent<InteractableBump>();
            if (_interactable != null)
            {
                // Here the vector points from the interactable to this spot, so the owner is
                // pushed away from it by bumpPower times criticalMultiplier.
                Vector3 awayFromSelf = transform.position - _interactable.transform.position;
                awayFromSelf.y = 0f; // Ignore height differences
                awayFromSelf.Normalize();
                bumperCatRef.PushCat(awayFromSelf, _interactable.bumpPower * bumperCatRef.criticalMultiplier);
                bumperCatRef.PlayAnimNo(2);
            }
            // Sound and particle run for any collider tagged Interactable, even when no
            // InteractableBump component was found.
            if (bumperCatRef.isMainCharacter)
            {
                AudioManager.instance.PlayCritSFX();
            }
            if(bumperCatRef.isEnemy)
            {
                bumperCatRef.catAS.PlayOneShot(AudioManager.instance.botCritSFX);
            }
            bumperCatRef.ActivateCriticalParticle();
        }
    }
}
