using System;
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.LoadPatchDatabase;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.OpswatInterface;
using Xunit;

namespace Spotlight.Tests.Opswat
{
    public class OpswatSdkCallTests
    {
        [Fact]
        public void ProductInfo_IsAskedWithTheSignatureAndBothFlags_AndTheSdkReplyOrErrorComesBackUnchanged()
        {
            var reply = new Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetProductInfo.GetProductInfoOutput();
            var sdk = new RecordingSdk(input => reply);
            var core = new OpswatCore(sdk);

            Assert.Same(reply, core.GetProductInfo(3039, true, false).Match(output => output, _ => null));
            var request = Assert.IsType<Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetProductInfo.Input>(Assert.Single(sdk.Requests));
            Assert.Equal(MethodId.GetProductInfo, request.Method);
            Assert.Equal(3039, request.Signature);
            Assert.True(request.RunDetection);
            Assert.False(request.DetectUserInstalledMode);

            var error = new OpswatSdkError(ReturnCode.Timeout, "no answer");
            var manageability = new OpswatManageability(new RecordingSdk(input => error));
            Assert.Same(error, manageability.GetMissingPatches(1103).Match(_ => null, e => e));
        }

        [Fact]
        public void SupportedSignatures_AreTheDatabasesSupportedAndSelfUpdatingOnes_ReadOnceUntilInvalidated()
        {
            var sdk = new RecordingSdk(input => new LoadPatchDatabaseOutput
            {
                Details = new Details { SupportSignatures = new[] { 3039, 1103 }, SelfUpdateSignatures = new[] { 77 } }
            });
            var signatures = new SupportedSignatureSet(new SupportedSignaturesProvider(new OpswatVulnerability(sdk)));

            Assert.True(signatures.IsSupported(3039));
            Assert.True(signatures.IsSupported(77));
            Assert.False(signatures.IsSupported(5));
            var request = Assert.IsType<Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.LoadPatchDatabase.Input>(Assert.Single(sdk.Requests));
            Assert.Equal(MethodId.LoadPatchDatabase, request.Method);
            Assert.Equal(1, request.CheckOnly);

            signatures.Invalidate();
            signatures.IsSupported(5);
            Assert.Equal(2, sdk.Requests.Count);
        }

        [Fact]
        public void SupportedSignatures_WhenTheSdkCannotTell_EveryProductCountsAsSupported()
        {
            var sdk = new RecordingSdk(input => new OpswatSdkError(ReturnCode.GENERIC_FAILURE, "no database"));
            var signatures = new SupportedSignatureSet(new SupportedSignaturesProvider(new OpswatVulnerability(sdk)));

            Assert.True(signatures.IsSupported(5));
        }

        /// <summary>
        /// Plays the SDK: records each request and answers with the reply (or error) the test gives.
        /// </summary>
        private sealed class RecordingSdk : IOpswatSdkApi
        {
            private readonly Func<DefaultInput, object> _answer;

            public RecordingSdk(Func<DefaultInput, object> answer)
            {
                _answer = answer;
            }

            public List<DefaultInput> Requests { get; } = new List<DefaultInput>();

            public Result<TOutput, OpswatSdkError> Invoke<TInput, TOutput>(IOpswatMethodInfo<TInput, TOutput> methodInfo)
                where TInput : DefaultInput
                where TOutput : OutputBase
            {
                Requests.Add(methodInfo.Input);
                var answer = _answer(methodInfo.Input);
                return answer is OpswatSdkError error
                    ? Result<TOutput, OpswatSdkError>.Error(error)
                    : Result<TOutput, OpswatSdkError>.Success((TOutput)answer);
            }
        }
    }
}
