using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// The cat: a catalogue entry (shop data), the menu model and a fighter in a match. Bots chase
/// through their NavMeshAgent; every cat is pushed by bumps and is out when it falls into water.
/// </summary>
public class BumperCat : MonoBehaviour
{
    public enum UNLOCKTYPE { NONE, COIN, WIN, ELIM, RANK, DAY, IAP, PLAY }

    [Header("Catalogue")]
    public string id, catName, unlockDescription;
    public Sprite catSprite;
    public UNLOCKTYPE unlockType;
    public int maxProgress, currentProgress, owned, cost;
    public string iapID;
    public int rarity;

    [Header("References")]
    public NavMeshAgent agent;
    public Rigidbody rigidbodyRef;
    public Animator bumperCatAnim;
    public string[] bumperCatAnimName;
    public AudioSource catAS;
    public GameObject floatingUI;
    public Text floatingText;
    public Image floatingImage;
    public SpriteRenderer mainCharacterRing;
    public Renderer catRenderer;
    public GameObject criticalParticle;
    public GameObject bumpers;

    [Header("Base Values")]
    public float baseSize = 1f, sizePerPoint = 0.1f;
    public float baseCollisionPower = 10f, collisionPowerPerPoint = 2f;
    public float baseMass = 1f, massPerPoint = 0.1f;
    public float baseSpeed = 5f, speedPerPoint = 0.25f;
    public float baseCriticalMultiplier = 2f;

    [Header("Match State")]
    public bool isEnemy, isMainCharacter, isEliminated;
    public int playerNumber;
    public string playerName;
    public int point, kill, deathOrder;
    public BumperCat target;
    public Color currentColor;
    public float collisionPower, criticalMultiplier, speed;

    private const float materialLerpDuration = 0.5f;

    private int lastHitByPlayerId = -1;
    private bool hasLandingFailed;
    private Transform idleTarget;
    private Color materialTargetColor, materialFromColor;
    private float materialLerpTime;
    private bool materialLerping;

    private void Update()
    {
        LerpMaterialColor();

        if (!isEnemy || !agent.enabled || isEliminated || !GameManager.instance.GetIsMatchStarted())
        {
            return;
        }
        if (target == null || target.isEliminated || !target.gameObject.activeInHierarchy)
        {
            target = GameManager.instance.GetTargetForEnemyBumperCat(this);
        }
        if (target != null)
        {
            agent.SetDestination(target.transform.position);
            return;
        }

        // Nobody left to chase: wander from one idle spot to the next.
        if (idleTarget == null || FlatDistance(transform.position, idleTarget.position) < 0.5f)
        {
            GameManager.instance.GetRandomIdleTargetForEnemyBumperCat(this);
        }
        agent.SetDestination(idleTarget.position);
    }

    /// <summary>
    /// The engine reports a contact to both cats, so each side handles its own push; the sound is
    /// played by the side with the lower playerNumber only, so it sounds once.
    /// </summary>
    private void OnCollisionEnter(Collision _collision)
    {
        if (!_collision.gameObject.CompareTag("BumperCat"))
        {
            return;
        }
        BumperCat _other = _collision.gameObject.GetComponent<BumperCat>();
        if (_other == null)
        {
            return;
        }

        RegisterHitByPlayer(_other.playerNumber);
        Vector3 _away = transform.position - _other.transform.position;
        _away.y = 0f;
        _away.Normalize();
        PushCat(_away, _other.collisionPower);

        if (playerNumber < _other.playerNumber)
        {
            if (isMainCharacter || _other.isMainCharacter)
            {
                AudioManager.instance.PlayBumpSFX();
            }
            else if (isEnemy && _other.isEnemy)
            {
                catAS.PlayOneShot(AudioManager.instance.botBumpSFX);
            }
        }
    }

    /// <summary>
    /// Falling into the water during a match puts the cat out: its place, the splash, the kill
    /// feed, a point to its last hitter; the player's cat ends the match lost.
    /// </summary>
    private void OnTriggerEnter(Collider _other)
    {
        if (!_other.gameObject.CompareTag("Water") || isEliminated || !GameManager.instance.GetIsMatchStarted())
        {
            return;
        }

        // How many were out before this one: the first out ranks last.
        deathOrder = (GameManager.instance.maxEnemyCount + 1) - GameManager.instance.GetRemainingInMatchBumperCatCount();
        isEliminated = true;
        SetLandingFailed(true);
        GameManager.instance.SpawnSplashAtPos(transform.position);
        AudioManager.instance.PlaySplashSFX();

        int _hitterId = GetLastHitByPlayerId();
        BumperCat _hitter = _hitterId < 0 ? null : GameManager.instance.FindLastHitPlayerWithNumber(_hitterId);
        if (_hitter != null)
        {
            GameManager.instance.UpdateKillFeed(_hitter.GetShownName() + " bumped off " + GetShownName());
            GameManager.instance.GivePointToBumperCatWithNumber(_hitterId, 1);
        }
        else
        {
            GameManager.instance.UpdateKillFeed(GetShownName() + " fell off");
        }

        agent.enabled = false;
        gameObject.SetActive(false);
        GameManager.instance.RefreshAllActiveInMatchEnemyTarget();
        if (isMainCharacter)
        {
            GameManager.instance.EndMatch(false);
        }
    }

    /// <summary>
    /// Every match stat back to its base (playerName is left as it is); the cat's own sounds take
    /// the sound toggle's volume.
    /// </summary>
    public void FactoryReset()
    {
        point = 0;
        kill = 0;
        deathOrder = 0;
        isEliminated = false;
        target = null;
        lastHitByPlayerId = -1;
        SetLandingFailed(false);
        criticalMultiplier = baseCriticalMultiplier;
        UpdateBumperCatSize();
        UpdateBumperCatCollisionPower();
        UpdateBumperCatMass();
        UpdateBumperCatSpeed();
        rigidbodyRef.velocity = Vector3.zero;
        catAS.volume = AudioManager.instance.GetSoundToggle() ? AudioManager.instance.GetSFXMaxVol() : 0f;
    }

    /// <summary>
    /// The player's cat is also grown by the ad growth once that ad was watched.
    /// </summary>
    public void UpdateBumperCatSize()
    {
        float _size = baseSize + sizePerPoint * point;
        if (isMainCharacter && GameManager.instance.GetGrowthAdWatched())
        {
            _size += GameManager.instance.GetAdGrowthSize();
        }
        transform.localScale = Vector3.one * _size;
    }

    public void UpdateBumperCatCollisionPower()
    {
        collisionPower = baseCollisionPower + collisionPowerPerPoint * point;
    }

    public void UpdateBumperCatMass()
    {
        rigidbodyRef.mass = baseMass + massPerPoint * point;
    }

    public void UpdateBumperCatSpeed()
    {
        speed = baseSpeed + speedPerPoint * point;
        agent.speed = speed;
    }

    public void RegisterHitByPlayer(int _playerNumber)
    {
        lastHitByPlayerId = _playerNumber;
    }

    /// <summary>
    /// -1 when nobody has hit this cat since its last reset.
    /// </summary>
    public int GetLastHitByPlayerId()
    {
        return lastHitByPlayerId;
    }

    public void PushCat(Vector3 _direction, float _power)
    {
        rigidbodyRef.AddForce(_direction * _power, ForceMode.Impulse);
    }

    public void PlayAnimNo(int _index)
    {
        bumperCatAnim.Play(bumperCatAnimName[_index]);
    }

    /// <summary>
    /// Off then on, so the particle restarts.
    /// </summary>
    public void ActivateCriticalParticle()
    {
        if (criticalParticle != null)
        {
            criticalParticle.SetActive(false);
            criticalParticle.SetActive(true);
        }
    }

    /// <summary>
    /// Tints the cat at once; EnableMaterialLerp afterwards fades from the previous tint instead.
    /// </summary>
    public void ChangeMaterialColor(Color _color)
    {
        materialFromColor = catRenderer.material.color;
        materialTargetColor = _color;
        catRenderer.material.color = _color;
    }

    public void EnableMaterialLerp()
    {
        materialLerpTime = 0f;
        materialLerping = true;
        catRenderer.material.color = materialFromColor;
    }

    /// <summary>
    /// Remembers the idle spot and walks there when the agent is on.
    /// </summary>
    public void SetIdleTarget(Transform _target)
    {
        idleTarget = _target;
        if (agent.enabled)
        {
            agent.SetDestination(_target.position);
        }
    }

    public void SetBumpersState(bool _state)
    {
        bumpers.SetActive(_state);
    }

    /// <summary>
    /// Keeps the cat upright, facing the given yaw.
    /// </summary>
    public void SetEulerAngleY(float _y)
    {
        transform.localEulerAngles = new Vector3(0f, _y, 0f);
    }

    public void SetLandingFailed(bool _state)
    {
        hasLandingFailed = _state;
    }

    public bool GetHasLandingFailed()
    {
        return hasLandingFailed;
    }

    public void ToggleConstraints(bool _state)
    {
        rigidbodyRef.constraints = _state ? RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY : RigidbodyConstraints.None;
    }

    /// <summary>
    /// The flag above the cat shows only when it has a sprite.
    /// </summary>
    public void UpdateLayoutGroup()
    {
        floatingImage.gameObject.SetActive(floatingImage.sprite != null);
    }

    /// <summary>
    /// The player's cat shows the player's name.
    /// </summary>
    private string GetShownName()
    {
        return isMainCharacter ? GameManager.instance.GetName() : playerName;
    }

    private void LerpMaterialColor()
    {
        if (!materialLerping)
        {
            return;
        }
        materialLerpTime += Time.deltaTime;
        float _t = Mathf.Clamp01(materialLerpTime / materialLerpDuration);
        catRenderer.material.color = Color.Lerp(materialFromColor, materialTargetColor, _t);
        if (_t >= 1f)
        {
            materialLerping = false;
        }
    }

    private static float FlatDistance(Vector3 _a, Vector3 _b)
    {
        Vector3 _d = _a - _b;
        _d.y = 0f;
        return _d.magnitude;
    }
}
