/*
 * Makes a grid cell whose obstacle acts on drops. Create builds the cell from XML attributes or
 * direct values and loads its prefab; the elementState number is appended to the prefab name for
 * flippable types. In the editor, Create also adds a box collider. Start reads the animator and
 * collider from the spawned child and sets up portals, detours and blinking walls. OnDropEnter
 * decides, using the drop's rounded z angle, whether the drop splashes, passes, or changes course.
 * FixedUpdate switches blinking walls on and off on a timer outside the editor.
 */
using UnityEngine;
using System.Xml;

[ExecuteInEditMode]
public class sbElement : sbCell
{
	public enum ElementType
	{
		elementBlock,
		elementBlockOneDir,
		elementBlinkingWall,
		elementDetour,
		elementChanger,
		elementBouncer,
		elementPortal
	}
	
	public GameObject element;
	public Animator animator;
	public ElementType elementType;
	public int elementState;
	public bool isPaused { get; set; }
	public bool isFlippable { 
		get { return elementType == ElementType.elementBlockOneDir || elementType == ElementType.elementBouncer || elementType == ElementType.elementChanger; }
	}
	private float _updateTimer;

	public static sbCell Create(GameObject parent, XmlAttributeCollection cellParams)
	{
		// Enum.Parse throws on an unknown type name, and int.Parse throws on a non-numeric state.
		ElementType elementType = (ElementType)System.Enum.Parse(typeof(ElementType), cellParams.GetNamedItem("elementType").Value);
		int elementState = int.Parse(cellParams.GetNamedItem("elementState").Value);
		return Create(parent, elementType, elementState);
	}

	public static sbCell Create(GameObject parent, ElementType elementType, int elementState)
	{
		sbElement cell = LoadPrefab<sbElement>(parent, Type.element);
		cell.elementType = elementType;
		cell.elementState = elementState;

		if (SingletonMonoBehaviour<sbLevel>.Instance != null && SingletonMonoBehaviour<sbLevel>.Instance.levelType == sbLevel.LevelType.editor)
		{
			cell.gameObject.AddComponent<BoxCollider>().size = new Vector3(sbLevel.cellSize, sbLevel.cellSize, 1);
		}
		string elementName = sbTools.Capitalize(elementType.ToString()) + (cell.isFlippable ? elementState.ToString() : string.Empty);
		cell.element = NGUITools.AddChild(cell.gameObject, (GameObject)Resources.Load("Game/" + elementName));
		return cell;
	}

	/// <summary>
	/// Clones an element with its type and state; any other cell type becomes a block with state 0.
	/// Position, name and id are copied.
	/// </summary>
	public static sbCell Clone(sbCell cell)
	{
		sbCell newCell = null;
		if (cell.type == Type.element)
		{
			newCell = Create(cell.transform.parent.gameObject, ((sbElement)cell).elementType, ((sbElement)cell).elementState); 
		}
		else
		{
			newCell = Create(cell.transform.parent.gameObject, ElementType.elementBlock, 0);
		}
		
		newCell.transform.localPosition = cell.transform.localPosition;
		newCell.name = cell.name;
		newCell.id = cell.id;
		return newCell;
	}

	void Start()
	{
		animator = element.GetComponent<Animator>();
		hitCollider = element.GetComponent<Collider2D>();

		switch (elementType)
		{
			case ElementType.elementPortal:
				element.GetComponent<sbElementPortal>().SetId(id, elementState);
				break;
			case ElementType.elementDetour:
				element.GetComponent<sbElementDetour>().SetArrow(elementState);
				break;
			case ElementType.elementBlinkingWall:
				animator.SetBool("isOn", true);
				// For blinking walls, elementState is the switching interval in seconds; the wall
				// starts in the on state.
				_updateTimer = elementState;
				break;
		}
	}
	
	public override void OnDropEnter(sbDrop drop)
	{
		switch (elementType)
		{
			
			case ElementType.elementBlock:
			{ 
				drop.Splash();
				break;
			}
			
			case ElementType.elementBlinkingWall:
			{
				if (animator.GetBool("isOn")) drop.Splash();
				else
				{
					// Retargeting from this cell's id, with the heading unchanged, sends the drop
					// on to the next cell past the wall.
					drop.SetPosition(id, drop.transform.localPosition);
					GameServiceManager.UpdateAchievement("blinker", 1);
				}
				break;
			}
			
			case ElementType.elementBlockOneDir:
			{
				// Example: in state 0, headings 0 and 180 give 0 and 180 and pass, while 90 gives
				// 90 and splashes. In state 1, heading 90 gives 180 and passes, while 0 gives 90
				// and splashes.
				if ((Mathf.RoundToInt(drop.transform.localEulerAngles.z) + (elementState * 90)) % 180 != 0) drop.Splash();
				else drop.SetPosition(id, drop.transform.localPosition);
				break;
			}
			
			case ElementType.elementDetour:
			{
				// Only axis-aligned drops are accepted; the drop is then relaunched from the
				// detour's centre with heading state*90.
				if (Mathf.RoundToInt(drop.transform.localEulerAngles.z) % 90 == 0)
				{
					drop.SetAngle(elementState * 90);
					drop.SetPosition(id, transform.localPosition);
					animator.SetTrigger("glow");
					GameServiceManager.UpdateAchievement("detour", 1);
				}
				else drop.Splash();
				break;
			}
			
			case ElementType.elementChanger:
			{
				if (Mathf.RoundToInt(drop.transform.localEulerAngles.z) % 90 == 0)
				{
					// Example: in state 0, heading 0 gives result 0 and turns -90 to 270, while
					// heading 90 gives result 90 and turns to 180. In state 1, heading 0 gives
					// result 90 and turns to 90.
					int result = (Mathf.RoundToInt(drop.transform.localEulerAngles.z) + (elementState * 90)) % 180;
					drop.RotateAngle(result < 1 ? -90 : 90);
					drop.SetPosition(id, transform.localPosition);
				}
				else drop.Splash();
				break;
			}
			
			case ElementType.elementBouncer:
			{
				// Reverses drops travelling along the axis that matches the state (vertical for
				// state 0, horizontal for state 1); drops on the other axis splash.
				if ((Mathf.RoundToInt(drop.transform.localEulerAngles.z) + (elementState * 90)) % 180 == 0)
				{
					drop.RotateAngle(180);
					drop.SetPosition(id, drop.transform.localPosition);
					animator.SetTrigger("bounce");
					NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Boards_Bounce"));
					GameServiceManager.UpdateAchievement("bouncer", 1);
				}
				else drop.Splash();
				break;
			}
			
			case ElementType.elementPortal:
			{
				// An id of 0 is treated as having no partner; otherwise the drop continues from
				// the partner portal, keeping its heading.
				if (element.GetComponent<sbElementPortal>().connectedPortalId != 0)
				{
					sbCell cell = SingletonMonoBehaviour<sbLevel>.Instance.cells[element.GetComponent<sbElementPortal>().connectedPortalId];
					drop.SetPosition(cell.id, cell.transform.localPosition);
					animator.SetTrigger("teleport");
					NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Boards_Teleport"));
					GameServiceManager.UpdateAchievement("portals", 1);
				}
				else drop.Splash();
				break;
			}

		}
	}
	
	void FixedUpdate()
	{
		// While paused, the blinking timer does not advance.
		if (!isPaused)
		{
			if (SingletonMonoBehaviour<sbLevel>.Instance.levelType != sbLevel.LevelType.editor)
			{
				if (elementType == ElementType.elementBlinkingWall)
				{
					_updateTimer -= Time.fixedDeltaTime;
					if (_updateTimer <= 0)
					{
						animator.SetBool("isOn", !animator.GetBool("isOn"));
						// The interval is added rather than reset, so an overshooting step does
						// not shift later toggles; with interval 2 and a timer of -0.02, the next
						// toggle comes after 1.98 seconds.
						_updateTimer += elementState;
					}
				}
			}
		}
	}
}
