using System;
using Core.Shared.Utilities.Dispose;
using Core.Shared.Utilities.Process;
using Xunit;

namespace Core.Shared.Tests
{
    public class ProcessTests
    {
        [Fact]
        public void SingleInstance_RefusesASecondHolderUntilTheNameIsReleased()
        {
            var name = Guid.NewGuid().ToString("N");
            var first = new DisposeStack();
            var second = new DisposeStack();
            using var third = new DisposeStack();

            Assert.True(new SingleInstance(first, name).Register());
            Assert.False(new SingleInstance(second, name).Register());
            second.Dispose();
            first.Dispose();

            Assert.True(new SingleInstance(third, name).Register());
        }
    }
}
