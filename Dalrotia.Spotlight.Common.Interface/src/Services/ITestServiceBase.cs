/*
 * Covers each call shape: no args, args, a throwing call, void calls, and an async call. The async
 * call's immediate reply is a DefaultResponse, while its result is typed to arrive through
 * TestWithArgsAsyncFinished as the same TestServiceArgs type.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface ITestServiceBase
    {
        event EventHandler<TestServiceArgs> TestWithArgsAsyncFinished;

        TestServiceResponse TestNoArgs();
        TestServiceResponse TestWithArgs(TestServiceArgs args);
        TestServiceResponse TestWhichExcepts();
        DefaultResponse TestWithArgsAsync(TestServiceArgs args);
        void VoidTestNoArgs();
        void VoidTestWithArgs(TestServiceArgs args);
    }
}
