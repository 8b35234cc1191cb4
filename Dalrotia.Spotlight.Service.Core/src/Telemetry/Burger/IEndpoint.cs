/*
 * Builds a Uri for the given integer event type.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger
{
    interface IEndpoint
    {
        Uri Create(int eventType);
    }
}
