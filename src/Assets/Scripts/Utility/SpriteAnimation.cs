using UnityEngine;

/// <summary>
/// Plays a list of sprites once on the object's SpriteRenderer
/// </summary>
public class SpriteAnimation : MonoBehaviour
{
	public Sprite[] frames = new Sprite[0];
	public float framesPerSecond = 30.0f;
	
	private float _time;
	
	/// True from Play until the last frame has been shown
	public bool isPlaying { get; private set; }
	
	/// Shows one frame and stops
	public void SetFrame(int frame)
	{
		isPlaying = false;
		if(frame < frames.Length)
		{
			GetComponent<SpriteRenderer>().sprite = frames[frame];
		}
	}
	
	/// Plays the frames from the first one
	public void Play()
	{
		SetFrame(0);
		_time = 0.0f;
		isPlaying = frames.Length > 0;
	}
	
	void Update()
	{
		if(isPlaying)
		{
			_time += Time.deltaTime;
			int frame = (int)(_time * framesPerSecond);
			if(frame >= frames.Length)
			{
				isPlaying = false;
			}
			else
			{
				GetComponent<SpriteRenderer>().sprite = frames[frame];
			}
		}
	}
}
