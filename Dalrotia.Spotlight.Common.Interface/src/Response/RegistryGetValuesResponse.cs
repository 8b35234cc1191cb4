/*
 * Response listing name and untyped data pairs; RegistryValue is a mutable struct, so list items
 * come back as copies and must be replaced, not edited in place.
 */
namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class RegistryGetValuesResponse : DefaultResponse
    {
        public List<RegistryValue> Values { get; set; }
    }

    public struct RegistryValue
    {
        public string Name { get; set; }

        public object Data { get; set; }
    }
}
