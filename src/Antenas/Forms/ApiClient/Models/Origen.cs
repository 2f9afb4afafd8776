using Antenas.Model.Models;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.Json;

namespace Antenas.Forms.ApiClient.Models
{
    public readonly partial struct Origen : IEquatable<Origen>
    {
        /// <summary>
        /// Any int is accepted. Zero and One are only named values, and two instances are equal
        /// exactly when their ints are equal.
        /// </summary>
        private readonly int _value;
        private const int ZeroValue = 0;
        private const int OneValue = 1;

        /// <summary> Initializes a new instance of <see cref="Origen"/>. </summary>
        public Origen(int value)
        {
            _value = value;
        }

        /// <summary>
        /// These are created once and shared. Since this is a readonly struct, every use gets a
        /// copy of the value.
        /// </summary>
        public static Origen Zero { get; } = new Origen(ZeroValue);
        public static Origen One { get; } = new Origen(OneValue);
        /// <summary> Determines if two <see cref="Origen"/> values are the same. </summary>
        public static bool operator ==(Origen left, Origen right) => left.Equals(right);
        /// <summary> Determines if two <see cref="Origen"/> values are not the same. </summary>
        public static bool operator !=(Origen left, Origen right) => !left.Equals(right);
        /// <summary> Converts an int to a <see cref="Origen"/>. </summary>
        public static implicit operator Origen(int value) => new Origen(value);

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Equals(object obj) => obj is Origen other && Equals(other);
        /// <inheritdoc />
        public bool Equals(Origen other) => _value.Equals(other._value);

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetHashCode() => _value.GetHashCode();
        /// <inheritdoc />
        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
    }
}
