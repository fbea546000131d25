/*
 * Writes the edited level to StoredMap.xml under the app's persistent data path, then optionally a
 * 128x128 PNG thumbnail of the level area, and flags each in sbEditorData once written. Nothing is
 * saved unless the creation manager reports the level dirty, and goals are reset first. The XML
 * holds the grid size and an info node with ammo and bonus values. It then holds one cell node per
 * cell in id order, with the attributes that cell's type needs.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System.Collections;
using System;

public class sbCreationSaver : MonoBehaviour
{
    /// <summary>
    /// Saves if needed, then switches the editor to play mode.
    /// </summary>
    public void SaveAndLoad()
    {
        SaveProgression();
        sbMainController.Instance.LoadEditorPlayMode();
    }
    public void SaveProgression(bool saveScreenshot = true)
    {
        if (sbCreationManager.Instance.IsDirty)
        {
            this.ResetGoals();
            this.SaveLevel(saveScreenshot);
        }
    }

    private void ResetGoals()
    {
        sbEditorData.Instance.StoreCurrentLevelGoals(0, sbEditorData.blankTankAmmo, sbEditorData.blankTankAmmo); // reset goals.

    }

    private void SaveLevel(bool saveScreenshot = true)
    {
        // Create xmlDoc
        XmlDocument xmlDoc = new XmlDocument();
        // Create level node
        XmlNode levelNode = this.AddNode(xmlDoc, xmlDoc, "level");

        this.AddAttribute(xmlDoc, levelNode, "gridWidth", sbLevel.Instance.gridSize.x.ToString());
        this.AddAttribute(xmlDoc, levelNode, "gridHeight", sbLevel.Instance.gridSize.y.ToString());

        sbCell[] instantiatedCells = sbLevel.Instance.GetComponentsInChildren<sbCell>();
        // Cells are placed by id, so ids must run from 0 to count-1 with no duplicates; cells then
        // go out in id order.
        sbCell[] cells = new sbCell[instantiatedCells.Length];

        for (int i = 0; i < cells.Length; i++)
        {
            int id = instantiatedCells[i].id;
            cells[id] = instantiatedCells[i];
        }


        XmlNode infoNode = this.AddNode(xmlDoc, levelNode, "info");
        this.AddAttribute(xmlDoc, infoNode, "ammo", sbEditorData.Instance.GetCurrentMapTankAmmo().ToString());
        // ammo and maxAmmo both get the current tank ammo.
        this.AddAttribute(xmlDoc, infoNode, "maxAmmo", sbEditorData.Instance.GetCurrentMapTankAmmo().ToString());
        this.AddAttribute(xmlDoc, infoNode, "bonusValue", sbEditorData.Instance.GetCurrentMapScore().ToString());
        // Create cell node
        XmlNode cellsNode = this.AddNode(xmlDoc, levelNode, "cells");
        foreach (sbCell cell in cells)
        {
            XmlNode cellNode = this.AddNode(xmlDoc, cellsNode, "cell");

            sbCell.Type type = cell.type;
            this.AddAttribute(xmlDoc, cellNode, "type", type.ToString());
            if (type == sbCell.Type.bubble)
            {
                this.AddAttribute(xmlDoc, cellNode, "bubbleType", ((sbBubble)cell).bubbleType.ToString());
                this.AddAttribute(xmlDoc, cellNode, "bubbleSize", ((sbBubble)cell).bubbleSize.ToString());
            }
            else if (type == sbCell.Type.element)
            {
                this.AddAttribute(xmlDoc, cellNode, "elementType", ((sbElement)cell).elementType.ToString());
                this.AddAttribute(xmlDoc, cellNode, "elementState", ((sbElement)cell).elementState.ToString());
            }
            else if (type == sbCell.Type.boss)
            {
                this.AddAttribute(xmlDoc, cellNode, "bossType", ((sbBoss)cell).bossType.ToString());
            }

        }
        // Overwrites any earlier stored map.
        xmlDoc.Save(Application.persistentDataPath + "/StoredMap.xml");
        sbEditorData.Instance.currentMapInStorage = true;
        if (saveScreenshot)
            this.StartCoroutine("SaveMapAsPng");
    }
    private IEnumerator SaveMapAsPng()
    {
        // ReadPixels needs the finished frame, so the capture waits until the frame has been
        // drawn.
        yield return new WaitForEndOfFrame();

        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(UICamera.mainCamera.transform, sbLevelEditor.Instance.levelCollider.GetComponent<UIWidget>().transform);

        float pixelAdjustement = UIRoot.GetPixelSizeAdjustment(sbLevelEditor.Instance.levelCollider.GetComponent<UIWidget>().gameObject);

        // Bounds are in UI units relative to the camera and centred on the screen. Dividing by the
        // pixel adjustment gives screen pixels, and adding half the screen size moves the origin
        // to the bottom-left corner that ReadPixels uses.
        float x = Mathf.Round(bounds.min.x / pixelAdjustement) + Screen.width / 2f;
        float y = Mathf.Round(bounds.min.y / pixelAdjustement) + Screen.height / 2f;
        float w = Mathf.Round(bounds.size.x / pixelAdjustement);
        float h = Mathf.Round(bounds.size.y / pixelAdjustement);
        Texture2D tex = new Texture2D((int)w, (int)h, TextureFormat.RGB24, false);

        tex.ReadPixels(new Rect(x, y, w, h), 0, 0);
        tex.Apply();

        // Rescales the capture to a fixed 128x128 thumbnail before encoding.
        TextureScale.Bilinear(tex, 128, 128);

        byte[] bytes = tex.EncodeToPNG();

        // The texture is only needed for encoding, so it is destroyed once the PNG bytes exist.
        Destroy(tex);

        File.WriteAllBytes(Application.persistentDataPath + "/StoredScreen.png", bytes);

        sbEditorData.Instance.currentScreenshotInStorage = true;

    }

    private XmlNode AddNode(XmlDocument xmlDoc, XmlNode parentNode, string name)
    {
        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, name, null);

        parentNode.AppendChild(node);

        return node;
    }

    private void AddAttribute(XmlDocument xmlDoc, XmlNode node, string attrName, string attrValue)
    {
        XmlAttribute attr = xmlDoc.CreateAttribute(attrName);
        attr.Value = attrValue;

        node.Attributes.Append(attr);
    }
}
