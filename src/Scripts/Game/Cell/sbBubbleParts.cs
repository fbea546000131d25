/*
 * Holds a bubble model's sprite renderers, indexed by casting BodyPart values in sbBubbleColor.
 */
using UnityEngine;

public class sbBubbleParts : MonoBehaviour
{
    public enum BodyPart
    {
        bodyIn,
        bodyOut,
        eye,
        mouth,
        headDetails,
        skinDetails,
        bodyOutline,
        shadow,
        mouthOutline,
        teeth
    }

    public SpriteRenderer[] parts;
}
