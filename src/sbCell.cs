/*
 * Base component for every grid cell of a level. Static factories read a cell's XML attributes,
 * dispatch to the subclass factory for its type, and build the shared "Game/Cell" prefab with a
 * background sprite. Each frame, while the level is pressed, a cell casts a ray from the mouse and
 * reports itself to the level. The static clickedCellId, shared by all cells, limits this to one
 * report per press-over. Clone builds a replacement of another type at the same position and id,
 * which the editor uses to swap cells in place.
 */
using System.Xml;
using UnityEngine;

public class sbCell : MonoBehaviour
{
    /// <summary>
    /// Id of the cell last reported during the current press, shared by all cells. It is reset to
    /// -1 once the press ends, so a held press reports each cell only once as the pointer moves
    /// over it.
    /// </summary>
    public static int clickedCellId;

    public enum Type
    {
        boundary,
        empty,
        bubble,
        element,
        boss
    }
    public static sbCell clickedCell = null;

    [HideInInspector]
    public static bool isDragging;

    public int id;
    public sbCell.Type type;

    public SpriteRenderer background;

    public Collider2D hitCollider;
    public virtual void Update()
    {
        // The clickedCellId check stops a cell from reporting again while the press stays over it;
        // dragging onto another cell reports that one.
        if (sbLevel.Instance != null && sbLevel.Instance.IsPressed() && clickedCellId != id)
        {
            Ray ray = UICamera.mainCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // Tests only this cell's 3D collider, within 100 units along the ray.
            if (collider.Raycast(ray, out hit, 100f))
            {
                clickedCellId = id;
                sbLevel.Instance.OnCellClicked(this);
            }
        }
        else if (sbLevel.Instance != null && !sbLevel.Instance.IsPressed())
        {
            clickedCellId = -1;
        }
    }
    public static sbCell Create(GameObject parent, XmlAttributeCollection cellParams)
    {
        // Enum.Parse throws if the "type" attribute names no Type value.
        sbCell.Type type = (sbCell.Type)System.Enum.Parse(typeof(sbCell.Type), cellParams.GetNamedItem("type").Value);
        sbCell cell = null;
        switch (type)
        {
            case sbCell.Type.boundary:
            case sbCell.Type.empty:
                cell = Create(parent, type);
                break;
            case sbCell.Type.bubble:
                // Inside the level editor, bubbles are built by the editor subclass instead.
                if (sbLevel.Instance is sbLevelEditor)
                {
                    cell = sbBubbleEditor.Create(parent, cellParams);
                }
                else
                {
                    cell = sbBubble.Create(parent, cellParams);
                }
                break;
            case sbCell.Type.element:
                cell = sbElement.Create(parent, cellParams);
                break;

            case sbCell.Type.boss:
                cell = sbBoss.Create(parent, cellParams);
                break;
        }
        // Boundaries skip the tile effect on their background.
        if (cell.type != sbCell.Type.boundary)
            sbTileManager.applyEffectToTile(cell.background);
        return cell;
    }

    public static sbCell Create(GameObject parent, sbCell.Type cellType)
    {
        sbCell cell = LoadPrefab<sbCell>(parent, cellType);
        if (cellType == sbCell.Type.boundary)
        {
            // Boundaries get an extra child hit area whose 2D box collider is kept in hitCollider.
            GameObject boundaryHitArea = NGUITools.AddChild(cell.gameObject, (GameObject)Resources.Load("Game/Boundary"));
            cell.hitCollider = boundaryHitArea.GetComponent<BoxCollider2D>();
        }
        if (sbLevel.Instance is sbLevelEditor)
        {
            // Editor cells get a cell-sized 3D box so the ray test in Update can hit them.
            BoxCollider collider = cell.gameObject.AddComponent<BoxCollider>();
            collider.size = new Vector3(sbLevel.cellSize, sbLevel.cellSize, 1f);
        }
        cell.UpdateSprite();
        return cell;
    }

    protected static T LoadPrefab<T>(GameObject parent, sbCell.Type cellType) where T : sbCell
    {
        GameObject prefab = NGUITools.AddChild(parent, (GameObject)Resources.Load("Game/Cell"));
        T cell = prefab.AddComponent<T>();
        cell.type = cellType;
        // Expects the prefab to have a child named Background with a SpriteRenderer.
        cell.background = prefab.transform.FindChild("Background").GetComponent<SpriteRenderer>();
        return cell;
    }

    public static sbCell Clone(sbCell cell, sbCell.Type type)
    {
        // The clone is a new object. The caller must destroy the original and put the clone into
        // the level's cell array, as the editor does.
        sbCell clone = Create(cell.transform.parent.gameObject, type);
        clone.transform.localPosition = cell.transform.localPosition;
        clone.name = cell.name;
        clone.id = cell.id;
        return clone;
    }

    public virtual void UpdateSprite()
    {
    }

    protected virtual void OnClick()
    {
    }

    public virtual void OnEndOfTurn()
    {

    }

    public virtual void OnDropEnter(sbDrop drop)
    {
        if (type == Type.boundary)
            drop.Splash();
    }

    void OnPress(bool isDown)
    {
        if (isDown)
        {
            clickedCell = this;
            isDragging = true;
        }
        else
        {
            isDragging = false;
        }
    }
}
