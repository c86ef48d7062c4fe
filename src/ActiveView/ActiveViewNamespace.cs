namespace ActiveView
{
	/// <summary>
	/// The ActiveView namespace: imported by the model, nothing of it is used.
	/// </summary>
	internal static class ActiveViewNamespace
	{
	}
}
