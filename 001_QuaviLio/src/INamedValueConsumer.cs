/*
 * Exposes, as strings, the named values a component consumes.
 */
using System.Collections.Generic;

public interface INamedValueConsumer
    {
        IEnumerable<string> NamedValues { get; }
    }
