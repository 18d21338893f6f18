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
			Assert.Equal(new[] { 2, 3 }, new List<int>(buffer));
			Assert.Equal(2, buffer.PopFront());
		}
	}
}
