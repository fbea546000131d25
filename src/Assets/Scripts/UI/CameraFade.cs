using UnityEngine;

/// <summary>
/// Full screen fade to and from black, with a loading screen (prefab Prefabs/Fade)
/// </summary>
public class CameraFade : SingletonMonoBehaviour<CameraFade>
{
	/// The black widget covering the screen
	public UIWidget fadeWidget;
	
	private float _startTime;
	private float _duration;
	private float _fromAlpha;
	private float _toAlpha;
	
	/// Is a fade running
	public bool isFading { get; private set; }
	
	void Awake()
	{
		// The game starts on a black screen
		fadeWidget.alpha = 1.0f;
	}
	
	/// <summary>
	/// Fades the screen in (black to game) or out (game to black) over the given real time
	/// </summary>
	public void Fade(bool fadeIn, float seconds)
	{
		_fromAlpha = fadeWidget.alpha;
		_toAlpha = fadeIn ? 0.0f : 1.0f;
		_startTime = Time.realtimeSinceStartup;
		_duration = seconds;
		isFading = true;
	}
	
	void Update()
	{
		if(isFading)
		{
			float r = _duration > 0.0f ? Mathf.Clamp01((Time.realtimeSinceStartup - _startTime) / _duration) : 1.0f;
			fadeWidget.alpha = Mathf.Lerp(_fromAlpha, _toAlpha, r);
			isFading = r < 1.0f;
		}
	}
	
	public void ShowLoading()
	{
		transform.FindChild("Loading").gameObject.SetActive(true);
	}
	
	public void HideLoading()
	{
		transform.FindChild("Loading").gameObject.SetActive(false);
	}
}
