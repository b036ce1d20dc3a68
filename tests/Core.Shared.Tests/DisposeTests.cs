/*
 * Tests that the dispose stack disposes in reverse push order and only once, and that
 * DisposableAction runs its first action at once and its second on Dispose. Owner, a
 * DisposableObjectBase, pushes a child action through the DisposeStack it gets from its base. Its
 * entry lands between the entries pushed before and after it.
 */
using System.Collections.Generic;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Utilities.Dispose;
using Xunit;

namespace Core.Shared.Tests
{
    public class DisposeTests
    {
        private sealed class Owner : DisposableObjectBase
        {
            public Owner(IDisposeStack disposeStack, List<string> calls) : base(disposeStack)
            {
                DisposeStack.Push(new DisposableAction(() => calls.Add("owner child")));
            }
        }

        [Fact]
        public void DisposeStack_DisposesInReversePushOrderOnce()
        {
            var calls = new List<string>();
            var disposeStack = new DisposeStack();
            disposeStack.Push(new DisposableAction(() => calls.Add("first")));
            // The Owner itself is not kept; its child action is still disposed through the stack
            // it was given.
            new Owner(disposeStack, calls);
            disposeStack.Push(new DisposableAction(() => calls.Add("last")));

            disposeStack.Dispose();
            // The second Dispose adds nothing, because each entry runs only once.
            disposeStack.Dispose();

            Assert.Equal(new[] { "last", "owner child", "first" }, calls);
        }

        [Fact]
        public void DisposableAction_WithTwoActions_RunsTheFirstNowAndTheSecondOnDispose()
        {
            var calls = new List<string>();

            var disposableAction = new DisposableAction(() => calls.Add("now"), () => calls.Add("dispose"));
            Assert.Equal(new[] { "now" }, calls);
            disposableAction.Dispose();

            Assert.Equal(new[] { "now", "dispose" }, calls);
        }
    }
}
