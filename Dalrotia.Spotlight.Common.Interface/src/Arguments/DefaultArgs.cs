/*
 * Serializable common base that the argument messages here derive from, adding no members.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class DefaultArgs : DefaultMessage
    {
    }
}
