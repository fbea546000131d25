/*
 * SetId links a portal to the first other element portal in the level's cells with the same
 * elementState, and stores that portal's id; the id stays 0 when there is no match or no level. It
 * also tints every coloured sprite with the colour whose sbColor.Name matches the state.
 */
using UnityEngine;

public class sbElementPortal : MonoBehaviour
{
	public SpriteRenderer[] coloredSprites;
	public int connectedPortalId;
	
	public void SetId(int id, int state)
	{
		if (SingletonMonoBehaviour<sbLevel>.Instance != null)
		{
			for (int i = 0; i < SingletonMonoBehaviour<sbLevel>.Instance.cells.Length; i++)
			{
				if (SingletonMonoBehaviour<sbLevel>.Instance.cells[i].type == 
				    sbCell.Type.element && 
				    (SingletonMonoBehaviour<sbLevel>.Instance.cells[i] as sbElement).elementType == sbElement.ElementType.elementPortal && 
				    (SingletonMonoBehaviour<sbLevel>.Instance.cells[i] as sbElement).elementState == state && 
				    SingletonMonoBehaviour<sbLevel>.Instance.cells[i].id != id)
				{
					connectedPortalId = SingletonMonoBehaviour<sbLevel>.Instance.cells[i].id;
					break;
				}
			}
		}
		
		Color color = sbColor.GetColorFromName((sbColor.Name)state);
		for (int i = 0; i < coloredSprites.Length; i++) coloredSprites[i].color = color;
	}
}
