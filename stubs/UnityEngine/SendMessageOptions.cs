// Stand-in for UnityEngine.SendMessageOptions (Unity 3): what SendMessage does when no method receives the message.
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0, DontRequireReceiver = 1
	}
}
