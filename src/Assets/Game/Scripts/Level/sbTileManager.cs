/*
 * Holds the shared tile, grid, vignette and aura looks, indexed by world id, and paints floor
 * tiles. SetColors applies a world's colors and scales the vignette, overlay and aura to the
 * screen and grid; applyEffectToTile gives each floor tile a random grey tint. Each frame, when a
 * non-editor level in progress is below the safe drop amount, a red overlay pulses and, while the
 * level is idle, a warning sound plays on every pulse.
 */
using UnityEngine;

public class sbTileManager : SingletonMonoBehaviour<sbTileManager>
{
	public const float tileDarknessMin = 0.8f;
	public const float tileDarknessMax = 1.0f;
	
	public Material tileMaterial;
	public Color[] tileColors;
	
	public Material gridMaterial;
	public Color[] gridColors;
	
	public SpriteRenderer vignette;
	public Color[] vignetteColors;
	
	public SpriteRenderer aura;
	public Color[] auraColors;
	/// <summary>
	/// Last frame's sine value, compared with the current one to detect when the pulse crosses
	/// zero.
	/// </summary>
	private float previousAuraColorValue = 0.0f;

	public SpriteRenderer special;
	
	public Sprite floor;
	public Sprite left;
	public Sprite right;
	public Sprite top;
	public Sprite bottom;
	public Sprite inTopLeftBottomRight;
	public Sprite inTopRightBottomLeft;
	public Sprite inTopLeft;
	public Sprite inTopRight;
	public Sprite inBottomLeft;
	public Sprite inBottomRight;
	public Sprite outTopLeft;
	public Sprite outTopRight;
	public Sprite outBottomLeft;
	public Sprite outBottomRight;
	public Sprite inside;
	public Sprite outside;

	public float lastDropPulseFrequence = 2.0f;
	public Color lastDropSpecialFxColor = new Color(0.3f, 0.0f, 0.0f, 0.5f);
	public float maxFXAlphaValue = 0.5f;
	
	private void Awake()
	{
		// The low-ammo overlay starts hidden until Update turns it on.
		SingletonMonoBehaviour<sbTileManager>.Instance.special.enabled = false;
	}
	
	public static void SetColors(int worldId)
	{
		// worldId indexes all four color arrays, so each needs an entry for every world id passed
		// in.
		SingletonMonoBehaviour<sbTileManager>.Instance.tileMaterial.color = SingletonMonoBehaviour<sbTileManager>.Instance.tileColors[worldId];
		SingletonMonoBehaviour<sbTileManager>.Instance.gridMaterial.color = SingletonMonoBehaviour<sbTileManager>.Instance.gridColors[worldId];
		SingletonMonoBehaviour<sbTileManager>.Instance.vignette.color = SingletonMonoBehaviour<sbTileManager>.Instance.vignetteColors[worldId];
		SingletonMonoBehaviour<sbTileManager>.Instance.aura.color = SingletonMonoBehaviour<sbTileManager>.Instance.auraColors[worldId];

		// Width follows the aspect ratio with height fixed at 1024: on 1920x1080, 1920*1050/1080
		// gives about 1866.7.
		SingletonMonoBehaviour<sbTileManager>.Instance.vignette.transform.localScale = new Vector3(Screen.width * 1050.0f / Screen.height, 1024);
		SingletonMonoBehaviour<sbTileManager>.Instance.special.transform.localScale = new Vector3(Screen.width * 1050.0f / Screen.height, 1024);
		if (sbLevel.Instance != null)
		{
			// The aura covers the grid plus one cell in each direction at 128 units per cell times
			// the level scale; an 8x10 grid at scale 1 gives 1152 by 1408.
			SingletonMonoBehaviour<sbTileManager>.Instance.aura.transform.localScale = 1024.0f / 8 * new Vector3((sbLevel.Instance.gridSize.x + 1) * sbLevel.Instance.transform.localScale.x, (sbLevel.Instance.gridSize.y + 1) * sbLevel.Instance.transform.localScale.y);
		}
	}

	public static void applyEffectToTile(SpriteRenderer spriteRenderer)
	{
		spriteRenderer.sprite = SingletonMonoBehaviour<sbTileManager>.Instance.floor;
		// Unity's float Random.Range includes both ends, so each tile gets a grey from 0.8 to 1.0.
		float tileDarkness = Random.Range (tileDarknessMin, tileDarknessMax);
		spriteRenderer.color = new Color (tileDarkness, tileDarkness, tileDarkness);
	}

	private void Update()
	{
		if (sbLevel.Instance != null && sbLevel.Instance.levelType != sbLevel.LevelType.editor)
		{
			if (sbLevel.Instance.ammo < sbLevel.minimunSafeDropAmount && sbLevel.Instance.levelStatus == sbLevel.LevelStatus.inProgress)
			{
				SingletonMonoBehaviour<sbTileManager>.Instance.special.enabled = true;

				// With frequency 2 the sine period is about 3.14 s; the alpha uses its absolute
				// value, so it peaks at maxFXAlphaValue twice per period, about every 1.57 s.
				float colorf = Mathf.Sin (Time.time * lastDropPulseFrequence);
				float alphaf = Mathf.Abs (colorf) * maxFXAlphaValue;
				
				lastDropSpecialFxColor.a = alphaf;
				SingletonMonoBehaviour<sbTileManager>.Instance.special.color = lastDropSpecialFxColor;
				
				// A sign change between frames marks a point where alpha is zero; the sound plays
				// there only when idle, but previousAuraColorValue updates either way.
				if (sbLevel.Instance.isIdle && ((colorf > 0.0f && 0.0f > previousAuraColorValue) || (colorf < 0.0f && 0.0f < previousAuraColorValue)))
				{
					NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Life_RedLight_short"));
				}
				previousAuraColorValue = colorf;
			}
			else
			{
				SingletonMonoBehaviour<sbTileManager>.Instance.special.enabled = false;
			}
		}
	}
}
