/*
 * Moves this object to sit slightly above a given cell while keeping its own depth, and can
 * destroy itself.
 */
using UnityEngine;

public class sbHUDComboNotificator : MonoBehaviour
{
	private const float _verticalSpriteOffset = 0.1f;
	
	public void AnimateMe(sbCell cell)
	{
		Vector3 newPosition = cell.transform.position;
		newPosition.y += _verticalSpriteOffset;
		newPosition.z = transform.position.z;
		transform.position = newPosition;
	}
	
	public void DestroyMe()
	{
		Destroy(gameObject);
	}
}
