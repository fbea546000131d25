/*
 * Shows every gadget as a button in a scrolling grid. The popup title and a single purchase or
 * toggle button follow whichever gadget is centred. Each frame, Update reads the centred gadget
 * and calls RefreshState, which redraws both the centred button and the purchase button from the
 * gadget's state. Clicking moves the gadget from locked to enabled, by paying coins, and then
 * toggles it between enabled and disabled.
 */
using UnityEngine;

public class sbPopupGadgets : sbPopup
{
	public UICenterOnChild			centerOnChild;
	public UIGrid					gadgetsGrid;

	public GameObject				arrowRight;
	public GameObject				arrowLeft;

	public UILabel					purchaseButtonLabel;
	public UISprite					purchaseButton;

	public Color					selectButtonEnabledTint;
	public Color					selectButtonDisabledTint;

	private GameObject				_centeredObject		= null;
	private sbGadget				_currentGadgetData	= null;
		


	protected override void Start()
	{
		base.Start();

		_title.text = string.Empty;

		GameObject gadgetButton = Resources.Load("Popups/PopupGadgetsButton") as GameObject;
		
		// One button is added for each entry in the shared gadget table. The buttons appear in the
		// order the table's values enumerate.
		foreach(sbGadget gadget in sbGadget.gadgets.Values)
		{
			NGUITools.AddChild(gadgetsGrid.gameObject, gadgetButton).GetComponent<sbPopupGadgetsButton>().Load(gadget);
		}

		gadgetsGrid.Reposition();
		centerOnChild.Recenter();


		sbTracking.SendGadgetsPopupOpenedEvent();
	}
	
	private void Update()
	{
		// Sync our _title.text with the centered object's name
		if (centerOnChild.centeredObject != null)
		{
			GameObject centeredObj = centerOnChild.centeredObject;
			
			if (centeredObj.GetComponent("sbPopupGadgetsButton") as sbPopupGadgetsButton != null)
			{
				// _currentGadgetData changes only when a new child becomes centred, and the
				// purchase button is shown at that point. Until a gadget has been centred the
				// field stays null, and nothing below runs.
				if (centerOnChild.centeredObject != _centeredObject)
				{
					sbPopupGadgetsButton data = centeredObj.GetComponent("sbPopupGadgetsButton") as sbPopupGadgetsButton;

					_title.text = data.getGadgetName();
					_centeredObject = centerOnChild.centeredObject;
					_currentGadgetData = data.getGadgetData();

					purchaseButton.gameObject.SetActive(true);
				}

				// This runs every frame, so a state change made by another script shows up on the
				// next frame.
				RefreshState(_currentGadgetData);
			}
		}
	}

	private void RefreshState(sbGadget gadgetData)
	{
		if (centerOnChild.centeredObject != null)
		{
			GameObject centeredObj = centerOnChild.centeredObject;
			
			if (centeredObj.GetComponent("sbPopupGadgetsButton") as sbPopupGadgetsButton != null)
			{
				sbPopupGadgetsButton data = centeredObj.GetComponent("sbPopupGadgetsButton") as sbPopupGadgetsButton;
				data.RefreshState();
			}
		}

		// Only the three listed states change the purchase button. Any other state leaves it as it
		// was.
		if(gadgetData.state == sbGadget.State.locked)
		{
			sbTools.RemoveCoinsIcon(purchaseButtonLabel);

			purchaseButton.spriteName = "popUpButtonRound";
			// The cost is formatted with group separators, so 1500 shows as "1,500" under an
			// English culture. The coins icon is added only in this locked case.
			purchaseButtonLabel.text = gadgetData.cost.ToString("N0");
			purchaseButton.color = selectButtonEnabledTint;

			sbTools.AddCoinsIcon(purchaseButtonLabel);
		}
		else if(gadgetData.state == sbGadget.State.enabled)
		{
			sbTools.RemoveCoinsIcon(purchaseButtonLabel);

			purchaseButton.spriteName = "popUpButtonRound";
			purchaseButtonLabel.text = Localization.instance.Get("gadget_active");
			purchaseButton.color = selectButtonEnabledTint;
		}
		else if(gadgetData.state == sbGadget.State.disabled)
		{
			sbTools.RemoveCoinsIcon(purchaseButtonLabel);

			purchaseButton.spriteName = "popUpButtonRound";
			purchaseButtonLabel.text = Localization.instance.Get("gadget_disabled");
			purchaseButton.color = selectButtonDisabledTint;
		}
	}

	/// <summary>
	/// The buy path charges the cost only when the player has at least that many coins. Otherwise
	/// the popup asks its parents to close and opens the store. Once a gadget is enabled or
	/// disabled, clicking flips between those two states at no cost.
	/// </summary>
	private void OnCurrentGadgetClicked()
	{
		if(_currentGadgetData.state == sbGadget.State.locked)
		{
			if(sbGameData.Instance.userCoins >= _currentGadgetData.cost)
			{
				sbTracking.SendGadgetsBuyEvent(_currentGadgetData.type.ToString());

				_currentGadgetData.SetState(sbGadget.State.enabled);

				// The cost is taken off as a negative coin update after the state has been set to
				// enabled.
				sbGameData.Instance.UpdateCoins(-_currentGadgetData.cost);

				RefreshState(_currentGadgetData);
			}
			else
			{
				this.SendMessageUpwards("OnClose");
				SingletonMonoBehaviour<sbMainController>.Instance.OpenStorePopup(null);
			}
		}
		else if(_currentGadgetData.state == sbGadget.State.enabled)
		{
			_currentGadgetData.SetState(sbGadget.State.disabled);

			RefreshState(_currentGadgetData);
		}
		else if(_currentGadgetData.state == sbGadget.State.disabled)
		{
			_currentGadgetData.SetState(sbGadget.State.enabled);

			RefreshState(_currentGadgetData);
		}
	}
}
