using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.JSInterpreter;
using Jint.Runtime;
using Xunit;

namespace Spotlight.Tests.Oxygen
{
    public class ScriptContextFactoryTests
    {
        private readonly ScriptContextFactory _factory;

        public ScriptContextFactoryTests()
        {
            var config = new OxygenConfiguration();
            _factory = new ScriptContextFactory(config, new ScriptLogger(config));
        }

        public class Product
        {
            public string Name { get; set; }
            public int Days { get; set; }
        }

        [Fact]
        public async Task ScriptsRunAsOneProgramWithHostObjects()
        {
            var context = await _factory.CreateContext(
                new (string, object)[] { ("product", new Product { Name = "Spotlight", Days = 10 }) },
                new[] { "function remaining(used) { return product.Days - used; }", "console.log('loaded', product.Name); product.Name + '!'" },
                CancellationToken.None);

            Assert.Equal("Spotlight!", context.GetLastCompletionResults());

            await context.Invoke("remaining", 3);
            Assert.Equal(7d, context.GetLastCompletionResults());
        }

        [Fact]
        public async Task FailedRunFaultsAndKeepsThePreviousResult()
        {
            var context = await _factory.CreateContext(new (string, object)[0], new[] { "1 + 1" }, CancellationToken.None);

            Assert.Equal("bad rule", (await Assert.ThrowsAsync<JavaScriptException>(() => context.Execute("throw new Error('bad rule')"))).Message);
            await Assert.ThrowsAsync<JavaScriptException>(() => context.Invoke("notDefined"));
            Assert.Equal(2d, context.GetLastCompletionResults());
        }

        [Fact]
        public async Task CancelledTokenStopsARunningScript()
        {
            using (var cts = new CancellationTokenSource(TimeSpan.FromMilliseconds(200)))
            {
                await Assert.ThrowsAsync<ExecutionCanceledException>(() => _factory.CreateContext(new (string, object)[0], new[] { "while (true) {}" }, cts.Token));
            }
        }
    }
}
