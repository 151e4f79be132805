/*
 * Runs the shop as one persistent singleton with a swipeable skin carousel and a coin and pack
 * page, and turns store purchase results into ownership, ad and coin changes. Initialize must run
 * first: it loads the saved purchase list, registers products with IAPManager, then clones every
 * cat from CatManager under lineUpParent as a row spaced adjacentDistance apart. Each frame,
 * Update either spins a newly bought cat or turns touch drags into row movement and scaling, then
 * snaps the row to the nearest slot on release and refreshes the spotlight buttons. Purchases go
 * through BuyIAP to IAPManager and come back to BuyResult, which changes the shop copies,
 * CatManager's cats and GameManager flags, then saves both inventories.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// Shop copies in shopCat are separate instances from CatManager's cats, so every unlock has to set
/// ownership on both sides to last past the shop session.
/// </summary>
public class ShopManager : MonoBehaviour {
	#region INSPECTOR VARIABLES
	[SerializeField] private Button restorePurchaseButton;
	[SerializeField] private GameObject shopLayout;
	[SerializeField] private Canvas shopCanvas;
	[SerializeField] private Animator panelAnim;
	[SerializeField] private string[] panelAnimName;

	[Header("Skin Page")]
	public int swipeLayer;
	[SerializeField] private GameObject skinPageUI;
	[SerializeField] private GameObject newSkinGO;
	[SerializeField] private GameObject progressBarGO;
	[SerializeField] private Transform lineUpParent = null;
	[SerializeField] private Text bumperCatNameText = null;
	[SerializeField] private Text unlockDescription = null;
	[SerializeField] private Text unlockWithCoinCostText = null;
	[SerializeField] private Text unlockWithIAPCostText = null;
	[SerializeField] private Text unlockWithPackCostText = null;
	[SerializeField] private Text unlockProgressText = null;
	[SerializeField] private Button lockedButton = null;
	[SerializeField] private Button unlockWithCoinButton = null;
	[SerializeField] private Button equipThisButton = null;
	[SerializeField] private Button unlockWithIAPButton = null;
	[SerializeField] private Button unlockWithPackButton = null;
	[SerializeField] private Image unlockProgressBar = null;

	[Header("Coin Page")]
	[SerializeField] private int watchAdCoinAmount = 0;
	[SerializeField] private Sprite coinButtonSprite = null;
	[SerializeField] private GameObject coinPageUI;
	[SerializeField] private GameObject watchAdEarnCoinContainer;
	[SerializeField] private GameObject starPackContainer;
	[SerializeField] private GameObject allAccessContainer;
	[SerializeField] private GameObject watchAdEarnCoinAnimObj;
	[SerializeField] private Button removeInterstitialButton = null;
	[SerializeField] private Button watchAdEarnCoinButton = null;
	[SerializeField] private Button starPackButton = null;
	[SerializeField] private Button allAccessPackButton = null;
	[SerializeField] private Text removeInterstitialPriceText = null;
	[SerializeField] private Text watchAdEarnCoinText = null;
	[SerializeField] private Text starPackPriceText = null;
	[SerializeField] private Text allAccessPriceText = null;

	[Header("IAP UI")]
	[SerializeField] private IAPUIObj[] adsAndPacksUI = null;

	[Serializable]
	public class IAPUIObj
	{
		public GameObject obj;
		public int iapType;
	}

	[Header("IAP Data")]
	[SerializeField] private IAPItem[] IAPItems = null;
	#endregion

	#region CONST VARIABLES
	/// <summary>
	/// Lerp rate for neighbour scaling while dragging, used as Time.deltaTime * 8.
	/// </summary>
	private const int onDragScaleSpeed = 8;
	/// <summary>
	/// Target offset for the per-frame drag Lerp; Lerp(x, x - 100, dt) moves the row 100 * dt,
	/// about 1.67 units per frame at 60 fps, whatever the finger distance.
	/// </summary>
	private const float moveBy = 100;
	#endregion

	#region PRIVATE VARIABLES
	/// <summary>
	/// Ids of non-cat purchases, stored in PlayerPrefs by SaveData and read back by LoadData;
	/// InitIAP skips registering ids found here.
	/// </summary>
	private List<string> purchasedIAPId = new List<string>();
	private DIRECTION currentDirection = DIRECTION.NONE;
	private DIRECTION oldDirection;
	private bool tooManyFingers = false, isDragging = false, isScreenTouched = false, directionChanged = false, canRotate = false, resetCatRotation = true;
	private int touchCount;
	private int currentCatIndex = 0, rightCatIndex = 0, middleCatIndex = 0, leftCatIndex = 0, totalCats = 0;
	private float swipeDistance = 0, normalizedSwipeDistance = 0;
	/// <summary>
	/// Row y and z taken from lineUpParent in Initialize; every snap and drag keeps them fixed so
	/// only x ever changes.
	/// </summary>
	private float inlineY, inlineZ;
	private float spotlightZ = 0;
	/// <summary>
	/// Lockout after a multi-finger touch ends; touches are ignored while it is above zero.
	/// </summary>
	private float fingerTimer = 0.0f;
	private float rotateTimer = 0.0f, deceleration = 0.0f;
	private Vector2 firstTouchPosition = Vector2.zero, lastTouchPosition = Vector2.zero;
	private bool canSwipe = false;
	private Touch currentTouch = new Touch();
	private BumperCat currentUsingCat;
	private BumperCat spotlightCat;
	/// <summary>
	/// allCatsRef holds CatManager's own cats and shopCat holds the clones shown in the carousel,
	/// index for index.
	/// </summary>
	private BumperCat[] allCatsRef, shopCat;
	private IAPItem catIAPData, coinPackIAPData, starpackIAPData, allAccessIAPData;
	private Vector3 spotlightPosition, spotlightScale;
	/// <summary>
	/// Transforms of the cloned cats in row order; currentCatIndex and the left, middle and right
	/// indices all point into this array.
	/// </summary>
	private Transform[] selectableCatArray;
	private enum DIRECTION
	{
		NONE, LEFT, RIGHT
	}
	#endregion

	#region PUBLIC VARIABLES
	[Header("Scrolling Variables")]
	[Tooltip("Distance between two adjacent characters.")]
	public int adjacentDistance = 400;
	public Vector3 defaultScale = new Vector3(100, 100, 100);
	public int scaleSpeed = 50;

	[Tooltip("Scale factor of current highlighted character x times normal scale.")]
	public float highlightedScaleFactor = 3.0f;

	[Tooltip("Minimum finger/mouse swipe distance(Normalized between 0 -> 1) across screen width which is to be registered as a swipe.")]
	public float swipeThreshold = 0.1f;

	[Tooltip("Speed of spin of the currently highlighted character.")]
	public int rotationSpeed = 50;

	public float rotateDuration = 0.0f;
	#endregion

	//==========================
	public static ShopManager instance {get; private set;}
	//==========================

	private void Awake() {
		if (instance != null)
		{
			Destroy(this.gameObject);
			return;
		}

		instance = this;
		DontDestroyOnLoad(this.gameObject);
	}

	// Update is called once per frame
	private void Update() {
		// A purchase sets canRotate, and the spin takes priority over all touch handling until it
		// ends.
		if (canRotate)
		{
			rotateTimer += Time.deltaTime;

			// Example with rotationSpeed 50 and rotateDuration 2: 50 / 0.7 gives about 71 degrees
			// per second until 0.75 s, then 50 / rotateTimer falls from about 67 to 25 at 2 s.
			deceleration = rotationSpeed / (rotateDuration * 0.35f);
			if (rotateTimer >= 0.75f)
				deceleration = rotationSpeed / rotateTimer;

			selectableCatArray[currentCatIndex].Rotate(Vector3.up, Time.deltaTime * deceleration);
			// When the spin ends, the cat is put back at the same 155 degree yaw that Initialize
			// gives every clone.
			if (rotateTimer >= rotateDuration)
			{
				canRotate = false;
				rotateTimer = 0;
				selectableCatArray[currentCatIndex].localRotation = Quaternion.Euler(new Vector3(0, 155, 0));
			}
		}
		else
		{
			if (canSwipe)
			{
				touchCount = Input.touchCount;
				// A new touch is handled only when the multi-finger lockout has run out.
				if (touchCount > 0 && fingerTimer <= 0.0f)//1 finger inside, touching
				{
					if (touchCount > 1)
					{
						tooManyFingers = true;
					}
					else
					{
						tooManyFingers = false;
					}

					isScreenTouched = true;

					// Follows the last touch in the list, so with two fingers the newer one drives
					// the drag.
					currentTouch = Input.GetTouch(touchCount - 1);
					// The first frame of a drag records the start point and the neighbours on each
					// side of the current cat; later frames compare against the previous frame's
					// position.
					if(!isDragging)
					{
						firstTouchPosition = currentTouch.position;
						lastTouchPosition = firstTouchPosition;
						isDragging = true;
						InitLeftRightCatIndex();
					}
					else
					{
						// Set by the CurrentDirection setter on the frame the drag reversed, so
						// the neighbour pair is rebuilt before scaling continues in the new
						// direction.
						if(directionChanged)
						{
							UpdateLeftRightItemIndex();
						}

						if(currentTouch.position.x < lastTouchPosition.x)
						{
							CurrentDirection = DIRECTION.LEFT;
							lineUpParent.localPosition = Vector3.Lerp(lineUpParent.localPosition, new Vector3(lineUpParent.localPosition.x - moveBy, inlineY, inlineZ), Time.deltaTime);
							SwipeLeft();
						}
						else if(currentTouch.position.x > lastTouchPosition.x)
						{
							CurrentDirection = DIRECTION.RIGHT;
							lineUpParent.localPosition = Vector3.Lerp(lineUpParent.localPosition, new Vector3(lineUpParent.localPosition.x + moveBy, inlineY, inlineZ), Time.deltaTime);
							SwipeRight();
						}
						
						lastTouchPosition = currentTouch.position;
					}

					// After a multi-finger touch ends, the next 0.5 s of touches are ignored.
					if(tooManyFingers && currentTouch.phase == TouchPhase.Ended)
					{
						fingerTimer = 0.5f;
					}
				}
				else if (isScreenTouched)//Detect finger on touch release
				{
					SnapLineUpOnRelease(false);
				}
				else
				{
					// While idle, the spotlight cat grows toward spotlightScale; with the defaults
					// that is 100 * 3 = 300.
					selectableCatArray[currentCatIndex].localScale = Vector3.Lerp(selectableCatArray[currentCatIndex].localScale, spotlightScale, Time.deltaTime * scaleSpeed);
				}

				if (tooManyFingers)
				{
					fingerTimer -= Time.deltaTime;
					if (fingerTimer <= 0.0f)
					{
						fingerTimer = 0.0f;
						tooManyFingers = false;
					}
				}
			}
			else
			{
				// With swiping turned off, an unfinished snap still completes, this time playing
				// the scroll sound.
				if (isScreenTouched)
				{
					SnapLineUpOnRelease(true);
				}
				else if (selectableCatArray != null && selectableCatArray.Length > 0)
				{
					selectableCatArray[currentCatIndex].localScale = Vector3.Lerp(selectableCatArray[currentCatIndex].localScale, spotlightScale, Time.deltaTime * scaleSpeed);
				}
			}
		}
	}

	/// <summary>
	/// Called every frame after release; it eases the row toward a slot boundary and, once within
	/// one unit or past either end, fixes x exactly, picks the spotlight cat and clears
	/// isScreenTouched.
	/// </summary>
	void SnapLineUpOnRelease(bool _playScrollSFX)
	{
		if(isDragging)
		{
			isDragging = false;
		}

		currentDirection = DIRECTION.NONE;

		// Swipe distance is computed only on the first release frame, because lastTouchPosition is
		// then zeroed; later frames reuse the stored normalized value.
		if (lastTouchPosition != Vector2.zero)
		{
			swipeDistance = lastTouchPosition.x - firstTouchPosition.x;
			// Normalized by screen width, so 0.1 means a drag across a tenth of the screen,
			// compared with swipeThreshold below.
			normalizedSwipeDistance = swipeDistance / Screen.width;
			lastTouchPosition = Vector3.zero;
		}

		if(normalizedSwipeDistance < 0)
		{
			SwipeLeft();
		}
		else if(normalizedSwipeDistance > 0)
		{
			SwipeRight();
		}

		if (!IsCatSelectParentSnapped())
		{
			// Offset from the nearest lower slot. Example with adjacentDistance 400 and x = -530:
			// snapBuffer = -130, and a short drag targets -530 - (-130) = -400, which is cat 1.
			int snapBuffer = (int)(lineUpParent.localPosition.x % adjacentDistance);

			// A swipe past the threshold pushes the target one more slot. In the example, a left
			// swipe gives -130 + 400 = 270, so the target becomes -800, which is cat 2.
			if (normalizedSwipeDistance < -swipeThreshold || normalizedSwipeDistance > swipeThreshold)
			{
				if (normalizedSwipeDistance > 0) // swipe Right
					snapBuffer += -adjacentDistance;
				else if (normalizedSwipeDistance < 0) //Swipe Left
					snapBuffer += +adjacentDistance;
				else
					snapBuffer += 0;

				// Keeps the push within one slot. From x = -270, a right swipe gives -270 - 400 =
				// -670, which wraps to -270, so the target is 0.
				if (Mathf.Abs(snapBuffer) > adjacentDistance)
				{
					snapBuffer = snapBuffer % adjacentDistance;
				}
			}

			// The Lerp covers 15 * deltaTime of the remaining distance each frame, so snapBuffer
			// shrinks each call until the one-unit check below ends the snap.
			lineUpParent.localPosition = Vector3.Lerp(lineUpParent.localPosition, new Vector3(lineUpParent.localPosition.x - snapBuffer, inlineY,
															inlineZ), Time.deltaTime * 15f);
			selectableCatArray[currentCatIndex].localScale = Vector3.Lerp(selectableCatArray[currentCatIndex].localScale, defaultScale, Time.deltaTime * scaleSpeed);

			// Ends the snap once close enough, or clamps the row to the range from 0 to
			// -(totalCats - 1) * adjacentDistance so dragging past either end cannot leave an
			// empty slot.
			if ((snapBuffer >= -1 && snapBuffer <= 1) || lineUpParent.localPosition.x > 0 || lineUpParent.localPosition.x < -(totalCats - 1) * adjacentDistance)
			{
				if (snapBuffer >= -1 && snapBuffer <= 1)
					lineUpParent.localPosition = new Vector3(Mathf.RoundToInt(lineUpParent.localPosition.x / adjacentDistance) * adjacentDistance, inlineY, inlineZ);

				if (lineUpParent.localPosition.x > 0)
					lineUpParent.localPosition = new Vector3(0, inlineY, inlineZ);

				if (lineUpParent.localPosition.x < -(totalCats - 1) * adjacentDistance)
					lineUpParent.localPosition = new Vector3(-(totalCats - 1) * adjacentDistance, inlineY, inlineZ);
				
				isScreenTouched = false;
				// The row sits at -index * adjacentDistance, so x = -800 with spacing 400 gives
				// index 2.
				currentCatIndex = -Mathf.RoundToInt(lineUpParent.localPosition.x / adjacentDistance);
				UpdateSpotlightCatInfo();
				if (_playScrollSFX)
					AudioManager.instance.PlaySkinScrollSFX();
			}
		}
	}

	#region PUBLIC FUNCTIONS
	public bool GetCanSwipe()
	{
		return canSwipe;
	}

	public void SetCanSwipe(bool _state)
	{
		canSwipe = _state;
	}

	/// <summary>
	/// LoadData must come before InitIAP because InitIAP skips ids already in the purchased list.
	/// </summary>
	public void Initialize() {
		LoadData();
		InitIAP();

		// With defaultScale 100 and factor 3, the spotlight cat is shown at scale 300.
		spotlightScale = defaultScale * highlightedScaleFactor;
		inlineY = lineUpParent.localPosition.y;
		inlineZ = lineUpParent.localPosition.z;
		allCatsRef = CatManager.instance.GetAllBumperCats();
		totalCats = allCatsRef.Length;

		Array.Resize(ref shopCat, allCatsRef.Length);

		for (int p = 0; p < allCatsRef.Length; p++)
		{
			// Each cat is cloned, placed at x = p * adjacentDistance and turned to 155 degrees
			// yaw, so the row's x offset alone decides which cat is centred.
			GameObject cat = Instantiate(allCatsRef[p].gameObject);
			SetLayerRecursively(cat, swipeLayer);
			Transform catInstance = cat.transform;
			BumperCat bumperCat = cat.GetComponent<BumperCat>();

			shopCat[p] = bumperCat;
			catInstance.SetParent(lineUpParent);
			catInstance.localScale = defaultScale;
			catInstance.localPosition = new Vector3(p * adjacentDistance, 0, -250);
			catInstance.localRotation = Quaternion.Euler(new Vector3(0, 155, 0));

			// Marks which shop clone matches the cat currently chosen in CatManager, compared by
			// id.
			if (bumperCat != null && string.Compare(bumperCat.id, CatManager.instance.GetMainMenuCat().id) == 0)
			{
				currentUsingCat = bumperCat;
			}

			if (selectableCatArray == null)
				selectableCatArray = new Transform[totalCats];

			selectableCatArray[p] = catInstance;
		}
		UpdateSpotlightCatInfo();

		if (totalCats == 0)
			Debug.LogError("No characters found!");
	}

	/// <summary>
	/// Index 0 opens the skin page at the first cat and enables swiping; index 1 opens the coin
	/// page over whatever is showing and does nothing if that page is already up.
	/// </summary>
	public void OpenShopMenu(int _shopIndex) {
		shopCanvas.enabled = true;
		switch (_shopIndex) {
			case 0:
				shopLayout.SetActive(true);
				skinPageUI.SetActive(true);
				CatManager.instance.ToggleAlertGO(false);
				GameManager.instance.mainMenuCanvas.enabled = false;
				GameManager.instance.dressingRoomCam.gameObject.SetActive(false);
				lineUpParent.localPosition = new Vector3(0, inlineY, inlineZ);
				isScreenTouched = false;
				// The row was just set to x = 0, so this always resolves to cat 0.
				currentCatIndex = Mathf.Abs(Mathf.RoundToInt(lineUpParent.localPosition.x / adjacentDistance));
				// Copies progress and ownership from CatManager into the shop clones before the
				// spotlight buttons are chosen.
				UpdateShopCat();
				UpdateSpotlightCatInfo();
				selectableCatArray[currentCatIndex].localScale = spotlightScale;
				canSwipe = true;
				GameManager.instance.SetCurrentScene("SKINSHOP");
				break;

			case 1:
				if (coinPageUI.activeInHierarchy)
					return;
				GameManager.instance.getCoinButton.interactable = false;
				GameManager.instance.ToggleCoinButtonAnim(false);
				GameManager.instance.ChangeCoinButtonSprite(coinButtonSprite);
				coinPageUI.SetActive(true);
				//=========Sets the display prices
				coinPackIAPData = GetIAPItem("com.lifebelt.coinst1");
				watchAdEarnCoinText.text = coinPackIAPData.GetRealMoneyString();
				starpackIAPData = GetIAPItem("com.lifebelt.starpack");
				starPackPriceText.text = starpackIAPData.GetRealMoneyString();
				allAccessIAPData = GetIAPItem("com.lifebelt.allaccess");
				allAccessPriceText.text = allAccessIAPData.GetRealMoneyString();
				//================================================
				StartCoroutine(ShowCoinPageCorou());
				GameManager.instance.SetCurrentScene("COINSHOP");
				break;
		}
	}

	/// <summary>
	/// Reveals the coin, star pack and all-access offers in turn, 0.25 s apart, each with a pop
	/// sound; an offer is skipped without a delay when it is hidden.
	/// </summary>
	IEnumerator ShowCoinPageCorou() {
		if (string.IsNullOrEmpty(coinPackIAPData.GetRealMoneyString()))
		{
			watchAdEarnCoinContainer.SetActive(false);
		}
		else
		{
			watchAdEarnCoinContainer.SetActive(true);
			AudioManager.instance.PlayUIPopSFX();
		}

		// The star pack stays hidden once the cat with id BAL_0 is owned.
		if (CatManager.instance.GetBumperCatWithId("BAL_0").owned > 0)
		{
			starPackContainer.SetActive(false);
		}
		else if (string.IsNullOrEmpty(starpackIAPData.GetRealMoneyString()))
		{
			starPackContainer.SetActive(false);
		}
		else
		{
			yield return new WaitForSeconds(0.25f);
			starPackContainer.SetActive(true);
			AudioManager.instance.PlayUIPopSFX();
		}

		if (GameManager.instance.GetAllAccess() > 0)
		{
			allAccessContainer.SetActive(false);
		}
		else if (string.IsNullOrEmpty(allAccessIAPData.GetRealMoneyString()))
		{
			allAccessContainer.SetActive(false);
		}
		else
		{
			yield return new WaitForSeconds(0.25f);
			allAccessContainer.SetActive(true);
			AudioManager.instance.PlayUIPopSFX();
		}

		yield break;
	}

	public void OnCloseShopMenuButton() {
		StartCoroutine(CloseShopMenuCorou());
	}

	/// <summary>
	/// The main menu is turned back on at once, and the shop is torn down only after the 0.5 s wait
	/// lets the close animation from panelAnimName[1] play.
	/// </summary>
	IEnumerator CloseShopMenuCorou() {
		GameManager.instance.dressingRoomCam.gameObject.SetActive(true);
		GameManager.instance.mainMenuCanvas.enabled = true;
		panelAnim.Play(panelAnimName[1]);
		yield return new WaitForSeconds(0.5f);
		CloseSelectedShopMenu(0);
		yield break;
	}

	/// <summary>
	/// Index 0 closes the whole shop, including the coin page; index 1 closes only the coin page
	/// and reports SKINSHOP if the skin page is still open underneath.
	/// </summary>
	public void CloseSelectedShopMenu(int _shopIndex) {
		switch (_shopIndex) {
			case 0:
				canSwipe = false;
				skinPageUI.SetActive(false);
				coinPageUI.SetActive(false);
				shopLayout.SetActive(false);
				shopCanvas.enabled = false;
				// Alert removal comes first so the count below reflects only the cats that are
				// still unseen.
				CatManager.instance.RemoveStandbyCatAlert();

				if (CatManager.instance.GetCatAlertCount() > 0)
				{
					CatManager.instance.ToggleAlertGO(true);
				}
				else
				{
					CatManager.instance.ToggleAlertGO(false);
				}
				GameManager.instance.SetCurrentScene("MAINMENU");
				break;

			case 1:
				watchAdEarnCoinContainer.SetActive(false);
				starPackContainer.SetActive(false);
				allAccessContainer.SetActive(false);
				GameManager.instance.getCoinButton.interactable = true;
				GameManager.instance.ToggleCoinButtonAnim(true);
				GameManager.instance.ChangeCoinButtonSprite(null);
				GameManager.instance.dressingRoomCam.gameObject.SetActive(true);
				GameManager.instance.mainMenuCanvas.enabled = true;
				coinPageUI.SetActive(false);

				if (skinPageUI.activeInHierarchy)
					GameManager.instance.SetCurrentScene("SKINSHOP");
				else
					GameManager.instance.SetCurrentScene("MAINMENU");
				break;
		}
	}

	/// <summary>
	/// Reads the cat at currentCatIndex and sets name, description, prices, progress bar and
	/// exactly one action button from its ownership and unlock type.
	/// </summary>
	public void UpdateSpotlightCatInfo() {
		spotlightCat = selectableCatArray[currentCatIndex].gameObject.GetComponent<BumperCat>();
		catIAPData = GetIAPItem(spotlightCat.iapID);
		if (catIAPData != null)
		{
			unlockWithPackCostText.text = unlockWithIAPCostText.text = catIAPData.GetRealMoneyString();
		}
		bumperCatNameText.text = spotlightCat.catName;
		unlockDescription.text = spotlightCat.unlockDescription;

		//Unlock progress
		#region
		if (spotlightCat.owned == 0 && spotlightCat.unlockType != BumperCat.UNLOCKTYPE.NONE && spotlightCat.unlockType != BumperCat.UNLOCKTYPE.COIN && spotlightCat.unlockType != BumperCat.UNLOCKTYPE.IAP)
		{
			progressBarGO.gameObject.SetActive(true);
			// Example: progress 3 of 10 fills the bar to 0.3 and shows "3 / 10".
			unlockProgressBar.fillAmount = (float)spotlightCat.currentProgress / (float)spotlightCat.maxProgress;
			unlockProgressText.text = string.Format("{0} / {1}", spotlightCat.currentProgress, spotlightCat.maxProgress);
		}
		else
		{
			progressBarGO.gameObject.SetActive(false);
		}
		#endregion
		//Unlock progress

		newSkinGO.SetActive(false);
		if (spotlightCat.owned == 0)
		{
			switch (spotlightCat.unlockType)
			{
				case BumperCat.UNLOCKTYPE.COIN:
					unlockWithCoinCostText.text = spotlightCat.cost.ToString();
					unlockWithCoinButton.gameObject.SetActive(true);
					lockedButton.gameObject.SetActive(false);
					equipThisButton.gameObject.SetActive(false);
					unlockWithPackButton.gameObject.SetActive(false);
					unlockWithIAPButton.gameObject.SetActive(false);
					break;

				case BumperCat.UNLOCKTYPE.ELIM:
				case BumperCat.UNLOCKTYPE.WIN:
				case BumperCat.UNLOCKTYPE.DAY:
				case BumperCat.UNLOCKTYPE.RANK:
				case BumperCat.UNLOCKTYPE.PLAY:
					// A condition cat whose progress has reached its maximum is offered Equip
					// directly, with no separate purchase step.
					if (spotlightCat.currentProgress < spotlightCat.maxProgress)//Haven't met conditions
					{
						unlockWithCoinButton.gameObject.SetActive(false);
						lockedButton.gameObject.SetActive(true);
						equipThisButton.gameObject.SetActive(false);
						unlockWithPackButton.gameObject.SetActive(false);
						unlockWithIAPButton.gameObject.SetActive(false);

						if (catIAPData == null)
							unlockWithIAPButton.gameObject.SetActive(false);
					}
					else//Met conditions
					{
						unlockWithCoinButton.gameObject.SetActive(false);
						lockedButton.gameObject.SetActive(false);
						equipThisButton.gameObject.SetActive(true);
						unlockWithPackButton.gameObject.SetActive(false);
						unlockWithIAPButton.gameObject.SetActive(false);
					}
					break;
				
				case BumperCat.UNLOCKTYPE.IAP:
					unlockWithCoinButton.gameObject.SetActive(false);
					lockedButton.gameObject.SetActive(false);
					equipThisButton.gameObject.SetActive(false);
					unlockWithPackButton.gameObject.SetActive(true);
					unlockWithIAPButton.gameObject.SetActive(false);
					break;
			}
		}
		else
		{
			unlockWithCoinButton.gameObject.SetActive(false);
			lockedButton.gameObject.SetActive(false);
			equipThisButton.gameObject.SetActive(true);
			unlockWithPackButton.gameObject.SetActive(false);
			unlockWithIAPButton.gameObject.SetActive(false);
		}

		// Runs after the switch and overrides it: with an empty store price, both paid buttons
		// stay hidden.
		if(catIAPData != null && string.IsNullOrEmpty(catIAPData.GetRealMoneyString()))
		{
			unlockWithIAPButton.gameObject.SetActive(false);
			unlockWithPackButton.gameObject.SetActive(false);
		}

		// A newly unlocked cat shows the NEW marker once and is queued for removal from the alert
		// list, which CloseSelectedShopMenu clears.
		if (CatManager.instance.CheckForCatIdInAlert(spotlightCat.id))
		{
			newSkinGO.SetActive(true);
			CatManager.instance.StandbyToRemoveCatAlert(spotlightCat.id);
		}
	}
	#endregion

	//[swipe left] <-0 || 1 || 2->
	//[swipe right] 0 <-|| 1 || 2->
	#region PRIVATE FUNCTIONS
	void InitLeftRightCatIndex()
	{
		leftCatIndex = currentCatIndex - 1;
		rightCatIndex = currentCatIndex + 1;
		middleCatIndex = currentCatIndex;
	}

	/// <summary>
	/// Called after a reversal. Moving left sets right to left + 1, and moving right sets left to
	/// right - 1. Middle is set to -1 so the bounds checks skip it from then on.
	/// </summary>
	void UpdateLeftRightItemIndex()
	{
		if(currentDirection == DIRECTION.LEFT)
		{
			rightCatIndex = leftCatIndex + 1;
		}
		else if(currentDirection == DIRECTION.RIGHT)
		{
			leftCatIndex = rightCatIndex - 1;
		}
		middleCatIndex = -1;
	}

	/// <summary>
	/// Sets directionChanged only for a switch between LEFT and RIGHT, never for a switch from
	/// NONE, and clears it as soon as the same direction is set again.
	/// </summary>
	DIRECTION CurrentDirection
	{
		set
		{
			if (currentDirection != value)
			{
				oldDirection = currentDirection;
				currentDirection = value;

				if(oldDirection != DIRECTION.NONE)
				{
					directionChanged = true;
				}
			}
			else
			{
				directionChanged = false;
			}
		}

		get
		{
			return currentDirection;
		}
	}

	/// <summary>
	/// Row moving left: the right neighbour grows toward spotlight size and the left and middle
	/// cats shrink to default.
	/// </summary>
	void SwipeLeft()
	{
		if (leftCatIndex >= 0 && leftCatIndex < totalCats)
		{
			selectableCatArray[leftCatIndex].localScale = Vector3.Lerp(selectableCatArray[leftCatIndex].localScale, defaultScale, Time.deltaTime * onDragScaleSpeed);
		}
		if (rightCatIndex >= 0 && rightCatIndex < totalCats)
		{
			selectableCatArray[rightCatIndex].localScale = Vector3.Lerp(selectableCatArray[rightCatIndex].localScale, spotlightScale, Time.deltaTime * onDragScaleSpeed);
		}
		if (middleCatIndex >= 0 && middleCatIndex < totalCats)
		{
			selectableCatArray[middleCatIndex].localScale = Vector3.Lerp(selectableCatArray[middleCatIndex].localScale, defaultScale, Time.deltaTime * onDragScaleSpeed);
		}
	}

	/// <summary>
	/// Row moving right: the left neighbour grows toward spotlight size and the right and middle
	/// cats shrink.
	/// </summary>
	void SwipeRight()
	{
		if (leftCatIndex >= 0 && leftCatIndex < totalCats)
		{
			selectableCatArray[leftCatIndex].localScale = Vector3.Lerp(selectableCatArray[leftCatIndex].localScale, spotlightScale, Time.deltaTime * onDragScaleSpeed);
		}
		if (rightCatIndex >= 0 && rightCatIndex < totalCats)
		{
			selectableCatArray[rightCatIndex].localScale = Vector3.Lerp(selectableCatArray[rightCatIndex].localScale, defaultScale, Time.deltaTime * onDragScaleSpeed);
		}
		if (middleCatIndex >= 0 && middleCatIndex < totalCats)
		{
			selectableCatArray[middleCatIndex].localScale = Vector3.Lerp(selectableCatArray[middleCatIndex].localScale, defaultScale, Time.deltaTime * onDragScaleSpeed);
		}
	}

	void ResetCat()
	{
		for (int a = 0; a < selectableCatArray.Length; a++) {
			if (a == currentCatIndex)
				continue;
			selectableCatArray[a].localRotation = Quaternion.Euler(new Vector3(0, 155, 0));
		}
		resetCatRotation = true;
	}

	/// <summary>
	/// True only while a touch is active and the row x, rounded, is an exact multiple of
	/// adjacentDistance; in that case the snap logic in SnapLineUpOnRelease is skipped.
	/// </summary>
	bool IsCatSelectParentSnapped() {
		if (isScreenTouched && Mathf.RoundToInt(lineUpParent.localPosition.x % adjacentDistance) == 0)
			return true;
		else
			return false;
	}

	void UpdateShopCat() {
		// Matches CatManager's cats to the shop clones by id and tints each clone active or
		// disabled by ownership.
		for (int n = 0; n < CatManager.instance.GetAllBumperCats().Length; n++) {
			BumperCat cat = CatManager.instance.GetAllBumperCats()[n];
			for (int j = 0; j < shopCat.Length; j++) {
				if (string.Compare(cat.id, shopCat[j].id) == 0) {
					shopCat[n].currentProgress = cat.currentProgress;
					shopCat[n].owned = cat.owned;
					if (shopCat[n].owned > 0)
						shopCat[n].ChangeMaterialColor(CatManager.instance.activeCatMatColor);
					else
						shopCat[n].ChangeMaterialColor(CatManager.instance.disableCatMatColor);
				}
			}
		}
		UpdateSpotlightCatInfo();
	}

	/// <summary>
	/// Walks the whole child hierarchy depth-first; null objects and null children are skipped.
	/// </summary>
	void SetLayerRecursively(GameObject obj, int newLayer) {
		if (null == obj)
			return;

		obj.layer = newLayer;

		foreach (Transform child in obj.transform) {
			if (null == child)
				continue;
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}
	#endregion

	public void OnWatchAdToEarnCoin() {
		if (AdsManager.instance.IsRewardedVideoReady())
			StartCoroutine(WatchAdEarnCoinCorou());
		else
			GameManager.instance.ToggleNoAdsWarning(true);
	}

	/// <summary>
	/// The coins are granted 1.15 s after the ad is shown, together with the coin animation,
	/// whether or not the ad has finished.
	/// </summary>
	IEnumerator WatchAdEarnCoinCorou() {
		AdsManager.instance.ShowRewardedVideo();
		yield return new WaitForSeconds(0.5f);
		watchAdEarnCoinAnimObj.SetActive(true);
		yield return new WaitForSeconds(0.65f);
		GameManager.instance.EarnCoin(watchAdCoinAmount);
		watchAdEarnCoinAnimObj.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Coin pack purchases use the same animation and timing as the ad reward, with the coin amount
	/// passed in.
	/// </summary>
	IEnumerator CoinPackCorou(int _amount) {
		yield return new WaitForSeconds(0.5f);
		watchAdEarnCoinAnimObj.SetActive(true);
		yield return new WaitForSeconds(0.65f);
		GameManager.instance.EarnCoin(_amount);
		watchAdEarnCoinAnimObj.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Saves the choice through CatManager and then runs the same close sequence as the close
	/// button.
	/// </summary>
	public void UseThisCat() {
		CatManager.instance.SetMainMenuCat(spotlightCat.id);
		CatManager.instance.SaveData();
		OnCloseShopMenuButton();
	}

	public void UnlockThisCatWithCoin() {
		// Too few coins opens the coin page instead of buying anything.
		if (GameManager.instance.GetCurrentCoin() < spotlightCat.cost) {
			Debug.Log("NOT ENOUGH COINS!");
			AudioManager.instance.PlayButtonSFX();

			OpenShopMenu(1);
		}
		else {
			// Starts the purchase spin handled in Update.
			canRotate = true;
			AudioManager.instance.PlayBuyCatSFX();
			GameManager.instance.UseCoin(spotlightCat.cost);
			spotlightCat.owned = 1;
			spotlightCat.ChangeMaterialColor(CatManager.instance.activeCatMatColor);
			spotlightCat.EnableMaterialLerp();
			// The shop clone and CatManager's cat are separate objects, so both are marked owned
			// before saving.
			CatManager.instance.GetBumperCatWithId(spotlightCat.id).owned = 1;
			CatManager.instance.SaveData();

			unlockWithCoinButton.gameObject.SetActive(false);
			lockedButton.gameObject.SetActive(false);
			equipThisButton.gameObject.SetActive(true);
			unlockWithPackButton.gameObject.SetActive(false);
			unlockWithIAPButton.gameObject.SetActive(false);
		}
	}

	public void UnlockThisCatWithIAP() {
		IAPItem iapItem = GetIAPItem(spotlightCat.iapID);
		if (iapItem != null) {
			BuyIAP(iapItem.id);
		}
	}

	/// <summary>
	/// With no id given, the spotlight cat's own IAP id is used; an id not found in IAPItems does
	/// nothing.
	/// </summary>
	public void UnlockThisCatWithPack(string _iapId = null)
	{
		if (string.IsNullOrEmpty(_iapId))
		{
			_iapId = spotlightCat.iapID;
		}

		IAPItem iapItem = GetIAPItem(_iapId);
		if (iapItem != null)
		{
			BuyIAP(_iapId);
		}
	}

	//===============IAP RELATED===============
	public void InitIAP() {
		var builder = new List<IAPManager.BuilderProduct>();
		foreach (IAPItem iapItem in IAPItems) {
			if (!IsProductPurchased(iapItem.id))
			{

				// Any type numbered below COINS is registered as non-consumable; COINS and higher
				// are consumable and can be bought again.
				if (iapItem.iapType < (int)IAPItem.IAPTYPE.COINS)
				{
					builder.Add(new IAPManager.BuilderProduct(iapItem.id, ProductType.NonConsumable));
				}
				else
				{
					builder.Add(new IAPManager.BuilderProduct(iapItem.id, ProductType.Consumable));
				}
			}
			else
			{
				Debug.Log("Found a purchased NonConsumable: " + iapItem.id);
			}
		}
		// Passes the built product list to IAPManager with an empty completion callback.
		IAPManager.instance.InitializingPurchasing(builder.ToArray(), delegate{});

		Debug.Log("NO NEED FOR RESTORE PURCHASE TO SHOW UP");
	}

	void LoadData()
	{
		purchasedIAPId.Clear();
		// SaveData writes each id followed by "|". This reads the ids back by splitting on
		// GameManager.spliter_stroke and drops empty entries; a missing key leaves the list empty.
		string loadedData = PlayerPrefs.GetString("iapinventory");
		if(loadedData == string.Empty)
		{
			Debug.Log("PlayerPrefs for [iapinventory] not found");
			return;
		}
		string[] inventory = loadedData.Split(GameManager.spliter_stroke, StringSplitOptions.RemoveEmptyEntries);

		for(int a = 0; a < inventory.Length; a++)
		{
			purchasedIAPId.Add(inventory[a]);
		}
	}

	void SaveData()
	{
		string dataToSave = string.Empty;
		for(int a = 0; a < purchasedIAPId.Count; a++)
		{
			dataToSave += purchasedIAPId[a] + "|";
		}
		PlayerPrefs.SetString("iapinventory", dataToSave);
	}

	/// <summary>
	/// Exact, case-sensitive string match against the loaded purchase list.
	/// </summary>
	bool IsProductPurchased(string _iapId)
	{
		bool res = false;
		for(int a = 0; a < purchasedIAPId.Count; a++)
		{
			Debug.Log(purchasedIAPId[a]);
			if(string.Equals(_iapId, purchasedIAPId[a]))
			{
				Debug.Log("Found " + _iapId);
				res = true;
				break;
			}
		}
		return res;
	}

	//On init 
	void AddPrevPendingIAP(string _productId, Product _product, Action _callback) {
		if (_productId == string.Empty) {
			if (_callback != null)
				_callback();
			return;
		}

		IAPItem picked = null;
		foreach (IAPItem it in IAPItems) {
			if (string.Equals(it.id, _productId)) {
				picked = it;
				break;
			}
		}

		if (picked == null) {
			Debug.LogError("Invalid product id " + _productId);
			if (_callback != null) {
				_callback();
			}
			return;
		}

		BuyResult(picked, true, _product, string.Empty, _callback, false);
	}

	//Callback from IAPManager.BuyProductID() 
	//MAIN METHOD OF IAP
	public void BuyIAP(string _iapId) {
		IAPItem thisIapData = GetIAPItem(_iapId);
		IAPManager.instance.BuyProductID(thisIapData.id, delegate(bool bSucc, string strMsg, Product product, Action actCb) {
			BuyResult(thisIapData, bSucc, product, strMsg, actCb);
		});
	}

	/// <summary>
	/// Returns early on failure or a null item, so nothing is saved then. Only ADS, ADS_AND_CATS
	/// and ALL_ACCESS ids go into purchasedIAPId; CAT and COINS purchases are not recorded there.
	/// </summary>
	void BuyResult(IAPItem _shopItem, bool _success, Product _product, string _failMsg = "", Action _onSavedCB = null, bool _doScreens = true) {
		if (_shopItem == null || !_success) {
			Debug.Log("Buying failed: " + _failMsg);
			return;
		}

		switch (_shopItem.iapType) //category
		{
			case (int)IAPItem.IAPTYPE.CAT:
				// Marks CatManager's cats that belong to this item; the shop clone under the
				// spotlight is updated separately below.
				foreach (BumperCat cat in CatManager.instance.GetBumperCatsWithIAP(_shopItem)) {
					cat.owned = 1;
				}

				if (spotlightCat != null) {
					canRotate = true;
					spotlightCat.owned = 1;
					spotlightCat.ChangeMaterialColor(CatManager.instance.activeCatMatColor);
					spotlightCat.EnableMaterialLerp();
					unlockWithCoinButton.gameObject.SetActive(false);
					lockedButton.gameObject.SetActive(false);
					equipThisButton.gameObject.SetActive(true);
					unlockWithPackButton.gameObject.SetActive(false);
					unlockWithIAPButton.gameObject.SetActive(false);
				}
				break;

			case (int)IAPItem.IAPTYPE.ADS:
				//Hide IAPUI
				purchasedIAPId.Add(_shopItem.id);
				GameManager.instance.SetIntAds(1);
				ToggleIAPUIObject(_shopItem.iapType, false);
				break;

			case (int)IAPItem.IAPTYPE.ADS_AND_CATS:
				purchasedIAPId.Add(_shopItem.id);
				BumperCat[] cats = CatManager.instance.GetBumperCatsWithIAP(_shopItem);
				for (int d = 0; d < cats.Length; d++) {
					cats[d].owned = 1;

					// With the skin page open, the matching clones are lit up in place. Otherwise
					// each cat is added to CatManager's alert list so the NEW marker shows later.
					if (skinPageUI.activeInHierarchy)
					{
						for (int u = 0; u < shopCat.Length; u++) {
							if (string.Compare(shopCat[u].iapID, cats[d].iapID) == 0) {
								shopCat[u].owned = 1;
								shopCat[u].ChangeMaterialColor(CatManager.instance.activeCatMatColor);
								shopCat[u].EnableMaterialLerp();
							}
						}
					}
					else
					{
						CatManager.instance.AddCatToAlert(cats[d].id);
					}
				}

				if (skinPageUI.activeInHierarchy)
				{
					unlockWithCoinButton.gameObject.SetActive(false);
					lockedButton.gameObject.SetActive(false);
					equipThisButton.gameObject.SetActive(true);
					unlockWithPackButton.gameObject.SetActive(false);
					unlockWithIAPButton.gameObject.SetActive(false);
				}
				GameManager.instance.SetIntAds(1);
               	// Hides only the offers tagged with this item's type.
               	ToggleIAPUIObject(_shopItem.iapType, false);
				break;

			case (int)IAPItem.IAPTYPE.ALL_ACCESS:
				purchasedIAPId.Add(_shopItem.id);
				cats = CatManager.instance.GetAllBumperCats();
				for (int n = 0; n < cats.Length; n++) {
					cats[n].owned = 1;
					if (skinPageUI.activeInHierarchy)
					{
						for (int l = 0; l < shopCat.Length; l++) {
							if (string.Compare(shopCat[l].iapID, cats[n].iapID) == 0) {
								shopCat[l].owned = 1;
								shopCat[l].ChangeMaterialColor(CatManager.instance.activeCatMatColor);
								shopCat[l].EnableMaterialLerp();
							}
						}

						// Refreshes the buttons when the cat in the spotlight is one of those just
						// unlocked.
						if (string.Compare(spotlightCat.id, cats[n].id) == 0)
						{
							UpdateSpotlightCatInfo();
						}
					}
					else
					{
						CatManager.instance.AddCatToAlert(cats[n].id);
					}
				}
				GameManager.instance.SetIntAds(1);
				GameManager.instance.SetAllAccess(1);
				// For ALL_ACCESS, ToggleIAPUIObject hides every entry in adsAndPacksUI regardless
				// of its type.
				ToggleIAPUIObject(_shopItem.iapType, false);
				break;

			case (int)IAPItem.IAPTYPE.COINS:
				// The coin amount is the item's multiplier truncated to an int.
				StartCoroutine(CoinPackCorou((int)_shopItem.multiplier));
				break;
		}

		// Both inventories are saved for every successful result, coin packs included.
		SaveData();
		CatManager.instance.SaveData();

		if (_product != null && _product.hasReceipt) {
			string receipt = _product.receipt;
			// Extracts the store name from the receipt text only to log it in debug builds.
			int storeStart = receipt.IndexOf("\"Store\"") + 9;
			string store = receipt.Substring(storeStart, receipt.IndexOf("\"", storeStart) - storeStart);
			if (Debug.isDebugBuild) {
				Debug.Log(_product.receipt);
				Debug.Log("Store " + store);
			}
		}
		else {
			// The _onSavedCB callback runs only in this branch, for products without a receipt.
			if (_onSavedCB != null)
				_onSavedCB();
		}
	}

	/// <summary>
	/// Linear search by exact id; returns null if no item matches.
	/// </summary>
	public IAPItem GetIAPItem(string _iapID) {
		for (int a = 0; a < IAPItems.Length; a++) {
			if (string.Equals(_iapID, IAPItems[a].id)) {
				return IAPItems[a];
			}
		}

		return null;
	}

	public void ToggleIAPUIObject(int _iapType, bool _state) {
		for (int a = 0; a < adsAndPacksUI.Length; a++) {
			if (_iapType == (int)IAPItem.IAPTYPE.ALL_ACCESS) {
				adsAndPacksUI[a].obj.SetActive(_state);
			}
			else if (adsAndPacksUI[a].iapType == _iapType) {
				adsAndPacksUI[a].obj.SetActive(_state);
			}
		}
	}

	public void AddIAPToPurchasedList(string _iapId)
	{
		purchasedIAPId.Add(_iapId);
	}

	/// <summary>
	/// Reapplies cat ownership and the ad flag for every id in the purchased list, then saves; the
	/// offer objects are not hidden here.
	/// </summary>
	public void RestoreIAPLocally()
	{
		for (int a = 0; a < purchasedIAPId.Count; a++)
		{
			IAPItem iapData = GetIAPItem(purchasedIAPId[a]);
			if (iapData.iapType == (int)IAPItem.IAPTYPE.CAT)
			{
				foreach (BumperCat cat in CatManager.instance.GetBumperCatsWithIAP(iapData))
				{
					cat.owned = 1;
				}
			}
			else if (iapData.iapType == (int)IAPItem.IAPTYPE.ADS){
				GameManager.instance.SetIntAds(1);
			}
			else if(iapData.iapType == (int)IAPItem.IAPTYPE.ADS_AND_CATS)
			{
				foreach (BumperCat cat in CatManager.instance.GetBumperCatsWithIAP(iapData))
				{
					cat.owned = 1;
				}
				GameManager.instance.SetIntAds(1);
			}
			else if (iapData.iapType == (int)IAPItem.IAPTYPE.ALL_ACCESS)
			{
				foreach(BumperCat cat in CatManager.instance.GetAllBumperCats())
				{
					cat.owned = 1;
				}
				GameManager.instance.SetIntAds(1);
			}
			else
			{
				Debug.Log("ERROR: THIS IAP DOESNT EXIST!");
			}
		}
		SaveData();
		CatManager.instance.SaveData();
	}
	//===============IAP RELATED===============
}
