using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace Azure.Core
{
    /// <summary>
    /// The Optional class can be used in models to represent a property whose value hasn't been
    /// set. This should not be used to represent a null value.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
    internal readonly struct Optional<T>
    {
        /// <summary>
        /// Creates an instance of an Optional that represents a given value.
        /// </summary>
        /// <param name="value">The value to be represented in the Optional.</param>
        public Optional(T value)
        {
            // HasValue is true even when value is null. Only default(Optional<T>) is unset, so
            // null means "set to null", not "missing".
            Value = value;
            HasValue = true;
        }

        /// <summary>
        /// Gets the value represented by this Optional.
        /// </summary>
        public T Value { get; }

        /// <summary>
        /// Gets a bool indicating whether this Optional contains a value.
        /// </summary>
        public bool HasValue { get; }

        /// <summary>
        /// Implicitly converts a value to an Optional.
        /// </summary>
        /// <param name="value">The value to be converted into an Optional.</param>
        public static implicit operator Optional<T>(T value)
        {
            // Converting null also yields HasValue true, because this always goes through the
            // value constructor.
            return new Optional<T>(value);
        }
    }
}
