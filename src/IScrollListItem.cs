// An item of a ScrollListController that shows itself for its place in the list.
public interface IScrollListItem
{
	void AjustView(ScrollListController controller, int mainIndex, int i, bool fixedAjustment);
}
