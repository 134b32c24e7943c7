using UnityEngine;
using Xunit;

public class RollingListTests {
	[Fact]
	public void NumberListKeepsTheLastSizeValues() {
		RollingNumberList list = new RollingNumberList(3);
		Assert.True(float.IsNaN(list.CalculateAverage()));

		list.Add(1);
		list.Add(2);
		list.Add(3);
		list.Add(10);
		Assert.Equal(5f, list.CalculateAverage());
		Assert.Equal(10f, list.CalculateMax());

		// The 10 drops out once three newer values came in.
		list.Add(1);
		list.Add(1);
		list.Add(1);
		Assert.Equal(1f, list.CalculateMax());
		Assert.Equal(1f, list.CalculateAverage());

		list.Clear();
		Assert.True(float.IsNaN(list.CalculateAverage()));
		Assert.Equal(float.MinValue, list.CalculateMax());
	}

	[Fact]
	public void NumberListDifferencesBetweenNeighbours() {
		RollingNumberList list = new RollingNumberList(5);
		list.Add(4);
		Assert.Equal(float.MinValue, list.CalculateMaxDifference(false));

		list.Add(0);
		list.Add(3);
		list.Add(9);
		list.Add(7);
		// Rises: 4->0 -4, 0->3 3, 3->9 6, 9->7 -2.
		Assert.Equal(6f, list.CalculateMaxDifference(false));
		Assert.Equal(0.75f, list.CalculateAverageDifference());

		// Now 3, 9, 7, 0, 9: the rise 0->9 counts unless zeros are skipped (then 3, 9, 7, 9).
		list.Add(0);
		list.Add(9);
		Assert.Equal(9f, list.CalculateMaxDifference(false));
		Assert.Equal(6f, list.CalculateMaxDifference(true));

		// Only one value besides zeros: no difference counts.
		list.Clear();
		list.Add(0);
		list.Add(5);
		list.Add(0);
		Assert.Equal(float.MinValue, list.CalculateMaxDifference(true));

		// The differences telescope to (last - first) / (count - 1): the kept 2, 5, 11 give 4.5.
		RollingNumberList three = new RollingNumberList(3);
		three.Add(100);
		three.Add(2);
		three.Add(5);
		three.Add(11);
		Assert.Equal(4.5f, three.CalculateAverageDifference());
	}

	[Fact]
	public void Vector2ListAveragesTheLastSizeValuesAndCanSkipZeros() {
		RollingVector2List list = new RollingVector2List(3);
		list.Add(new Vector2(30, 30));
		list.Add(new Vector2(2, 4));
		list.Add(Vector2.zero);
		list.Add(new Vector2(4, -2));
		// The first entry dropped out; the zero counts unless skipped.
		Vector2 all = list.CalculateAverage(false);
		Assert.Equal(2f, all.x, 5);
		Assert.Equal(2f / 3f, all.y, 5);
		Assert.Equal(new Vector2(3, 1), list.CalculateAverage(true));

		list.Clear();
		list.Add(Vector2.zero);
		Assert.Equal(Vector2.zero, list.CalculateAverage(false));
		Vector2 none = list.CalculateAverage(true);
		Assert.True(float.IsNaN(none.x) && float.IsNaN(none.y));
	}
}
