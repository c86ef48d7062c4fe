// Stand-in for UnityEngine.RuntimePlatform (Unity 3): the platform the game runs on.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8
	}
}
