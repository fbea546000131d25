/*
 * Draws a single gadget entry: its description, icon and state colouring. When the gadget is
 * enabled, the icon pulses between two colours. Load must run before the first FixedUpdate,
 * because FixedUpdate reads the gadget's state. Clicking buys or toggles the gadget in the same
 * way as the gadgets popup's main button.
 */
using UnityEngine;

public class sbPopupGadgetsButton : MonoBehaviour
{
	public UILabel			description;
	public UISprite			icon;
	public UISprite			gadgetBackground;

	public Color lockedColor;
	public Color enabledColor_1;
	public Color enabledColor_2;
	public Color disabledColor;

	private sbGadget			_gadget;
	
	private Color				_colorDifferenceToAddForEnabledAnimation;
	private Color				_tempColor;
	private float				_animationPosition;

	public sbGadget getGadgetData()
	{
		return _gadget;
	}
	
	public string getGadgetName()
	{
		return Localization.instance.Get("gadget_name_" + _gadget.type.ToString());
	}
	
	void Start()
	{
		// Each channel stores enabledColor_1 minus enabledColor_2, so the pulse can start from
		// colour 2 and add a fraction of this gap.
		_colorDifferenceToAddForEnabledAnimation.r = enabledColor_1.r - enabledColor_2.r;
		_colorDifferenceToAddForEnabledAnimation.g = enabledColor_1.g - enabledColor_2.g;
		_colorDifferenceToAddForEnabledAnimation.b = enabledColor_1.b - enabledColor_2.b;
		_colorDifferenceToAddForEnabledAnimation.a = enabledColor_1.a - enabledColor_2.a;
	}

	void FixedUpdate()
	{
		if(_gadget.state == sbGadget.State.enabled)
		{
			// The pulse maps sin into the range 0 to 1, so the icon moves between enabledColor_2
			// (pulse 0) and enabledColor_1 (pulse 1). Moving 6.5° per fixed step, one full cycle
			// takes 360/6.5 ≈ 55 steps, or about 1.1 s at a 0.02 s fixed step.
			float pulse = (1 + (float)System.Math.Sin(_animationPosition)) / 2;
			_tempColor.r = enabledColor_2.r + _colorDifferenceToAddForEnabledAnimation.r * pulse;
			_tempColor.g = enabledColor_2.g + _colorDifferenceToAddForEnabledAnimation.g * pulse;
			_tempColor.b = enabledColor_2.b + _colorDifferenceToAddForEnabledAnimation.b * pulse;
			_tempColor.a = enabledColor_2.a + _colorDifferenceToAddForEnabledAnimation.a * pulse;
			icon.color = _tempColor;

			_animationPosition += DegreeToRadian((6.5f));
		}
	}

	private float DegreeToRadian(float angle)
	{
	   return (float)System.Math.PI * angle / 180.0f;
	}

	public void Load(sbGadget gadget)
	{
		_gadget = gadget;

		description.text = Localization.instance.Get("gadget_desc_" + gadget.type.ToString());
		icon.spriteName = "gadget" + sbTools.Capitalize(gadget.type.ToString());
		icon.MakePixelPerfect();

		RefreshState();
	}

	public void RefreshState()
	{
		// The enabled case sets only alpha. Its colour comes from the pulse in FixedUpdate.
		switch(_gadget.state)
		{
			case sbGadget.State.locked:
				icon.color = lockedColor;
				icon.alpha = 1f;
				break;
			case sbGadget.State.enabled:
				icon.alpha = 1f;
				break;
			case sbGadget.State.disabled:
				icon.color = disabledColor;
				icon.alpha = 0.7f;
				break;
		}
	}

	/// <summary>
	/// Buying needs at least the gadget's cost in coins, and the cost is then taken away. With too
	/// few coins, the popup above is asked to close and the store opens. After purchase, clicks
	/// toggle the gadget between enabled and disabled.
	/// </summary>
	private void OnClickGadget()
	{
		if(_gadget.state == sbGadget.State.locked)
		{
			if(sbGameData.Instance.userCoins >= _gadget.cost)
			{
				sbTracking.SendGadgetsBuyEvent(_gadget.type.ToString());
				
				_gadget.SetState(sbGadget.State.enabled);
				
				sbGameData.Instance.UpdateCoins(-_gadget.cost);

				RefreshState();
			}
			else
			{
				this.SendMessageUpwards("OnClose");
				SingletonMonoBehaviour<sbMainController>.Instance.OpenStorePopup(null);
			}

		}
		else if(_gadget.state == sbGadget.State.enabled)
		{
			_gadget.SetState(sbGadget.State.disabled);

			RefreshState();
		}
		else if(_gadget.state == sbGadget.State.disabled)
		{
			_gadget.SetState(sbGadget.State.enabled);

			RefreshState();
		}
	}

}
