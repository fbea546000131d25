/*
 * Drives one world button in the episode carousel. Refresh maps the game data's unlock and
 * completion checks onto the animator's integer "state" (0, 1 or 2). While this button sits near
 * the screen centre, Update writes its name and token count into labels that every button shares.
 * OnClick either opens level selection or starts the world's first level at once.
 */
using UnityEngine;

public class sbEpisodeButton : MonoBehaviour
{
	#region Variables

	public Animator animator;

	public UIScrollView draggablePanel;
	public UILabel nameLabel;
	public UILabel tokensLabel;
	public UISprite lightBulb;
	public UISprite tokenLightBulb;


	public int worldId;
	public int nbOfLevels;
	public string worldName;

	/// <summary>
	/// Scales the squared fade: with alphaTemp = 1024·x, alpha = 1 − 0.000025·alphaTemp², so x =
	/// 0.1 gives about 0.74, and the value reaches zero near x = ±0.195.
	/// </summary>
	protected const float k_OPTIMIZATION_ALPHA = 0.000025f;
	
	protected bool		_isUnlocked;
	private bool		_isLaunchingWorld;
	/// <summary>
	/// -2 lies outside the −0.5..0.5 window, so the first frame inside the window always redraws
	/// the labels.
	/// </summary>
	protected float		_previousPosition = -2.0f;									//To avoid superfluous alpha changing
	private Vector3		_scaleIncrement = new Vector3(0.05f,0.05f,0f);
	/// <summary>
	/// Growth stops once x or y reaches 1.75; starting from a scale of 1 at 0.05 per fixed step,
	/// that takes about 15 steps.
	/// </summary>
	private float		_scaleLimit = 1.75f;

	#endregion

	#region Public methods
	
	protected virtual void Start () 
	{
		animator.SetTrigger("init");
	}

	/// <summary>
	/// The menu calls this after filling in worldId. Resetting the position sentinel makes the next
	/// Update redraw the shared labels.
	/// </summary>
	public virtual void Refresh ()
	{
		_isUnlocked = sbGameData.Instance.IsWorldUnlocked (worldId);
		
		_previousPosition = -2.0f;
		
		if(_isUnlocked)
		{
			// State 2 when the world is complete, 1 when it is only unlocked, and 0 otherwise.
			animator.SetInteger("state",sbGameData.Instance.IsWorldComplete(worldId)?2:1);
		}
		else
		{
			animator.SetInteger("state",0);
		}
	}

	public virtual void OnClick ()
	{
		if(sbMainController.Instance.isLoading == false)
		{
			if(_isUnlocked)
			{
				NGUITools.PlaySound( sbSoundManager.Instance.GetAudioClip("Select_Positive_voice"));
				
				sbGameData.Instance.currentWorldId = worldId;

				// Only ids above 0 go through level selection; world 0, and any negative id,
				// starts level index 0 directly.
				if (worldId > 0)
				{
					// Turns on the zoom in FixedUpdate while the level selection menu loads.
					_isLaunchingWorld = true;

					sbMainController.Instance.LoadMenu("MenuLevelSelection", true);
				}
				else
				{
					// skip level selection
					sbGameData.Instance.currentLevelId = 0;
					sbGameData.Instance.currentLevelName = "1";
					sbMainController.Instance.LoadLevel();
					sbTracking.SendLevelStartEvent();
				}
			}
			else
			{
				NGUITools.PlaySound( sbSoundManager.Instance.GetAudioClip("Select_Negative_voice"));
			}
		}
	}
	#endregion
	
	#region Private methods
	
	void OnDrag(Vector2 delta)
	{
		// Forwarding lets the carousel scroll when a drag starts on this button.
		draggablePanel.Drag();
	}
	
	void OnPress(bool isDown)
	{
		draggablePanel.Press(isDown);
	}
	
	protected virtual void Update () 
	{
		// Alpha fading
		if(transform.position.x != _previousPosition)
		{
			// Text appear only when close to the center
			if(transform.position.x > -0.5f && transform.position.x < 0.5f)
			{
				nameLabel.text = worldName;
				// Two tokens per level, so a 10-level world holding 7 tokens reads "7/20".
				tokensLabel.text = sbGameData.Instance.GetWorldTokens(worldId) + "/" + (2*nbOfLevels);
				tokensLabel.gameObject.SetActive(sbGameData.Instance.IsWorldUnlocked(worldId));
				tokenLightBulb.gameObject.SetActive(true);
				
				float alphaTemp = 1024.0f*transform.position.x;
				nameLabel.alpha = 1.0f - k_OPTIMIZATION_ALPHA*alphaTemp*alphaTemp;
				tokensLabel.alpha = 1.0f - k_OPTIMIZATION_ALPHA*alphaTemp*alphaTemp;
				
				// Stored only inside the window, so an off-centre button keeps re-testing every
				// frame but writes nothing.
				_previousPosition = transform.position.x;
			}
		}
	}

	void FixedUpdate()
	{
		if(_isLaunchingWorld && transform.localScale.x < _scaleLimit && transform.localScale.y < _scaleLimit)
		{
			Vector3 newScale = transform.localScale + _scaleIncrement;
			transform.localScale = newScale;
		}
	}
	#endregion
}
