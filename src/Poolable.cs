/// <summary>
/// An object ObjectPool can reuse; Reset runs each time it goes back into the pool.
/// </summary>
public interface Poolable {
	void Reset();
}
