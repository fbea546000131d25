/*
 * Builds the level editor's version of a bubble: a static sprite model with no Animator or hit
 * circle, whose sprites are picked from sbCreationManager icon tables by type and size and then
 * recolored. The new Create and Clone hide sbBubble's, so callers must name this class to get
 * editor bubbles.
 */
using UnityEngine;
using System.Xml;

public class sbBubbleEditor : sbBubble
{
    /// <summary>
    /// Holds the model of the most recently created editor bubble; Create sets and reads it within
    /// one call.
    /// </summary>
    private static GameObject bubble;
    public static new sbCell Create(GameObject parent, XmlAttributeCollection cellParams)
    {
        BubbleType type = (BubbleType)System.Enum.Parse(typeof(BubbleType), cellParams.GetNamedItem("bubbleType").Value);
        int size = int.Parse(cellParams.GetNamedItem("bubbleSize").Value);

        return Create(parent, type, size);
    }

    public static new sbCell Create(GameObject parent, BubbleType bubbleType, int bubbleSize)
    {
        sbBubbleEditor bubble = sbBubbleEditor.LoadPrefab<sbBubbleEditor>(parent, Type.bubble);
        bubble.bubbleType = bubbleType;
        bubble.bubbleSize = bubbleSize;

        sbBubbleEditor.bubble = NGUITools.AddChild(bubble.gameObject, Resources.Load("Game/BubbleEditor") as GameObject);

        BoxCollider boxCollider = bubble.gameObject.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3(sbLevel.cellSize, sbLevel.cellSize, 1);

        bubble.bubbleParts = sbBubbleEditor.bubble.GetComponent<sbBubbleParts>();

        sbBubbleColor.UpdateColor(bubble);

        sbBubbleEditor.bubble.transform.localScale = new Vector3(100, 100, 1);

        if (bubbleType == BubbleType.bubbleTarget)
        {
            NGUITools.AddChild(bubble.gameObject, Resources.Load("Game/Target") as GameObject);
        }

        // Calls the parameterless override, so no animator trigger is needed.
        bubble.UpdateSprite();

        return bubble;
    }

    public static new sbCell Clone(sbCell cell)
    {
        sbCell clone;

        if (cell.type == Type.bubble)
        {
            clone = sbBubbleEditor.Create(cell.transform.parent.gameObject, ((sbBubbleEditor)cell).bubbleType, ((sbBubbleEditor)cell).bubbleSize);
        }
        else
        {
            clone = sbBubbleEditor.Create(cell.transform.parent.gameObject, BubbleType.bubbleNormal, 1);
        }
        clone.transform.localPosition = cell.transform.localPosition;
        clone.name = cell.name;
        clone.id = cell.id;

        return clone;
    }

    public override void UpdateSprite()
    {
        int bubbleTypeNum = (int)bubbleType;
        // Icons run four sizes per type: index = type * 4 + (size - 1), e.g. bubbleDouble size 3
        // gives 1 * 4 + 2 = 6.
        int bubbleSizeNum = bubbleSize - 1;

        bubbleParts.transform.Find("bubble_bodyIn").GetComponent<SpriteRenderer>().sprite = SingletonMonoBehaviour<sbCreationManager>.Instance.bubbleIcons[bubbleTypeNum * 4 + bubbleSizeNum];
        bubbleParts.transform.Find("bubble_number").GetComponent<SpriteRenderer>().sprite = SingletonMonoBehaviour<sbCreationManager>.Instance.numberIcons[bubbleSizeNum];

        sbBubbleColor.UpdateColor(this);
    }
}
