using Xunit;

public class PoolTests {
	class Item : Poolable {
		public bool wasReset;
		public void Reset() { wasReset = true; }
	}

	[Fact]
	public void FixedPoolRunsDry() {
		ObjectPool<Item> pool = new ObjectPool<Item>(1, true);
		Assert.NotNull(pool.Obtain());
		Assert.Null(pool.Obtain());
	}
}
