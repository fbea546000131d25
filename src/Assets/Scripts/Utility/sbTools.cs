using UnityEngine;

/// <summary>
/// Helpers shared by the game's scripts
/// </summary>
public static class sbTools
{
	private const string coinsIconName = "CoinsIcon";
	
	/// The text of a text asset in Resources (path without extension)
	public static string LoadTextAsset(string path)
	{
		return Resources.Load<TextAsset>(path).text;
	}
	
	/// Shuffles the array in place
	public static void RandomizeArray<T>(T[] array)
	{
		for(int i = array.Length - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T temp = array[i];
			array[i] = array[j];
			array[j] = temp;
		}
	}
	
	/// The string with its first letter in upper case
	public static string Capitalize(string text)
	{
		return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
	}
	
	/// <summary>
	/// Puts a coin icon after the text of a price label (replacing the one already there)
	/// </summary>
	public static UISprite AddCoinsIcon(UILabel label, UIWidget.Pivot pivot = UIWidget.Pivot.Center)
	{
		RemoveCoinsIcon(label);
		label.pivot = pivot;
		UISprite icon = NGUITools.AddSprite(label.gameObject, null, "coin");
		icon.name = coinsIconName;
		icon.pivot = UIWidget.Pivot.Left;
		// Right edge of the label seen from its pivot, plus a space
		icon.transform.localPosition = new Vector3(label.width * (2 - (int)pivot % 3) / 2f + 8f, 0f);
		return icon;
	}
	
	/// Removes the coin icon of a price label, if any
	public static void RemoveCoinsIcon(UILabel label)
	{
		Transform icon = label.transform.FindChild(coinsIconName);
		if(icon != null)
		{
			Object.DestroyImmediate(icon.gameObject);
		}
	}
}
