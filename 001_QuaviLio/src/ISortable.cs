/// <summary>
/// Name, ID and weight used for sorting, matching SortType's keys.
/// </summary>
public interface ISortable {
        string DisplayName { get; }
        string UniqueID { get; }
        int SortWeight { get; }
    }
