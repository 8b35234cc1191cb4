/*
 * Declares the gateway that API wrappers run SDK work through: each Invoke variant returns the
 * delegate's value or an EpSdkError, and the trusted and admin variants hand the delegate an
 * IMessenger.
 */
using System;
using MessageRpc.Net;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    internal interface IEpSdkApi
    {
        event EventHandler Connected;
        
        Functional.Result<TOut, EpSdkError> Invoke<TOut>(Func<TOut> action);

        Functional.Result<TOut, EpSdkError> InvokeAsTrusted<TOut>(Func<IMessenger, TOut> action);

        Functional.Result<TOut, EpSdkError> InvokeAsAdmin<TOut>(Func<IMessenger, TOut> action);
    }
}
