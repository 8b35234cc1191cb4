/*
 * Exposes one fixed message URI, building a new Uri on each read.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Ncp
{
    public static class KnownUris
    {
        public static Uri DalrotiaMessageUri => new Uri("https://local.messages.example/");
    }
}
