namespace Xml
{
	/// <summary>
	/// The Xml namespace: imported by the model, nothing of it is used (System.Xml does the work).
	/// </summary>
	internal static class XmlNamespace
	{
	}
}
