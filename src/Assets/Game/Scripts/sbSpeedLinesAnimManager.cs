/*
 * A component whose single public method has an empty body.
 */
using UnityEngine;

public class sbSpeedLinesAnimManager : MonoBehaviour 
{

	public void HandleSpeedLinesAnimationEND()
	{
	}


}
