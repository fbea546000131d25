using UnityEngine;
using System;

/// <summary>
/// Rolls the number shown by a label from one value to another
/// </summary>
public class sbLabelUpdater : MonoBehaviour
{
	/// Raised when the label shows its final value
	public event Action onTextUpdateFinished;
	
	private UILabel _label;
	private int _from;
	private int _to;
	private float _duration;
	private float _time;
	private string _format;
	private bool _isUpdating;
	
	/// <summary>
	/// Rolls the label from "from" to "to" in the given seconds; a negative "from" (no value shown yet) goes straight to "to"
	/// </summary>
	public void Set(UILabel label, int from, int to, float seconds, string format)
	{
		_label = label;
		_from = from < 0 ? to : from;
		_to = to;
		_duration = seconds;
		_format = format;
		_time = 0.0f;
		_isUpdating = true;
		label.text = _from.ToString(format);
	}
	
	void Update()
	{
		if(_isUpdating)
		{
			_time += Time.deltaTime;
			float r = _duration > 0.0f ? Mathf.Clamp01(_time / _duration) : 1.0f;
			_label.text = ((int)Mathf.Lerp(_from, _to, r)).ToString(_format);
			if(r >= 1.0f)
			{
				_isUpdating = false;
				if(onTextUpdateFinished != null)
				{
					onTextUpdateFinished();
				}
			}
		}
	}
}
