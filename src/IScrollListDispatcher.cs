// Told by ScrollListController which item is at the centre of the list.
public interface IScrollListDispatcher
{
	void CurrentIndex(int index);
}
