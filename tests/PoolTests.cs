using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PoolTests {
	class Item : Poolable {
		public int resets;
		public void Reset() { resets++; }
	}

	[Fact]
	public void FixedPoolRunsDryReusesLastFreedAndDropsExtras() {
		ObjectPool<Item> pool = new ObjectPool<Item>(2, true);
		Item a = pool.Obtain();
		Item b = pool.Obtain();
		Assert.NotNull(a);
		Assert.NotNull(b);
		Assert.NotSame(a, b);
		Assert.Null(pool.Obtain());

		// Obtain takes from the end of the free list: the last freed comes back first.
		pool.Free(a);
		pool.Free(b);
		Assert.Equal(1, a.resets);
		Assert.Same(b, pool.Obtain());
		pool.Free(b);

		// A full fixed pool resets a stranger but does not keep it.
		Item extra = new Item();
		pool.Free(extra);
		Assert.Equal(1, extra.resets);
		Assert.Equal(2, pool.NumberOfFreeObjects());
		Assert.DoesNotContain(extra, new[] { pool.Obtain(), pool.Obtain() });
		Assert.Null(pool.Obtain());
	}

	[Fact]
	public void GrowingPoolMakesObjectsAndCountsThemInSize() {
		ObjectPool<Item> pool = new ObjectPool<Item>(1);
		List<Item> items = new List<Item> { pool.Obtain(), pool.Obtain(), pool.Obtain() };
		Assert.All(items, Assert.NotNull);
		Assert.Equal(3, items.Distinct().Count());
		Assert.Equal(3, pool.size);
		Assert.Equal(0, pool.NumberOfFreeObjects());

		pool.FreeAll(items);
		Assert.Equal(3, pool.NumberOfFreeObjects());
		Assert.All(items, i => Assert.Equal(1, i.resets));
	}

	[Fact]
	public void ClearFreeObjectsKeepsTheFirstFreedAndLowersTheCap() {
		ObjectPool<Item> pool = new ObjectPool<Item>(3, true);
		Item a = pool.Obtain(), b = pool.Obtain(), c = pool.Obtain();
		pool.Free(a);
		pool.Free(b);
		pool.Free(c);

		pool.ClearFreeObjects(1);
		Assert.Equal(1, pool.NumberOfFreeObjects());
		Assert.Equal(1, pool.size);
		Assert.Same(a, pool.Obtain());
		Assert.Null(pool.Obtain());

		// The lowered size caps a fixed pool: only one of two freed objects is kept.
		pool.Free(b);
		pool.Free(c);
		Assert.Equal(1, pool.NumberOfFreeObjects());

		pool.ClearFreeObjects(-5);
		Assert.Equal(0, pool.NumberOfFreeObjects());
		Assert.Equal(0, pool.size);
	}
}

[Collection("engine")]
public class GameObjectPoolTests {
	static GameObjectPool MakePool(GameObject prefab, int size, bool fixedSize) {
		GameObject go = new GameObject(prefab.name + " Pool");
		go.SetActive(false);
		GameObjectPool pool = go.AddComponent<GameObjectPool>();
		pool.pooledObject = prefab;
		pool.size = size;
		pool.fixedSize = fixedSize;
		go.SetActive(true);
		return pool;
	}

	static List<GameObject> Instances(GameObject prefab) {
		return EngineHost.Objects.Where(o => o.name == prefab.name + "(Clone)").ToList();
	}

	static void Cleanup(GameObject prefab, GameObjectPool pool) {
		foreach (GameObject o in Instances(prefab)) {
			Object.Destroy(o);
		}
		Object.Destroy(pool.gameObject);
		EngineHost.Frame(RuleScene.FrameTime);
	}

	[Fact]
	public void FixedPoolBuildsUpFrontAndRunsDryGrowingPoolCountsGrowth() {
		GameObject prefab = EngineHost.Asset("Fixed Pooled");
		GameObjectPool pool = MakePool(prefab, 2, true);
		Assert.Equal(2, Instances(prefab).Count);
		Assert.All(Instances(prefab), o => Assert.False(o.activeSelf));

		GameObject a = pool.Obtain();
		GameObject b = pool.Obtain();
		Assert.NotNull(a);
		Assert.NotNull(b);
		Assert.NotSame(a, b);
		Assert.False(a.activeSelf);
		Assert.Null(pool.Obtain());
		Assert.Equal(2, pool.NumberOfUsedObjects());
		Assert.Equal(2, Instances(prefab).Count);
		Cleanup(prefab, pool);

		GameObject growPrefab = EngineHost.Asset("Growing Pooled");
		GameObjectPool growing = MakePool(growPrefab, 1, false);
		List<GameObject> used = new List<GameObject> { growing.Obtain(), growing.Obtain(), growing.Obtain() };
		Assert.Equal(3, used.Where(o => o != null).Distinct().Count());
		Assert.All(used, o => Assert.False(o.activeSelf));
		Assert.Equal(3, growing.size);
		Assert.Equal(3, growing.NumberOfUsedObjects());

		// SetSize counts from the real number of instances (3), so 5 adds two, not four.
		growing.SetSize(5);
		Assert.Equal(2, growing.NumberOfFreeObjects());
		Assert.Equal(5, Instances(growPrefab).Count);
		Cleanup(growPrefab, growing);
	}

	[Fact]
	public void ShrinkingDestroysOnlyFreeObjectsAndFixedPoolKeepsNoMoreThanSize() {
		GameObject prefab = EngineHost.Asset("Shrunk Pooled");
		GameObjectPool pool = MakePool(prefab, 10, true);
		List<GameObject> used = Enumerable.Range(0, 4).Select(i => pool.Obtain()).ToList();
		Assert.Equal(6, pool.NumberOfFreeObjects());

		// 10 to 4 with 6 free destroys 2 free objects and leaves those in use alone.
		pool.SetSize(4);
		EngineHost.Frame(RuleScene.FrameTime);
		Assert.Equal(4, pool.NumberOfFreeObjects());
		Assert.Equal(8, Instances(prefab).Count);
		Assert.All(used, o => Assert.True(o != null));

		// Freeing the 4 in use into a full pool of size 4: the queue stays at 4.
		foreach (GameObject o in used) {
			pool.Free(o);
		}
		RuleScene.Wait(0.2f);
		Assert.Equal(4, pool.NumberOfFreeObjects());
		Assert.Equal(0, pool.NumberOfUsedObjects());

		// Growing by SetSize adds new inactive objects to the queue.
		pool.SetSize(6);
		Assert.Equal(6, pool.NumberOfFreeObjects());
		Assert.Equal(6, Instances(prefab).Count);
		Cleanup(prefab, pool);
	}

	[Fact]
	public void FreedObjectRejoinsOnlyAfterAFrameAndAFixedStep() {
		GameObject prefab = EngineHost.Asset("Freed Pooled");
		GameObjectPool pool = MakePool(prefab, 1, true);
		GameObject obj = pool.Obtain();
		obj.SetActive(true);

		pool.Free(obj);
		Assert.False(obj.activeSelf);
		Assert.Equal(0, pool.NumberOfFreeObjects());
		Assert.Null(pool.Obtain());

		// This frame runs fixed steps, but they come before the frame wait ends, so they do not count.
		EngineHost.Frame(0.05f);
		Assert.Equal(0, pool.NumberOfFreeObjects());

		EngineHost.Frame(0.05f);
		Assert.Equal(1, pool.NumberOfFreeObjects());
		Assert.Same(obj, pool.Obtain());
		Cleanup(prefab, pool);
	}
}
