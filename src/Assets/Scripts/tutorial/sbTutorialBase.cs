/*
 * Base class for scripted tutorials: a popup, a pointing hand, a green arrow and a backdrop, laid
 * over the level. Create spawns the tutorial prefab under sbLevel, attaches the named controller
 * subclass, and leaves it inactive. Once enabled, it subscribes to level and power-up events. Each
 * subclass drives the protected _state counter. Its frame handler usually acts on an even state
 * and moves to the next odd one. A player action then advances the counter again: a popup click
 * through OnClick, a bubble click, a power-up click or an end of turn. The show and hide helpers
 * also switch bubble cell colliders on or off, which controls which bubbles the player can press.
 */
using UnityEngine;

public abstract class sbTutorial : MonoBehaviour
{
	public const int handOffsetX = 30;
	public const int handOffsetY = -30;
	public const int arrowOffsetX = -125;

    /// <summary>
    /// Holds the last object built by Create.
    /// </summary>
    public static GameObject Instance;
    public static bool isPaused
    {
        get; private set;
    }
   
    /// <summary>
    /// controller is a component type name, added by string. The object starts inactive, so
    /// OnEnable and its event subscriptions run only when someone activates it.
    /// </summary>
    public static void Create (string controller)
    {
        Instance = NGUITools.AddChild (SingletonMonoBehaviour<sbLevel>.Instance.gameObject,Resources.Load<GameObject>("Game/Tutorial"));
        Instance.AddComponent(controller);
        // Uses the inverse of the level's scale: a level scale of 2 gives this object 0.5 on that
        // axis.
        Instance.transform.localScale = new Vector3 (1f / SingletonMonoBehaviour<sbLevel>.Instance.transform.localScale.x, 1f / SingletonMonoBehaviour<sbLevel>.Instance.transform.localScale.y);
        Instance.transform.localPosition = SingletonMonoBehaviour<sbLevel>.Instance.transform.localPosition * -1;
        Instance.SetActive(false);
    }

	protected UI2DSprite _textFrame;
	protected UILabel _textValue;
    protected GameObject _next;
	protected GameObject _hand;
    protected GameObject _backdrop;
    protected GameObject _PopUp;

    protected int _state;
    protected float _startTime;
    protected int _forceClickCellId;
	protected bool canClickAnywhere;  

	/// <summary>
	/// Finds the prefab children by name. A renamed child in the prefab makes the lookup fail.
	/// </summary>
	void Awake()
	{
		_hand = transform.FindChild ("Hand").gameObject;
        _PopUp = transform.FindChild("PopUp").gameObject;
		_textFrame = _PopUp.transform.FindChild("HeadFrame").FindChild ("Frame").GetComponent<UI2DSprite>();
		_textValue = _textFrame.transform.FindChild ("Text").GetComponent<UILabel>();
		_next = transform.FindChild ("Next").gameObject;
        _backdrop = transform.FindChild("Backdrop").gameObject;
	}

	protected virtual void OnEnable()
	{
		SingletonMonoBehaviour<sbLevel>.Instance.onBubbleClickedEvent += OnBubbleClicked;
		SingletonMonoBehaviour<sbLevel>.Instance.onEndOfTurnEvent += OnEndOfTurn;
        SingletonMonoBehaviour<sbLevel>.Instance.onAllMonstersDead += onAllMonstersDead;
		SingletonMonoBehaviour<sbPowerUpManager>.Instance.onPowerUpClickEvent += OnPowerUpClicked;
	}

	/// <summary>
	/// Unsubscribes the same four handlers that OnEnable added, so a disabled tutorial receives no
	/// events.
	/// </summary>
	protected virtual void OnDisable()
	{
		SingletonMonoBehaviour<sbLevel>.Instance.onBubbleClickedEvent -= OnBubbleClicked;
		SingletonMonoBehaviour<sbLevel>.Instance.onEndOfTurnEvent -= OnEndOfTurn;
        SingletonMonoBehaviour<sbLevel>.Instance.onAllMonstersDead -= onAllMonstersDead;
		SingletonMonoBehaviour<sbPowerUpManager>.Instance.onPowerUpClickEvent -= OnPowerUpClicked;
	}
	
	/// <summary>
	/// Resets to a neutral overlay. It hides every element, makes all bubble cells clickable again,
	/// and turns off the click-anywhere collider.
	/// </summary>
	protected void HideAll()
	{
		_textFrame.gameObject.SetActive (false);
        _next.SetActive (false);
		_hand.SetActive (false);
        _backdrop.SetActive(false);
        _PopUp.SetActive(false);

        foreach (sbCell cell in SingletonMonoBehaviour<sbLevel>.Instance.cells)
        {
            if (cell.type == sbCell.Type.bubble)
            {
                cell.GetComponent<BoxCollider>().enabled = true;    
            }
        }
        
		GetComponent<BoxCollider> ().enabled = false;
	}
	
	protected void HideTextPopup()
	{
         _PopUp.SetActive(false);
	}

	/// <summary>
	/// A null text hides the popup. Any other text is treated as a Localization key.
	/// canClickAnywhere enables this object's collider, so a click anywhere reaches OnClick.
	/// </summary>
	protected void SetText(string text, bool canClickAnywhere)
	{
        _PopUp.SetActive(text != null);
        _textFrame.gameObject.SetActive(text != null);
        
		if (text != null)
		{
			_textValue.text = Localization.instance.Get(text);
		}
        this.canClickAnywhere = canClickAnywhere;
		GetComponent<BoxCollider> ().enabled = canClickAnywhere;
    }

	/// <summary>
	/// With cellId 0 or less, the hand is hidden. Every bubble cell whose id is not cellId loses
	/// its collider, so the player can press only that one bubble.
	/// </summary>
	protected void SetHandOnCell(int cellId)
	{
		_hand.SetActive (cellId > 0);
        _hand.transform.localEulerAngles = Vector3.zero;
        
		if (cellId > 0)
		{
			_hand.transform.position = SingletonMonoBehaviour<sbLevel>.Instance.cells [cellId].transform.position;
		}
		
		foreach (sbCell cell in SingletonMonoBehaviour<sbLevel>.Instance.cells)
		{
			if (cell.type == sbCell.Type.bubble)
			{
                cell.GetComponent<BoxCollider>().enabled = cell.id == cellId;	
			}
		}
	}

     protected void SetGreenArrowAtPosition(Vector3 positision)
    {
        _next.SetActive (true);
        _next.transform.position = positision;
    }

    protected void SetGreenArrowRotation(Vector3 angle)
    {
        _next.SetActive(true);
        // Rotate adds to the current rotation, so each call turns the arrow further.
        _next.transform.Rotate(angle);
    }

	/// <summary>
	/// Flipped mirrors the hand around Y. All bubble colliders are disabled, so only UI such as a
	/// power-up button can be pressed.
	/// </summary>
	protected void SetHandAtPosition(Vector3 position, bool isFlipped)
	{
		_hand.SetActive (true);
		_hand.transform.position = position;
		_hand.transform.localEulerAngles = new Vector3 (0, isFlipped ? 180 : 0, 0);

		foreach (sbCell cell in SingletonMonoBehaviour<sbLevel>.Instance.cells)
		{
			if (cell.type == sbCell.Type.bubble)
			{
				cell.GetComponent<BoxCollider>().enabled = false;	
			}
		}
	}	
    protected void ShowTutorialBackdrop()
    {
        _backdrop.SetActive(true);

        foreach (sbCell cell in SingletonMonoBehaviour<sbLevel>.Instance.cells)
        {
            if (cell.type == sbCell.Type.bubble)
            {
                cell.GetComponent<BoxCollider>().enabled = false;
            }
        }
    }

	/// <summary>
	/// The flag reads false while sbLevel.SetPause runs, and takes the requested value only
	/// afterwards.
	/// </summary>
	protected void SetPause(bool isPaused)
	{
		sbTutorial.isPaused = false;
		SingletonMonoBehaviour<sbLevel>.Instance.SetPause(isPaused);
		sbTutorial.isPaused = isPaused;
	}

	protected virtual void OnBubbleClicked(sbBubble bubble)
	{}
	
    protected virtual void OnEndOfTurn()
	{}
    
	protected virtual void OnPowerUpClicked(sbPowerUp powerUp)
	{}
    
    protected virtual void onAllMonstersDead()
    {}

    /// <summary>
    /// Fires for clicks on this object's collider, which SetText enables. A click ends the current
    /// step: the overlay is cleared, the timer restarts, the game resumes and the state moves on.
    /// </summary>
    protected virtual void OnClick()
	{		
		if (canClickAnywhere)
		{
			HideAll ();
			_startTime = Time.time;
			SetPause(false);
			++_state;
			
		}
    }
}
