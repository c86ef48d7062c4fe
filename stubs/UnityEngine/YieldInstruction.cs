// Stand-in for UnityEngine.YieldInstruction (Unity 3): base of what a coroutine may yield.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
