/*
 * Tests FirstOrEmpty: a match comes back as itself, and no match gives the shared
 * Empty<Item>.Instance with IsEmpty true instead of null.
 */
using System.Collections.Generic;
using Xunit;

namespace Core.Shared.Tests
{
    public class EmptyTests
    {
        private sealed class Item : Empty
        {
            public int Value { get; set; }
        }

        [Fact]
        public void FirstOrEmpty_WithoutMatch_ReturnsTheEmptyInstance()
        {
            var items = new List<Item> { new Item { Value = 1 }, new Item { Value = 2 } };

            var found = items.FirstOrEmpty(x => x.Value == 2);
            var missing = items.FirstOrEmpty(x => x.Value == 3);

            Assert.False(found.IsEmpty);
            Assert.Equal(2, found.Value);
            Assert.True(missing.IsEmpty);
            // Same rather than Equal: the missing result must be that one shared instance.
            Assert.Same(Empty<Item>.Instance, missing);
        }
    }
}
