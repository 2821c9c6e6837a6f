/// <summary>
/// Pooled resource with a readable and writable integer ID.
/// </summary>
public interface IPoolResource {
        int ResourceID { get; set; }
    }
