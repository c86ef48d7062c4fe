// Stand-in for UnityEngine.Behaviour (Unity 3): a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		private bool isEnabled = true;

		// sets the flag without messages (used while copying)
		internal bool EnabledFlag
		{
			set { isEnabled = value; }
		}

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb != null && mb.awoken && !destroyed && gameObject.active && gameObject.InScene)
				{
					EngineHost.Message(mb, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}
}
