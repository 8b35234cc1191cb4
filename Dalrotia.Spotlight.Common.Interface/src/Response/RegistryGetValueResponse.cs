/*
 * Response carrying one untyped Data value and a separate ContainsValue flag, so null data and
 * absence can differ.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    [Serializable]
    public class RegistryGetValueResponse : DefaultResponse
    {
        public object Data { get; set; }

        public bool ContainsValue { get; set; }
    }
}
