/*
 * Unit tests of the collection helpers: natural-order string sorting, a fixed-size ring buffer,
 * and two caches with a size limit.
 */
using System.Collections.Generic;
using GarraVel;
using GarraVel.Collections;
using Xunit;

namespace Stories.Tests.Framework
{
	public class CollectionsTests
	{
		[Fact]
		public void AlphanumComparerOrdersDigitRunsByValue()
		{
			var names = new List<string> { "chapter10", "chapter2", "chapter1" };
			names.Sort(new AlphanumComparatorFast());
			Assert.Equal(new[] { "chapter1", "chapter2", "chapter10" }, names);
		}

		[Fact]
		public void CircularBufferDropsOldestWhenFull()
		{
			var buffer = new CircularBuffer<int>(2);
			buffer.PushBack(1);
			buffer.PushBack(2);
			buffer.PushBack(3);
			// With capacity 2, pushing 3 drops 1, the oldest.
			Assert.Equal(new[] { 2, 3 }, new List<int>(buffer));
			Assert.Equal(2, buffer.PopFront());
		}

		[Fact]
		public void StrongCacheEvictsTheLeastRecentlyUsedEntry()
		{
			var cache = new StrongCache<string, string>(2);
			cache.Set("a", "A");
			cache.Set("b", "B");
			// Reading a makes it the most recently used entry, so adding c evicts b.
			Assert.Equal("A", cache.Get("a"));

			cache.Set("c", "C");

			Assert.Null(cache.Get("b"));
			Assert.Equal("A", cache.Get("a"));
			Assert.Equal("C", cache.Get("c"));
			Assert.Equal(2, cache.Count);
		}

		[Fact]
		public void RamCacheKeepsEvictedValuesWhileTheyAreStillAlive()
		{
			var cache = new RAMCache<string, object>(1);
			object first = new object(), second = new object();
			cache.Set("first", first);
			cache.Set("second", second);

			// With capacity 1, adding second pushed first out, yet the test still holds first and
			// the cache returns it.
			Assert.Same(first, cache.Get("first"));
			Assert.True(cache.Remove("second"));
			Assert.Null(cache.Get("second"));
		}
}
}
