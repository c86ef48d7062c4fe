using System.Text.RegularExpressions;
using UnityEngine;

// Sits next to a TextMesh of the scene the host builds: prints its text whenever the game changes it,
// as the player would read it on the screen.
public class ScreenText : MonoBehaviour
{
	public string label;

	private string shown = "";

	private void LateUpdate()
	{
		TextMesh mesh = GetComponent(typeof(TextMesh)) as TextMesh;
		if (mesh == null || mesh.text == shown)
		{
			return;
		}
		shown = mesh.text;
		if (shown != "" && EngineHost.LogWriter != null)
		{
			EngineHost.LogWriter.WriteLine("[" + label + "] " + Regex.Replace(shown, "\\s+", " ").Trim());
		}
	}
}
