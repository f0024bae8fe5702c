using EnhancedUI;

/// <summary>
/// The project's list item: a row of an FGScrollList
/// </summary>
public class FGListItem : ListItemBase
{
}
