using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Dalrotia.Spotlight.Common.Utils;

/// <example>
///     <code>
/// var singleInstanceFactory = TestHelper.DefaultContainer.GetInstance(typeof (ISingleInstanceFactory)) as ISingleInstanceFactory;
/// using (var isSingleInstance = singleInstanceFactory.CreateGlobal(ProductDefinitions.UpdaterMutexName))
/// {
///    if (!isSingleInstance.IsFirst)
///    {
///        return;    
///    }
///    // Do something ...
/// }
/// </code>
/// </example>
internal class SingleInstanceFactory : ISingleInstanceFactory
{
    public ISingleInstance Create(string name)
    {
        return new SingleInstance(name);
    }

    public ISingleInstance CreateGlobal(string name)
    {
        return new GlobalSingleInstance(name);
    }
}

/// <summary>
///     Provide a single instance checker between multiple session. Does not require token.
/// </summary>
/// <example>
/// <code>
/// using (ISingleInstance singleInstance = new GlobalSingleInstance(name))
/// {
///    if (!singleInstance.IsFirst)
///    {
///        return;    
///    }
///    // Do something ...
/// }
/// </code>
/// </example>
internal sealed class GlobalSingleInstance : ISingleInstance
{
    private readonly Mutex _mutex;
    private readonly bool _isFirst;
    private readonly bool _hasOwnership;

    /// <summary>
    ///     If the creation was successful, we can check if it's the first instance.
    ///     The ownership of the mutex is tried to be caught, in case of success, the caught mutex will be
    ///     released in the dispose method.
    /// </summary>
    /// <param name="name">The name of the mutex.</param>
    public GlobalSingleInstance(string name)
    {
        var everyoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
        var rule = new MutexAccessRule(everyoneSid, MutexRights.FullControl, AccessControlType.Allow);
        var security = new MutexSecurity();
        security.AddAccessRule(rule);
        // Full control for Everyone lets processes in other sessions and accounts open the same
        // Global mutex instead of failing with access denied.
        _mutex = new Mutex(false, GetUniformName(name), out _isFirst, security);
        if (_isFirst)
        {
            // Zero timeout: ownership is only tried, never waited for. A creator that fails to
            // acquire still counts as not first.
            _hasOwnership = _mutex.WaitOne(TimeSpan.Zero);
        }
    }

    /// <summary>
    /// Both must hold: created by this call and owned by this thread.
    /// </summary>
    public bool IsFirst => _isFirst && _hasOwnership;

    /// <summary>
    /// Example: "X" becomes "Global\X@abff403a-9b56-48e6-8753-10fb19692501", visible across all
    /// sessions.
    /// </summary>
    public static string GetUniformName(string name) => $"Global\\{name}@{SingleInstance.VendorGuid}";

    #region IDisposable implementation
    public void Dispose()
    {
        // ReleaseMutex throws if this thread does not own the mutex, so only an acquired mutex is
        // released; Dispose must run on the acquiring thread.
        if (_hasOwnership)
            _mutex.ReleaseMutex();

        _mutex.Dispose();
    }

    #endregion
}

/// <summary>
///     Provide a single instance checker without token usage, can be only local.
/// </summary>
/// <example>
/// <code>
/// using(ISingleInstance singleInstance = new SingleInstance(name))
/// {
///    if (!singleInstance.IsFirst)
///        return;
///    // Do something...
/// }
/// </code>
/// </example>
internal sealed class SingleInstance : ISingleInstance
{
    public const string VendorGuid = "abff403a-9b56-48e6-8753-10fb19692501";
    private readonly Mutex _mutex;
    private readonly bool _isFirst;
    private readonly bool _hasOwnership;

    /// <summary>
    ///     If the creation was successful, we can check if it's the first instance.
    ///     The ownership of the mutex is tried to be caught, in case of success, the caught mutex will be
    ///     released in the dispose method.
    /// </summary>
    /// <param name="name">The name of the mutex.</param>
    public SingleInstance(string name)
    {
        // No prefix, so the name lives in the session-local namespace and only guards one session.
        _mutex = new Mutex(false, name + $"@{VendorGuid}", out _isFirst);
        if (_isFirst)
        {
            _hasOwnership = _mutex.WaitOne(TimeSpan.Zero);
        }
    }

    /// <summary>
    ///     True if ownership is obtained and the running process/thread is the first.
    /// </summary>
    public bool IsFirst => _isFirst && _hasOwnership;

    #region IDisposable implementation
    public void Dispose()
    {
        if (_hasOwnership)
            _mutex.ReleaseMutex();

        _mutex.Dispose();
    }

    #endregion
}
