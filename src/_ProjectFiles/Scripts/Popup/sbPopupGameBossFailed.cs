/*
 * Overrides closing without calling the base close, so closing only plays the negative voice clip.
 */
using UnityEngine;

public class sbPopupGameBossFailed : sbPopup
{
	public override void OnClose()
	{
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Negative_voice"));
	}
}
