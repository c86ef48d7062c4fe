using System.Collections;
using UnityEngine;

// Sits on "Common" and forwards Update/LateUpdate to the registered handlers.
// It walks a copy of the list, since a handler may remove itself while called.
public class UnityEvents : MonoBehaviour
{
	private ArrayList handlers = new ArrayList();

	public void AddHandler(IUnityEventHandler handler)
	{
		if (!handlers.Contains(handler))
		{
			handlers.Add(handler);
		}
	}

	public void RemoveHandler(IUnityEventHandler handler)
	{
		handlers.Remove(handler);
	}

	public void ClearHandlers()
	{
		handlers.Clear();
	}

	private void Update()
	{
		foreach (IUnityEventHandler handler in handlers.ToArray())
		{
			if (handlers.Contains(handler))
			{
				handler.UpdateEvent();
			}
		}
	}

	private void LateUpdate()
	{
		foreach (IUnityEventHandler handler in handlers.ToArray())
		{
			if (handlers.Contains(handler))
			{
				handler.LateUpdateEvent();
			}
		}
	}
}
