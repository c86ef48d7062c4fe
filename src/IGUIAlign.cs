// A screen or common element that places its parts for the current screen resolution (see AlignManager).
public interface IGUIAlign
{
	void AlignElements();
}
