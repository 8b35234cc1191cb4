/*
 * String-backed product key with value equality, usable as a dictionary key. It converts from
 * string implicitly and through a TypeConverter. Equals, GetHashCode and both operators reduce to
 * comparing the wrapped Id with ordinal string equality, and Equals(object) also accepts a bare
 * string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts
{
    [System.Runtime.Serialization.DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Dalrotia.SoftwareUpdater.ServiceLibrary.Spotlight.IntegratedUi.BusinessLayer")]
    [TypeConverter(typeof(ProductIdentifierConverter))]
    public sealed class ProductIdentifier : IEquatable<ProductIdentifier>
    {
        [System.Runtime.Serialization.DataMember]
        public string Id { get; set; }

        public ProductIdentifier(string id)
        {
            Id = id;
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0, which matches Equals treating two null Ids as equal.
            return Id?.GetHashCode() ?? 0;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            // A string argument is equal when it matches Id, so new
            // ProductIdentifier("a").Equals("a") is true.
            return obj is ProductIdentifier objAsIdentifier
                ? Equals(objAsIdentifier)
                : obj is string objAsString && Equals(Id, objAsString);
        }

        public bool Equals(ProductIdentifier other)
        {
            // A null other gives Equals(Id, null), which is true only when this Id is also null.
            return Equals(Id, other?.Id);
        }

        public override string ToString()
        {
            return Id;
        }

        public static bool operator ==(ProductIdentifier lhs, ProductIdentifier rhs)
        {
            // Two null references are equal, and a null reference also equals an instance whose Id
            // is null, because both sides reduce to null Ids.
            return ReferenceEquals(lhs, rhs) || Equals(lhs?.Id, rhs?.Id);
        }

        public static bool operator !=(ProductIdentifier lhs, ProductIdentifier rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Lets a string stand wherever a ProductIdentifier is expected. A null string still yields
        /// an instance, with a null Id.
        /// </summary>
        public static implicit operator ProductIdentifier(string id)
        {
            return new ProductIdentifier(id);
        }
    }
}

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    /// <summary>
    /// Lets TypeDescriptor-based code turn text into ProductIdentifier instances.
    /// </summary>
    public class ProductIdentifierConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Non-string values, including null, go to the base TypeConverter, which throws
            // NotSupportedException for sources it cannot convert.
            if (!(value is string valueAsString))
                return base.ConvertFrom(context, culture, value);

            return new ProductIdentifier(valueAsString);
        }
    }
}
