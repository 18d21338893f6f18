/*
 * Tests the two object pools: a typed prefab pool whose instances live under a parent, and the
 * shared GameObject pool.
 */
using GarraVel;
using UnityEngine;
using Utils;
using Xunit;

namespace Stories.Tests.Framework
{
	public class PoolsTests : EngineTest
	{
		[Fact]
		public void PrefabPoolHandsOutIdleInstancesAndGrowsWhenEmpty()
		{
			var prefab = new GameObject("slot").AddComponent<CanvasGroup>();
			var parent = new GameObject("pool").transform;
			var pool = new PrefabPool<CanvasGroup>(prefab, 1, parent);

			var first = pool.Pop();
			var second = pool.Pop();
			Assert.NotSame(first, second);
			Assert.True(first.gameObject.activeSelf);
			Assert.Same(parent, first.transform.parent);

			var shelf = new GameObject("shelf").transform;
			first.transform.SetParent(shelf, false);
			// The instance was moved under shelf, and Push turns it off and puts it back under the
			// pool's parent.
			pool.Push(first);

			Assert.False(first.gameObject.activeSelf);
			Assert.Same(parent, first.transform.parent);
			Assert.Same(first, pool.Pop());
		}

		[Fact]
		public void GameObjectPoolReusesReturnedInstancesAndDestroysStrangers()
		{
			var prefab = new GameObject("token");
			var pool = GameObjectPool.instance;

			var instance = pool.GetInstance(prefab);
			pool.ReturnInstance(instance);

			Assert.False(instance.activeSelf);
			Assert.Same(instance, pool.GetInstance(prefab));
			Assert.True(instance.activeSelf);

			var stranger = new GameObject("stranger");
			pool.ReturnInstance(stranger);
			// The frame step runs before the check. == null then goes through the engine object's
			// equality, which is true for a destroyed object even though the reference is still
			// set.
			EngineHost.Step();
			Assert.True(stranger == null);
		}
	}
}
