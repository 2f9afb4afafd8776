using Antenas.Model.Models;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.Json;

namespace Antenas.Forms.ApiClient.Models
{
    public readonly partial struct TipoMccMnc : IEquatable<TipoMccMnc>
    {
        /// <summary>
        /// Any int is accepted. Zero, One and Two are the only named values, and equality compares
        /// the raw int alone.
        /// </summary>
        private readonly int _value;
        private const int ZeroValue = 0;
        private const int OneValue = 1;
        private const int TwoValue = 2;

        /// <summary> Initializes a new instance of <see cref="TipoMccMnc"/>. </summary>
        public TipoMccMnc(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Shared, preset instances. Comparing against them with == compares the underlying int.
        /// </summary>
        public static TipoMccMnc Zero { get; } = new TipoMccMnc(ZeroValue);
        public static TipoMccMnc One { get; } = new TipoMccMnc(OneValue);
        public static TipoMccMnc Two { get; } = new TipoMccMnc(TwoValue);
        /// <summary> Determines if two <see cref="TipoMccMnc"/> values are the same. </summary>
        public static bool operator ==(TipoMccMnc left, TipoMccMnc right) => left.Equals(right);
        /// <summary> Determines if two <see cref="TipoMccMnc"/> values are not the same. </summary>
        public static bool operator !=(TipoMccMnc left, TipoMccMnc right) => !left.Equals(right);
        /// <summary> Converts an int to a <see cref="TipoMccMnc"/>. </summary>
        public static implicit operator TipoMccMnc(int value) => new TipoMccMnc(value);

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Equals(object obj) => obj is TipoMccMnc other && Equals(other);
        /// <inheritdoc />
        public bool Equals(TipoMccMnc other) => _value.Equals(other._value);

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetHashCode() => _value.GetHashCode();
        /// <inheritdoc />
        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
    }
}
