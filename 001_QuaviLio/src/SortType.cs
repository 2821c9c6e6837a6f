/// <summary>
/// Sort key choices; DisplayName, UniqueID and Weight match ISortable's members, and None is zero.
/// </summary>
public enum SortType
{
        None = 0,
        DisplayName = 1,
        UniqueID = 2,
        Weight = 3
    }
