// Receives the frame callbacks that UnityEvents forwards.
public interface IUnityEventHandler
{
	void UpdateEvent();
	void LateUpdateEvent();
}
