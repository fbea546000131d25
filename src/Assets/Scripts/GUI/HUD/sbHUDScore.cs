using UnityEngine;

public class sbHUDScore : MonoBehaviour 
{
	private UILabel _scoreLabel;
	/// <summary>
	/// Starts at -1 so the first Update sees a change and animates from -1 to the current score.
	/// </summary>
	int _score = -1;
	// Use this for initialization
	void Start () 
	{
		_scoreLabel = GetComponent<UILabel>();

	}
	
	// Update is called once per frame
	void Update () 
	{
		if( _score != SingletonMonoBehaviour<sbLevel>.Instance.score)
		{
			int oldScore = _score;
			_score = SingletonMonoBehaviour<sbLevel>.Instance.score;
			gameObject.GetComponent<sbLabelUpdater>().Set(_scoreLabel, oldScore, _score, 1.0f, "N0");
		}
	}
}
