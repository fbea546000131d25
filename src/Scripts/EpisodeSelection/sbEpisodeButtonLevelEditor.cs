/*
 * Reuses the episode button as the level-editor slot in the carousel. Clicks open the editor popup
 * only once the editor is unlocked. OnPurchase spends coins to unlock it, or opens the store when
 * the balance is too low.
 */
using UnityEngine;

public class sbEpisodeButtonLevelEditor : sbEpisodeButton
{
	public UILabel purchaseLabel;
	public SpriteRenderer backGround;
		
	public override void Refresh ()
	{
		// Ignores world unlock and completion, so the animator always stays in state 0.
		animator.SetInteger("state",0);
	}
	
	protected override void Start () 
	{
		base.Start();

		// While the editor is locked, the price panel (the label's parent) is shown with a coin
		// icon and the background is greyed; a successful OnPurchase reverses both.
		if (sbGameData.Instance.isEditorUnlocked == false)
		{
			purchaseLabel.text = sbGameData.editorPrice.ToString("N0");
			sbTools.AddCoinsIcon(purchaseLabel, UIWidget.Pivot.Center);
			purchaseLabel.transform.parent.gameObject.SetActive(true);
			backGround.color = Color.gray;
		}
	}

	public override void OnClick ()
	{
		if(sbMainController.Instance.isLoading == false)
		{
			if (sbGameData.Instance.isEditorUnlocked)
			{
				sbMainController.Instance.ShowLevelEditorPopup();
			}
			else
			{
				NGUITools.PlaySound( sbSoundManager.Instance.GetAudioClip("Select_Negative_voice"));
			}
		}
	}

	public void OnPurchase()
	{
		// A balance equal to the price is enough; only a strictly smaller balance opens the store.
		if(sbGameData.Instance.userCoins < sbGameData.editorPrice)
		{
			sbMainController.Instance.OpenStorePopup(null);
		}
		else
		{
			sbGameData.Instance.UpdateCoins(-sbGameData.editorPrice);
			sbGameData.Instance.isEditorUnlocked = true;
			purchaseLabel.transform.parent.gameObject.SetActive(false);
			backGround.color = Color.white;
		}
	}

	protected override void Update () 
	{
		// Alpha fading
		if(transform.position.x != _previousPosition)
		{
			// Text appear only when close to the center
			if(transform.position.x > -0.5f && transform.position.x < 0.5f)
			{
				// Uses the same fade as the base class, but the title comes from a fixed
				// localization key, and the token text and bulb are hidden.
				nameLabel.text = Localization.instance.Get("editor_title");
				tokensLabel.text = string.Empty;
				tokenLightBulb.gameObject.SetActive(false);
				
				float alphaTemp = 1024.0f*transform.position.x;
				nameLabel.alpha = 1.0f - k_OPTIMIZATION_ALPHA*alphaTemp*alphaTemp;
				tokensLabel.alpha = 1.0f - k_OPTIMIZATION_ALPHA*alphaTemp*alphaTemp;
				
				_previousPosition = transform.position.x;
			}
		}
	}
}
