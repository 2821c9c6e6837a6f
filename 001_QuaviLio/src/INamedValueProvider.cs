/// <summary>
/// Implemented by components that register named values.
/// </summary>
public interface INamedValueProvider
    {
        void register_named_values();
    }
