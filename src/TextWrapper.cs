using UnityEngine;

// Breaks a text into lines at spaces so that no line is wider than the given width (world units).
// Unity 3 gives no glyph widths, so every character counts as an average character width.
public static class TextWrapper
{
	private const float characterWidth = 0.1f;
	private const float defaultWidth = 2.0f;

	public static void WrapText(TextMesh mesh, string text)
	{
		WrapText(mesh, text, defaultWidth);
	}

	public static void WrapText(TextMesh mesh, string text, float width)
	{
		int lineLength = (int)Mathf.Max(1, width / characterWidth);
		string result = "";
		foreach (string paragraph in text.Split('\n'))
		{
			string line = "";
			foreach (string word in paragraph.Split(' '))
			{
				if (line == "")
				{
					line = word;
				}
				else if (line.Length + 1 + word.Length > lineLength)
				{
					result += line + "\n";
					line = word;
				}
				else
				{
					line += " " + word;
				}
			}
			result += line + "\n";
		}
		mesh.text = result.Substring(0, result.Length - 1);
	}
}
