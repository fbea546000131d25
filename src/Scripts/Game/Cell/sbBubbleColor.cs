/*
 * Applies per-world, per-size colors to a bubble's sprite parts and sets its bubbleColor, using
 * the partColors table on a singleton. UpdateColor first sets bubbleColor through SetBubbleColor,
 * then in editor levels paints every part that one color. Normal, target, gift and armor bubbles
 * take a color per body part from the current world's list, while multi and double bubbles get
 * flat per-part colors.
 */
using UnityEngine;

public class sbBubbleColor : SingletonMonoBehaviour<sbBubbleColor>
{
    /// <summary>
    /// Colors for one world: a single entry is used at every size, otherwise the list is indexed by
    /// size.
    /// </summary>
    [System.Serializable]
    public class WorldColor
    {
        public Color[] color;
    }

    [System.Serializable]
    public class PartColor
    {
        /// <summary>
        /// Used as an index into sbBubbleParts.parts, so that array must follow BodyPart order.
        /// </summary>
        public sbBubbleParts.BodyPart bodyPart;

        public Color multiColor;
        public Color doubleColor;
        public Color armorColor;

        public WorldColor[] worldColors;
    }

    public PartColor[] partColors;

    public sbBubble bubble { get; set; }
    public Color currentColor { get; private set; }

    public static void UpdateColor(sbBubble bubble)
    {
        int currentWorldId = sbGameData.Instance.currentWorldId;
        
        SetBubbleColor(bubble);

        if (SingletonMonoBehaviour<sbLevel>.Instance is sbLevelEditor)
        {
            foreach (SpriteRenderer part in bubble.bubbleParts.parts)
            {
                part.color = bubble.bubbleColor;
            }
        }
        else if (bubble.bubbleType == sbBubble.BubbleType.bubbleNormal || 
            bubble.bubbleType == sbBubble.BubbleType.bubbleTarget ||
            bubble.bubbleType == sbBubble.BubbleType.bubbleGift ||
            bubble.bubbleType == sbBubble.BubbleType.bubbleArmor)
        {
            foreach (PartColor partColor in SingletonMonoBehaviour<sbBubbleColor>.Instance.partColors)
            {
                // Entries with no colors for the current world leave that part unchanged.
                if (partColor.worldColors.Length <= currentWorldId) continue;

                if (partColor.worldColors[currentWorldId].color.Length == 1)
                {
                    bubble.bubbleParts.parts[(int)partColor.bodyPart].color = partColor.worldColors[currentWorldId].color[0];
                }
                else if ((bubble.bubbleSize > 0))
                {
                    bubble.bubbleParts.parts[(int)partColor.bodyPart].color = partColor.worldColors[currentWorldId].color[bubble.bubbleSize - 1];
                }
                else
                {
                    bubble.bubbleParts.parts[(int)partColor.bodyPart].color = partColor.worldColors[currentWorldId].color[3];
                }
            }
        }
        else if (bubble.bubbleType == sbBubble.BubbleType.bubbleMulti)
        {
            foreach (PartColor partColor in SingletonMonoBehaviour<sbBubbleColor>.Instance.partColors)
            {
                bubble.bubbleParts.parts[(int)partColor.bodyPart].color = partColor.multiColor;
            }
        }
        else if (bubble.bubbleType == sbBubble.BubbleType.bubbleDouble)
        {
            foreach (PartColor partColor in SingletonMonoBehaviour<sbBubbleColor>.Instance.partColors)
            {
                bubble.bubbleParts.parts[(int)partColor.bodyPart].color = partColor.doubleColor;
            }
        }
    }

    static void SetBubbleColor(sbBubble bubble)
    {
        // Only the first partColors entry defines bubbleColor, which the editor tint and the
        // end-game effect color read.
        int currentWordId = sbGameData.Instance.currentWorldId;

        switch (bubble.bubbleType)
        {
            case sbBubble.BubbleType.bubbleNormal:
            case sbBubble.BubbleType.bubbleArmor:
            case sbBubble.BubbleType.bubbleGift:
            case sbBubble.BubbleType.bubbleTarget:
                bubble.bubbleColor = SingletonMonoBehaviour<sbBubbleColor>.Instance.partColors[0].worldColors[currentWordId].color[0];
                break;
            case sbBubble.BubbleType.bubbleDouble:
                bubble.bubbleColor = SingletonMonoBehaviour<sbBubbleColor>.Instance.partColors[0].doubleColor;
                break;
            case sbBubble.BubbleType.bubbleMulti:
                bubble.bubbleColor = SingletonMonoBehaviour<sbBubbleColor>.Instance.partColors[0].multiColor;
                break;
        }
    }
}
