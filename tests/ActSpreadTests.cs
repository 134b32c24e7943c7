using System.Linq;
using Xunit;

// UnityEngine.Random is one shared generator, so this stays with the engine tests.
[Collection("engine")]
public class ActSpreadTests {
	static int[] Draw(Act act, Cue[] cues, int draws) {
		int[] counts = new int[cues.Length];
		for (int i = 0; i < draws; i++) {
			counts[System.Array.IndexOf(cues, act.GetRandomScriptObject())]++;
		}
		return counts;
	}

	static void Near(int expected, int actual, int tolerance, string what) {
		Assert.True(System.Math.Abs(expected - actual) <= tolerance, what + ": expected about " + expected + ", got " + actual);
	}

	[Fact]
	public void EvenSpreadGivesLessRunEntriesMoreTickets() {
		Cue a = new Cue(), b = new Cue(), c = new Cue();
		Cue[] cues = { a, b, c };
		Act act = new Act(0);
		act.type = Act.Type.Random;
		act.evenSpreadFactor = 2;
		foreach (Cue cue in cues) {
			act.Add(cue);
		}

		// The documented example: run counts 0, 0, 1 and factor 2 give weights 3, 3, 1.
		a.runCount = 0;
		b.runCount = 0;
		c.runCount = 1;
		int[] n = Draw(act, cues, 7000);
		Near(3000, n[0], 250, "a (count 0)");
		Near(3000, n[1], 250, "b (count 0)");
		Near(1000, n[2], 180, "c (count 1)");

		// Same act, the counts moved on: now a is the most run. Tickets from earlier draws must not linger.
		a.runCount = 5;
		c.runCount = 0;
		n = Draw(act, cues, 7000);
		Near(1000, n[0], 180, "a (count 5)");
		Near(3000, n[1], 250, "b (count 0)");
		Near(3000, n[2], 250, "c (count 0)");

		// Memory 4 of 6 entries: only the steps among the 4 most run count, so counts 0..5 with factor 1
		// give 4, 4, 4, 3, 2, 1.
		Cue[] six = Enumerable.Range(0, 6).Select(i => new Cue { runCount = i }).ToArray();
		Act memory = new Act(0);
		memory.type = Act.Type.Random;
		memory.evenSpreadFactor = 1;
		memory.evenSpreadMemory = 4;
		foreach (Cue cue in six.Reverse()) {
			memory.Add(cue);
		}
		n = Draw(memory, six, 18000);
		int[] expected = { 4000, 4000, 4000, 3000, 2000, 1000 };
		for (int i = 0; i < 6; i++) {
			Near(expected[i], n[i], 300, "count " + i);
		}
	}
}
