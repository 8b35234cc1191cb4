/*
 * Defines interop value types for native calls. BOOL holds a raw Int32 where any nonzero value
 * means true, and PSTR wraps a byte pointer that is compared by address.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;

namespace Dalrotia.Common.Crypto.Win32
{
    /// <summary>
    /// Standard Windows BOOL
    /// </summary>
    public struct BOOL
    {
        public BOOL(Boolean value)
        {
            Value = value ? 1 : 0;
        }

        public BOOL(Int32 value)
        {
            Value = value;
        }

        public Int32 Value {get;}

        /// <summary>
        /// Any nonzero value converts to true, so a BOOL built from 2 reads as true while its Value
        /// stays 2.
        /// </summary>
        public static implicit operator Boolean(BOOL value)
        {
            return value.Value != 0 ? true : false;
        }
        public static implicit operator BOOL(Boolean value)
        {
            return new BOOL(value);
        }
        /// <summary>
        /// This conversion is explicit because it keeps the raw integer rather than normalising it
        /// to 0 or 1.
        /// </summary>
        public static explicit operator BOOL(Int32 value)
        {
            return new BOOL(value);
        }
    }

    /// <summary>
    /// Standard Windows string
    /// </summary>
    [DebuggerDisplay("{_value}")]
    public unsafe struct PSTR : IEquatable<PSTR>
    {
        public readonly byte* _value;
        public PSTR(byte* value)
        {
            _value = value;
        }
        public static implicit operator byte*(in PSTR value)
        {
            return value._value;
        }
        public static implicit operator PSTR(byte* value)
        {
            return new PSTR(value);
        }

        /// <summary>
        /// Two PSTRs are equal only when they hold the same address, so identical text at different
        /// addresses compares unequal.
        /// </summary>
        public bool Equals(PSTR other)
        {
            return _value == other._value;
        }

        public override bool Equals(object obj)
        {
            if (obj is PSTR typed)
            {
                return Equals(typed);
            }
            return false;
        }

        /// <summary>
        /// The hash is the address cast to int. On 64-bit this drops the upper bits, but equal
        /// pointers still give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return ((int)_value);
        }
    }
}
