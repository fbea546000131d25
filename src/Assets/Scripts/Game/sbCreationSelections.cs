/*
 * Builds and styles the buttons of a creation menu. sbCreationType objects are the top-level
 * category buttons. On construction, each category other than builder scans its "Selections" child
 * for objects named "SelectionItem<number>" and adds one sbCreationSelection per match to the
 * shared static list for that category. Both classes find their frame, icon and button through
 * fixed child names, then style them with colours and sprites held by the sbCreationManager
 * singleton, so that manager must exist before either constructor runs. CleanUp clears the
 * category slots and replaces the three lists; without it, constructing a category again appends
 * to the old lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class sbCreationSelection
{
	/// <summary>
	/// These lists are filled only by sbCreationType.Initialize and replaced only by CleanUp, so
	/// entries accumulate until CleanUp runs.
	/// </summary>
	public static List<sbCreationSelection> bubbleSelections = new List<sbCreationSelection>();
	public static List<sbCreationSelection> elementSelections = new List<sbCreationSelection>();
	public static List<sbCreationSelection> parameterSelections = new List<sbCreationSelection>();
	
	public sbCreationType.Type type { get; private set; }
	/// <summary>
	/// Number taken from the object name's suffix, or 0 when the suffix is not an integer.
	/// </summary>
	public int id { get; private set; }
	public GameObject obj { get; private set; }
	public UI2DSprite frame { get; private set; }
	public UI2DSprite icon { get; private set; }
	public ImageButton imageButton { get; private set; }
	public bool isEnabled { get; private set; }
	public bool isSelected { get; private set; }

	public sbCreationSelection(sbCreationType.Type type, int id, Transform t)
	{
		this.type = type;
		this.id = id;
		obj = t.gameObject;
		
		// GetReferences must run first, because SetEnabled and SetSelected dereference frame, icon
		// and imageButton.
		GetReferences(t);
		SetEnabled(true);
		SetSelected(false);
	}

	protected virtual void GetReferences(Transform t)
	{
		// The selection object must have direct children named Frame and Icon, with the
		// ImageButton on the object itself.
		frame = t.FindChild("Frame").GetComponent<UI2DSprite>();
		icon = t.FindChild("Icon").GetComponent<UI2DSprite>();
		imageButton = obj.GetComponent<ImageButton>();
	}
	
	public static void CleanUp()
	{
		elementSelections = new List<sbCreationSelection>();
		bubbleSelections = new List<sbCreationSelection>();
		parameterSelections = new List<sbCreationSelection>();
	}

	public void SetIconAsset(Sprite asset)
	{
		icon.sprite2D = asset;
		icon.MakePixelPerfect();
		// Parameter selections are drawn at 80% scale, applied after the pixel-perfect resize.
		if (type == sbCreationType.Type.parameter) icon.transform.localScale = new Vector3(0.8f, 0.8f, 1);
	}
	
	private void SetButtonAsset()
	{
		// The frame sprite follows only isSelected; the enabled state changes colour, not sprite.
		frame.sprite2D = isSelected ? 
			SingletonMonoBehaviour<sbCreationManager>.Instance.buttonAssets[(int)sbCreationManager.ButtonAsset.selected] : 
			SingletonMonoBehaviour<sbCreationManager>.Instance.buttonAssets[(int)sbCreationManager.ButtonAsset.unselected];
		frame.MakePixelPerfect();
		if (type == sbCreationType.Type.parameter) frame.transform.localScale = new Vector3(0.8f, 0.8f, 1);
	}

	public virtual void SetEnabled(bool isEnabled)
	{
		this.isEnabled = isEnabled;
		imageButton.isDisabled = !isEnabled;
		SetButtonAsset();
		frame.color = isEnabled ? SingletonMonoBehaviour<sbCreationManager>.Instance.enabledColor : SingletonMonoBehaviour<sbCreationManager>.Instance.disabledColor;
		icon.color = isEnabled ? SingletonMonoBehaviour<sbCreationManager>.Instance.enabledColor : SingletonMonoBehaviour<sbCreationManager>.Instance.disabledColor;
	}
	
	public virtual void SetSelected(bool isSelected)
	{
		this.isSelected = isSelected;
		SetButtonAsset();
		// Leaves the icon colour alone; a disabled frame is re-tinted with disabledColor after the
		// sprite swap so it still looks disabled.
		frame.color = isEnabled ? frame.color : SingletonMonoBehaviour<sbCreationManager>.Instance.disabledColor;
	}

	public void SetVisible(bool isVisible)
	{
		obj.SetActive(isVisible);
	}
}

public class sbCreationType
{
	public enum Type
	{
		builder,
		bubble,
		element,
		parameter
	}
	
	public Type type { get; private set; }
	public GameObject obj { get; private set; }
	public UI2DSprite frame { get; private set; }
	public UI2DSprite icon { get; private set; }
	public GameObject selections { get; private set; }
	public ImageButton imageButton { get; private set; }
	public bool isEnabled { get; private set; }
	public bool isSelected { get; private set; }
	public bool isHighlighted { get; private set; }
	
	/// <summary>
	/// One shared slot per category, assigned outside this class and nulled by CleanUp.
	/// </summary>
	public static sbCreationType builder;
	public static sbCreationType bubble;
	public static sbCreationType element;
	public static sbCreationType parameter;
	
	public sbCreationType(Type type, Transform t)
	{
		this.type = type;
		obj = t.gameObject;
		
		// Order matters: GetReferences sets selections, which Initialize scans, and
		// SetSelected(false) then hides that container.
		GetReferences(t);
		Initialize();
		SetEnabled(true);
		SetSelected(false);
	}

	private void Initialize()
	{
		// The list stays null for builder, so a builder category creates no selection items.
		List<sbCreationSelection> list = null;
		switch (type)
		{
			case Type.bubble :
				list = sbCreationSelection.bubbleSelections;
				break;
			case Type.element :
				list = sbCreationSelection.elementSelections;
				break;
			case Type.parameter :
				list = sbCreationSelection.parameterSelections;
				break;
		}
		if (list != null)
		{
			// GetComponentsInChildren also returns nested descendants, so a matching name at any
			// depth below Selections becomes an item.
			Transform[] children = selections.GetComponentsInChildren<Transform>();
			for (int i = 0; i < children.Length; i++)
			{
				string temp = "SelectionItem";
				if (children[i].name.StartsWith(temp))
				{
					int id = 0;
					// Example: "SelectionItem12" minus its 13-character prefix leaves "12", giving
					// id 12; for "SelectionItemA", TryParse fails and id stays 0.
					int.TryParse(children[i].name.Remove(0, temp.Length), out id);
					list.Add(new sbCreationSelection(type, id, children[i]));
				}
			}
		}
	}
	
	public static void CleanUp()
	{
		builder = null;
		bubble = null;
		element = null;
		parameter = null;
		
		sbCreationSelection.CleanUp();
	}

	protected virtual void GetReferences(Transform t)
	{
		frame = t.FindChild("Frame").GetComponent<UI2DSprite>();
		// Here Icon is nested under Frame, while in sbCreationSelection it sits beside Frame; the
		// ImageButton may be on any descendant.
		icon = frame.gameObject.transform.FindChild("Icon").GetComponent<UI2DSprite>();
		selections = t.FindChild("Selections").gameObject;
		imageButton = obj.GetComponentInChildren<ImageButton>();
	}

	public virtual void SetEnabled(bool isEnabled)
	{
		this.isEnabled = isEnabled;
		imageButton.isDisabled = !isEnabled;
		frame.color = isEnabled ? SingletonMonoBehaviour<sbCreationManager>.Instance.enabledColor : SingletonMonoBehaviour<sbCreationManager>.Instance.disabledColor;
		icon.color = isEnabled ? SingletonMonoBehaviour<sbCreationManager>.Instance.enabledColor : SingletonMonoBehaviour<sbCreationManager>.Instance.disabledColor;
	}
	
	private void SetButtonAsset()
	{
		frame.sprite2D = isSelected ? 
			SingletonMonoBehaviour<sbCreationManager>.Instance.buttonAssets[(int)sbCreationManager.ButtonAsset.selected] : 
			SingletonMonoBehaviour<sbCreationManager>.Instance.buttonAssets[(int)sbCreationManager.ButtonAsset.unselected];
		frame.MakePixelPerfect();
		// The 0.8 scale is applied to every frame that reaches this method.
		frame.transform.localScale = new Vector3(0.8f, 0.8f, 1);
	}

	public virtual void SetSelected(bool isSelected)
	{
		this.isSelected = isSelected;
		// Selecting a category also highlights it and shows its selection items; deselecting hides
		// them.
		SetHighlighted(isSelected);
		selections.SetActive(isSelected);
	}
	
	public virtual void SetHighlighted(bool isHighlighted)
	{
		this.isHighlighted = isHighlighted;
		// Only builder swaps its frame sprite, and SetButtonAsset picks that sprite from
		// isSelected, not isHighlighted.
		if (type == Type.builder) SetButtonAsset();
		frame.color = isEnabled ? frame.color : SingletonMonoBehaviour<sbCreationManager>.Instance.disabledColor;
	}

	public void SetVisible(bool isVisible)
	{
		obj.SetActive(isVisible);
	}
}
