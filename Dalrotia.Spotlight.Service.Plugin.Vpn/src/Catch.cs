/*
 * Runs a delegate and swallows any exception it throws, logging it as a warning tagged
 * "Catch.All". The generic overload returns the delegate's result, or the supplied default when
 * the delegate throws.
 */
using System;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    public static class Catch
    {
        public static void All(Action action, ILogger logger)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                logger.Warning(e, nameof(Catch) + "." + nameof(All));
            }
        }

        public static T All<T>(Func<T> action, T defaultValue, ILogger logger)
        {
            try
            {
                return action.Invoke();
            }
            catch (Exception e)
            {
                logger.Warning(e, nameof(Catch) + "." + nameof(All));
            }

            // Reached only when the delegate threw.
            return defaultValue;
        }
    }
}
