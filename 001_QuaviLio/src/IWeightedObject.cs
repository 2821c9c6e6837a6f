    /// <summary>
    /// Anything exposing a float Weight; ISortable's SortWeight, by contrast, is an int.
    /// </summary>
    public interface IWeightedObject {
        float Weight { get; }
    }
