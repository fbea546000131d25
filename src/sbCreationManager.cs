/*
 * Runs the level editor's palette. On enable, the builder, bubble, element and parameter panels
 * are wrapped as sbCreationType objects, and button handlers record the choice as three 1-based
 * integers (category, item, parameter), with 0 meaning none. When the level reports a clicked
 * cell, HandleClickedCell turns that choice into a cell type, clones a replacement at the same id,
 * swaps it into the level's cell array and marks the level dirty for the saver. After each item
 * choice, parameter slots and their icons are recomputed from the enum that lists that item's
 * options. Icons come from flat sprite lists at offsets derived from those enum sizes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class sbCreationManager : SingletonMonoBehaviour<sbCreationManager>
{
    /// <summary>
    /// Enum values start at 1 so they line up with the numbers parsed from "SelectionItem&lt;n&gt;"
    /// names and leave 0 free to mean no selection.
    /// </summary>
    public enum SelectionCategory
    {
        builder = 1,
        bubble = 2,
        element = 3
    }

    public enum SelectionBuilder
    {
        delete = 1,
    }

    public enum SelectionBubble
    {
        normalBubble = 1,
        doubleBubble = 2,
        multiBubble = 3,
        armorBubble = 4
    }

    public enum SelectionParameterBase
    {
        basic = 1
    }

    public enum SelectionParameterBubble
    {
        tiny = 1,
        small = 2,
        mid = 3,
        big = 4
    }

    public enum SelectionParameterColor
    {
        white = 1,
        red = 2,
        green = 3,
        blue = 4,
        orange = 5
    }

    /// <summary>
    /// Value order matters: GetCurrentElementIndexInAssetList walks these values in order to find
    /// each element's group in elementAssets.
    /// </summary>
    public enum SelectionElement
    {
        block = 1,
        blockOneDir = 2,
        blinkingWall = 3,
        detour = 4,
        changer = 5,
        bouncer = 6,
        portal = 7
    }

    public enum SelectionParameterDirection
    {
        down = 1,
        right = 2,
        up = 3,
        left = 4
    }

    public enum SelectionParameterOrientation
    {
        vertical = 1,
        horizontal = 2
    }

    public enum SelectionParameterTime
    {
        one = 1,
        two = 2,
        three = 3,
        four = 4,
        five = 5
    }

    public event Action<sbCreationType> onCreationTypeClickEvent = null;

    /// <summary>
    /// Flat sprite lists: bubbleAssets holds one group of size icons per bubble item and
    /// elementAssets one group per element item, each group as long as the item's parameter enum.
    /// </summary>
    public List<Sprite> bubbleAssets = new List<Sprite>();
    public List<Sprite> elementAssets = new List<Sprite>();
    public List<Sprite> builderAssets = new List<Sprite>();
    public List<Sprite> bubbleIcons = new List<Sprite>();
    public List<Sprite> numberIcons = new List<Sprite>();

    public enum ButtonAsset { unselected, selected }
    public List<Sprite> buttonAssets = new List<Sprite>();

    public Color enabledColor;
    public Color disabledColor;
    public Color selectedColor;

    public UI2DSprite backdrop;

    /// <summary>
    /// Current palette choice. If any of the three is 0 the choice is incomplete, and
    /// HandleClickedCell ignores clicks unless builder mode is on.
    /// </summary>
    private int selectedCategory = 0;
    private int selectedItem = 0;
    private int selectedParameter = 0;

    /// <summary>
    /// Set when a cell is replaced; the saver writes the level only while this is true.
    /// </summary>
    private bool isDirty = false;

    // Awaking
    void Awake()
    {
    }
    void OnEnable()
    {
        // Each panel is found by child name under this object. Level events are hooked here and
        // unhooked in OnDisable, so sbLevel.Instance must exist whenever this component is enabled
        // or disabled.
        sbCreationType.builder = new sbCreationType(sbCreationType.Type.builder, transform.FindChild("Builder"));
        sbCreationType.bubble = new sbCreationType(sbCreationType.Type.bubble, transform.FindChild("Bubble"));
        sbCreationType.element = new sbCreationType(sbCreationType.Type.element, transform.FindChild("Element"));
        sbCreationType.parameter = new sbCreationType(sbCreationType.Type.parameter, transform.FindChild("Parameter"));
        sbLevel.Instance.loadLevelEvent += Initialize;
        sbLevel.Instance.onCellClickedEvent += HandleClickedCell;
        sbLevel.Instance.onEndOfTurnEvent += OnEndOfTurn;
    }

    void OnDisable()
    {
        sbLevel.Instance.loadLevelEvent -= Initialize;
        sbLevel.Instance.onCellClickedEvent -= HandleClickedCell;
        sbLevel.Instance.onEndOfTurnEvent -= OnEndOfTurn;
        sbCreationType.CleanUp();
    }

    /// <summary>
    /// Runs on each level load. With no category, SetParameterSelectionCount sees zero options,
    /// disables every parameter slot with an id above zero and forces selectedParameter to 1, and
    /// every slot icon falls back to builderAssets[0].
    /// </summary>
    public void Initialize()
    {
        this.isDirty = false;
        this.backdrop.gameObject.SetActive(false);
        this.selectedCategory = 0;
        this.selectedItem = 0;
        this.selectedParameter = 0;

        sbCreationType.builder.SetEnabled(true);
        sbCreationType.builder.SetSelected(false);
        sbCreationType.bubble.SetEnabled(true);
        sbCreationType.bubble.SetSelected(false);
        sbCreationType.element.SetEnabled(true);
        sbCreationType.element.SetSelected(false);
        sbCreationType.parameter.SetEnabled(true);
        sbCreationType.parameter.SetSelected(true);
        this.SetParameterSelectionCount();
        this.UpdateParameterIcons();
    }

    /// <summary>
    /// Builder mode: while it is selected, GetSelectedCellType returns empty, so clicked cells are
    /// cleared, and HandleClickedCell skips the full-selection check.
    /// </summary>
    public void OnBuilder()
    {
        sbCreationType.builder.SetSelected(true);
        this.UnselectSelection(sbCreationSelection.parameterSelections);
        this.backdrop.gameObject.SetActive(false);
        sbCreationType.bubble.SetSelected(false);
        sbCreationType.element.SetSelected(false);
    }

    /// <summary>
    /// Toggles the bubble panel open or shut and shows the backdrop.
    /// </summary>
    public void OnBubble()
    {
        bool selected = sbCreationType.bubble.isSelected;
        sbCreationType.bubble.SetSelected(!selected);
        sbCreationType.builder.SetSelected(false);
        sbCreationType.element.SetSelected(false);
        this.SetParameterSelectionCount();
        this.backdrop.gameObject.SetActive(true);
    }

    public void OnBubbleSelection(GameObject bubbleClicked)
    {
        int id = this.GetSelectionId(bubbleClicked.name);
        // Only items whose grandparent is the bubble panel count; clicks from other panels are
        // ignored.
        if (bubbleClicked.transform.parent.transform.parent.gameObject != sbCreationType.bubble.obj)
            return;
        if (id != 0)
        {
            sbCreationType.parameter.SetEnabled(true);
            sbCreationType.parameter.SetSelected(true);
            this.selectedCategory = (int)SelectionCategory.bubble;
            this.selectedItem = id;
            System.Type enumType = this.GetEnumTypeOfParameterSelection();
            int enumCount = enumType == null ? 0 : Enum.GetNames(enumType).Length;
            // Starts at the last option, the largest of the four bubble sizes (4).
            this.selectedParameter = enumCount;
            this.SelectSelection(sbCreationSelection.bubbleSelections, id);
            this.UnselectSelection(sbCreationSelection.elementSelections);
            this.SetParameterSelectionCount();
            this.UpdateParameterIcons();
        }
        this.backdrop.gameObject.SetActive(false);
        sbCreationType.builder.SetSelected(false);
        sbCreationType.bubble.SetSelected(false);
        // Closes the panel but keeps its button highlighted to show the active category.
        sbCreationType.bubble.SetHighlighted(true);
    }

    public void OnBubbleHovered(GameObject bubbleClicked)
    {
        int id = this.GetSelectionId(bubbleClicked.name);
        // Hovering an item outside the bubble panel clears the hover highlight; inside it, the
        // hovered item becomes the only one selected.
        if (bubbleClicked.transform.parent.transform.parent.gameObject != sbCreationType.bubble.obj)
            this.UnselectSelection(sbCreationSelection.bubbleSelections);
        else
            this.SelectSelection(sbCreationSelection.bubbleSelections, id);
    }

    public void OnElement()
    {
        bool selected = sbCreationType.element.isSelected;
        sbCreationType.element.SetSelected(!selected);
        sbCreationType.bubble.SetSelected(false);
        sbCreationType.builder.SetSelected(false);
        this.SetParameterSelectionCount();
        this.backdrop.gameObject.SetActive(true);
    }

    public void OnElementSelection(GameObject elementClicked)
    {
        int id = this.GetSelectionId(elementClicked.name);
        if (elementClicked.transform.parent.transform.parent.gameObject != sbCreationType.element.obj)
            return;
        if (id != 0)
        {
            sbCreationType.parameter.SetEnabled(true);
            sbCreationType.parameter.SetSelected(true);
            this.selectedCategory = (int)SelectionCategory.element;
            this.selectedItem = id;
            // Starts at the first option, value 1, whatever the element's parameter enum is.
            this.selectedParameter = (int)SelectionParameterTime.one;
            this.SelectSelection(sbCreationSelection.elementSelections, id);
            this.UnselectSelection(sbCreationSelection.bubbleSelections);
            this.SetParameterSelectionCount();
            this.UpdateParameterIcons();
        }
        this.backdrop.gameObject.SetActive(false);
        sbCreationType.builder.SetSelected(false);
        sbCreationType.element.SetSelected(false);
        sbCreationType.element.SetHighlighted(true);
    }

    public void OnElementHovered(GameObject elementClicked)
    {
        int id = this.GetSelectionId(elementClicked.name);
        if (elementClicked.transform.parent.transform.parent.gameObject != sbCreationType.element.obj)
            this.UnselectSelection(sbCreationSelection.elementSelections);
        else
            this.SelectSelection(sbCreationSelection.elementSelections, id);
    }

    public void OnParameterSelection(GameObject parameterClicked)
    {
        int id = this.GetSelectionId(parameterClicked.name);
        if (parameterClicked.transform.parent.transform.parent.gameObject != sbCreationType.parameter.obj)
            return;
        // A new non-zero id replaces the parameter. In builder mode even the same id is accepted,
        // and this also leaves builder mode.
        if ((id != this.selectedParameter && id != 0) || sbCreationType.builder.isSelected)
        {
            this.selectedParameter = id;
            this.SelectSelection(sbCreationSelection.parameterSelections, id);
            sbCreationType.builder.SetSelected(false);
        }
        this.backdrop.gameObject.SetActive(false);
        sbCreationType.bubble.SetSelected(false);
        sbCreationType.element.SetSelected(false);
    }

    void HandleClickedCell(sbCell clickedCell)
    {
        // Outside builder mode, a category, an item and a parameter must all be chosen.
        if ((this.selectedCategory == 0 || this.selectedItem == 0 || this.selectedParameter == 0)
            && !sbCreationType.builder.isSelected)
            return;

        // The outermost ring of cells can never be edited.
        if (this.IsAbsoluteBoundary(clickedCell))
            return;

        this.backdrop.gameObject.SetActive(false);
        sbCreationType.bubble.SetSelected(false);
        sbCreationType.element.SetSelected(false);

        sbCell.Type type = clickedCell.type;
        // Builder mode yields empty and the block element yields boundary; with the check below,
        // builder mode is the only way to change a boundary cell.
        sbCell.Type newType = this.GetSelectedCellType();
        // Prevent shrinking grid
        if (type == sbCell.Type.boundary && newType != sbCell.Type.empty)
            return;

        sbCell cloned = null;
        switch (newType)
        {
            case sbCell.Type.bubble:
                // The bubble size is the parameter itself, 1 to 4.
                cloned = sbBubbleEditor.Clone(clickedCell);
                (cloned as sbBubbleEditor).bubbleType = this.GetSelectedBubbleType();
                (cloned as sbBubbleEditor).bubbleSize = this.selectedParameter;
                (cloned as sbBubbleEditor).UpdateSprite();
                break;
            case sbCell.Type.element:
                sbElement tmp = sbElement.Clone(clickedCell) as sbElement;
                tmp.elementType = this.GetSelectedElementType();
                // Element state is the 0-based parameter, except that blinking walls keep it
                // 1-based: a detour set to right (2) stores 1, and a blinking wall set to three
                // stores 3.
                tmp.elementState = this.selectedParameter - (tmp.elementType == sbElement.ElementType.elementBlinkingWall ? 0 : 1);
                // A second clone is built from the configured temporary cell, which is then
                // destroyed.
                cloned = sbElement.Clone(tmp);
                GameObject.Destroy(tmp.gameObject);
                break;
            default:
                // Covers empty from builder mode and boundary from the block element.
                cloned = sbCell.Clone(clickedCell, newType);
                cloned.type = newType;
                break;
        }

        // The clone already carries the old cell's id, so it takes that slot in the level's cell
        // array.
        GameObject.Destroy(clickedCell.gameObject);
        clickedCell = cloned;
        sbLevel.Instance.cells[clickedCell.id] = clickedCell;

        this.isDirty = true;
        // Boundaries are refreshed only when a boundary is added or removed.
        if (newType == sbCell.Type.boundary || type == sbCell.Type.boundary)
            sbLevel.Instance.UpdateBoundaries();
    }

    void OnEndOfTurn()
    {

    }

    /// <summary>
    /// Ids run row by row over the grid plus one border cell on every side. For a 5x4 grid, xTotal
    /// is 7 and yTotal is 6: ids 0-6 are top, multiples of 7 are left, ids ending a row (6, 13,
    /// 20...) are right, and ids 35 and up are bottom.
    /// </summary>
    private bool IsAbsoluteBoundary(sbCell targetCell)
    {
        bool isAbsoluteBoundary = false;
        int xTotal = (int)sbLevel.Instance.gridSize.x + 2;
        int yTotal = (int)sbLevel.Instance.gridSize.y + 2;

        bool top = targetCell.id < xTotal;
        bool left = (targetCell.id % xTotal) == 0;
        bool bottom = targetCell.id >= (xTotal * (yTotal - 1));
        bool right = (targetCell.id % xTotal) == (xTotal - 1);

        if (top || left || bottom || right)
            isAbsoluteBoundary = true;

        return isAbsoluteBoundary;
    }

    // Combien de custom value chaces element a pour coustumiser
    private void SetParameterSelectionCount()
    {
        // No category gives no enum and so zero options. Slots with ids above the count are
        // disabled, and a count of 0 or 1 forces parameter 1, so a block, with its single option,
        // needs no parameter click.
        Type enumType = this.GetEnumTypeOfParameterSelection();
        int enumCount = enumType == null ? 0 : Enum.GetNames(enumType).Length;
        this.EnableSelection(sbCreationSelection.parameterSelections, enumCount);
        if (enumCount <= 1)
        {
            this.selectedParameter = 1;
        }
        this.SelectSelection(sbCreationSelection.parameterSelections, this.selectedParameter);
    }

    private sbCell.Type GetSelectedCellType()
    {
        // Builder mode always yields empty; the block element is placed as a boundary cell rather
        // than an element.
        sbCell.Type type = sbCell.Type.empty;
        if (!sbCreationType.builder.isSelected)
        {
            switch (selectedCategory)
            {
                case (int)SelectionCategory.bubble:
                    type = sbCell.Type.bubble;
                    break;
                case (int)SelectionCategory.element:
                    if (selectedItem == (int)SelectionElement.block)
                        type = sbCell.Type.boundary;
                    else
                        type = sbCell.Type.element;
                    break;
                default:
                    type = sbCell.Type.empty;
                    break;
            }
        }
        return type;
    }

    private sbBubble.BubbleType GetSelectedBubbleType()
    {
        // Unknown items fall back to a normal bubble.
        sbBubble.BubbleType type = sbBubble.BubbleType.bubbleNormal;
        switch (selectedItem)
        {
            case (int)SelectionBubble.normalBubble:
                type = sbBubble.BubbleType.bubbleNormal;
                break;
            case (int)SelectionBubble.doubleBubble:
                type = sbBubble.BubbleType.bubbleDouble;
                break;
            case (int)SelectionBubble.multiBubble:
                type = sbBubble.BubbleType.bubbleMulti;
                break;
            case (int)SelectionBubble.armorBubble:
                type = sbBubble.BubbleType.bubbleArmor;
                break;
            default:
                type = sbBubble.BubbleType.bubbleNormal;
                break;
        }
        return type;

    }

    private sbElement.ElementType GetSelectedElementType()
    {
        // Unknown items fall back to a block.
        sbElement.ElementType type = sbElement.ElementType.elementBlock;
        switch (selectedItem)
        {
            case (int)(SelectionElement.block):
                type = sbElement.ElementType.elementBlock;
                break;
            case (int)SelectionElement.blinkingWall:
                type = sbElement.ElementType.elementBlinkingWall;
                break;
            case (int)SelectionElement.blockOneDir:
                type = sbElement.ElementType.elementBlockOneDir;
                break;
            case (int)SelectionElement.bouncer:
                type = sbElement.ElementType.elementBouncer;
                break;
            case (int)SelectionElement.changer:
                type = sbElement.ElementType.elementChanger;
                break;
            case (int)SelectionElement.detour:
                type = sbElement.ElementType.elementDetour;
                break;
            case (int)SelectionElement.portal:
                type = sbElement.ElementType.elementPortal;
                break;
            default:
                type = sbElement.ElementType.elementBlock;
                break;
        }
        return type;
    }

    public bool IsDirty
    {
        get { return isDirty; }
        set { isDirty = value; }
    }

    /// <summary>
    /// Item enum for the current category; null when no category is chosen.
    /// </summary>
    private System.Type GetEnumTypeOfItemSelection()
    {
        System.Type enumType;
        switch (this.selectedCategory)
        {
            case (int)SelectionCategory.bubble:
                enumType = typeof(SelectionBubble);
                break;
            case (int)SelectionCategory.element:
                enumType = typeof(SelectionElement);
                break;
            case (int)SelectionCategory.builder:
                enumType = typeof(SelectionBuilder);
                break;
            default:
                enumType = null;
                break;
        }
        return enumType;
    }

    /// <summary>
    /// Parameter options for the current choice. With no category, or the builder, it returns null,
    /// which callers count as zero options.
    /// </summary>
    private System.Type GetEnumTypeOfParameterSelection()
    {
        System.Type enumType;
        switch (this.selectedCategory)
        {
            case (int)SelectionCategory.bubble:
                enumType = typeof(SelectionParameterBubble);
                break;
            case (int)SelectionCategory.element:
                enumType = this.GetEnumTypeOfTargetElement(this.selectedItem);
                break;
            default:
                enumType = null;
                break;
        }
        return enumType;
    }

    // Custom Value des elements
    private System.Type GetEnumTypeOfTargetElement(int item)
    {
        // Blinking walls offer five timings and portals five colors. Detours offer four
        // directions, and one-direction blocks, changers and bouncers two orientations. Anything
        // else, such as the block, has the single basic option.
        System.Type enumType;
        switch (item)
        {
            case (int)SelectionElement.blinkingWall:
                enumType = typeof(SelectionParameterTime);
                break;
            case (int)SelectionElement.blockOneDir:
            case (int)SelectionElement.changer:
            case (int)SelectionElement.bouncer:
                enumType = typeof(SelectionParameterOrientation);
                break;
            case (int)SelectionElement.detour:
                enumType = typeof(SelectionParameterDirection);
                break;
            case (int)SelectionElement.portal:
                enumType = typeof(SelectionParameterColor);
                break;
            default:
                enumType = typeof(SelectionParameterBase);
                break;
        }
        return enumType;
    }

    private Sprite GetCurrentParameterIcon()
    {
        Sprite bg = this.builderAssets[0];
        System.Type enumType = this.GetEnumTypeOfParameterSelection();
        int enumCount = enumType == null ? 0 : Enum.GetNames(enumType).Length;
        switch (this.selectedCategory)
        {
            case (int)SelectionCategory.builder:
                // Builder items are 1-based, so item 1 is sprite 0.
                bg = this.builderAssets[this.selectedItem - 1];
                break;
            case (int)SelectionCategory.bubble:
                // The bubble icon is the last of the item's group: for the double bubble (2) with
                // four sizes, the index is 2*4-1 = 7. Elements use the first icon of their group.
                bg = this.bubbleAssets[this.selectedItem * enumCount - 1];
                break;
            case (int)SelectionCategory.element:
                // Find element index in element list
                bg = this.elementAssets[GetCurrentElementIndexInAssetList()];
                break;
            default:
                bg = this.builderAssets[0];
                break;
        }
        return bg;
    }

    private int GetCurrentElementIndexInAssetList()
    {
        int i = 0;
        // Enum.GetValues returns values in ascending order, so this sums the option counts of
        // every element before the selected one. Counts are block 1, one-direction block 2,
        // blinking wall 5 and detour 4, so a detour's group starts at 1+2+5 = 8. An item matching
        // no value yields the sum of all groups, 21.
        foreach (SelectionElement element in Enum.GetValues(typeof(SelectionElement)))
        {
            if ((int)element != this.selectedItem)
            {
                Type enumType = this.GetEnumTypeOfTargetElement((int)element);
                int enumCount = enumType == null ? 0 : Enum.GetNames(enumType).Length;
                i += enumCount;
            }
            else
            {
                break;
            }
        }
        return i;
    }

    private Sprite GetCurrentParameterIconById(int id)
    {
        Sprite bg = this.builderAssets[0];
        System.Type enumType = this.GetEnumTypeOfParameterSelection();
        int enumCount = enumType == null ? 0 : Enum.GetNames(enumType).Length;
        // Ids past the option count, and every id when nothing is chosen, get builderAssets[0].
        if (id <= enumCount)
        {
            switch (this.selectedCategory)
            {
                case (int)SelectionCategory.bubble:
                    // This equals (item-1)*count + id-1: the multi bubble (3) at size small (2)
                    // gives 12-2-1 = 9.
                    bg = this.bubbleAssets[this.selectedItem * enumCount - (enumCount - id) - 1];
                    break;
                case (int)SelectionCategory.element:
                    // Find element index in element list + id
                    bg = this.elementAssets[GetCurrentElementIndexInAssetList() + (id - 1)];
                    break;
                default:
                    bg = this.builderAssets[0];
                    break;
            }
        }
        return bg;
    }

    private void UpdateParameterIcons()
    {
        foreach (sbCreationSelection selection in sbCreationSelection.parameterSelections)
        {
            // Slot icons follow the current choice, so this must run after the category or item
            // changes.
            selection.icon.sprite2D = this.GetCurrentParameterIconById(selection.id);
            selection.icon.MakePixelPerfect();
        }
    }

    private void EnableSelection(List<sbCreationSelection> selectionList, int count)
    {
        foreach (sbCreationSelection selection in selectionList)
        {
            // Slots 1 to count stay enabled; higher ids are disabled.
            if (selection.id > count)
                selection.SetEnabled(false);
            else
                selection.SetEnabled(true);
        }
    }

    private void SelectSelection(List<sbCreationSelection> selectionList, int id)
    {
        foreach (sbCreationSelection selection in selectionList)
        {
            // Exactly the slot with this id is selected; an id that no slot has clears them all.
            if (selection.id == id)
                selection.SetSelected(true);
            else
                selection.SetSelected(false);
        }
    }

    private void UnselectSelection(List<sbCreationSelection> selectionList)
    {
        foreach (sbCreationSelection selection in selectionList)
            selection.SetSelected(false);
    }

    private int GetSelectionId(string gameObjectName)
    {
        string objectName = "SelectionItem";
        int id = 0;
        // A name without the prefix, or with a non-numeric tail, gives 0; "SelectionItem3" gives
        // 3.
        if (gameObjectName.StartsWith(objectName))
        {
            Int32.TryParse(gameObjectName.Remove(0, objectName.Length), out id);
        }
        return id;
    }
}
