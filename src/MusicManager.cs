/*
 * Keeps a single music controller alive across scene loads and destroys any later copies. Static
 * methods reach the LoopingMusicPlayer through that instance. Each LateUpdate moves a curve time
 * toward 0 or 1, in the direction EnableLowPass sets, over lowPassCurveDuration seconds, and
 * writes the resulting cutoff to the mixer's "LowpassFreq" parameter. Tracks are chosen by index
 * into parallel arrays of intros, intro lengths, clips, loop times and mixer groups. Credits play
 * a one-off clip and then resume the current track.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MusicManager : MonoBehaviour {
	private const float lowFrequency = 1000;
	private static MusicManager singleton;
	private static float normalFrequency;

	public AnimationCurve lowPassFrequencyCurve;
	public float lowPassCurveDuration = 1.0f;
	private float lowPassCurveTime = 1.0f;
	private float lowPassCurveTimeStep;
	private static float frequencyAnimationDirection;

	public AudioClip[] tracks;
	public AudioClip[] intros;
	public float[] loopTimes;
	public float[] introLengths;
	public AudioMixerGroup[] mixerGroups;

	private LoopingMusicPlayer musicPlayer;
	private static int currentTrack = -1;

	public AudioMixer mixer;

	public AudioClip creditsTrack;
	public AudioMixerGroup creditsGroup;

	void Awake() {
		if (singleton == null) {
			singleton = this;
		} else {
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);

		musicPlayer = GetComponent<LoopingMusicPlayer>();

		normalFrequency = 22000;

		// Using the reciprocal makes the curve time cross the full 0 to 1 range in
		// lowPassCurveDuration seconds; a duration of 0.5 gives a step of 2 per second.
		lowPassCurveTimeStep = 1.0f / lowPassCurveDuration;
	}

	void Start () {
		
	}
	
	// Update is called once per frame
	void LateUpdate () {
		float min = lowFrequency;

		if (GameManager.IsInVampireMode() && GameManager.isGamePlaying) {
			// In vampire mode during play the lowest cutoff rises with gameOverTimeRatio; at a
			// ratio of 0.5 it becomes 1000 + 21000 * 0.5 * 0.7 = 8350 Hz.
			min += (normalFrequency - lowFrequency) * GameManager.gameOverTimeRatio * 0.7f;
		}

		lowPassCurveTime += frequencyAnimationDirection * lowPassCurveTimeStep * Time.deltaTime;

		// The direction drops to 0 once the end it was heading for is reached, and the clamp below
		// keeps the overshoot of the last frame in range.
		if (lowPassCurveTime >= 1 && frequencyAnimationDirection > 0) {
			frequencyAnimationDirection = 0;
		} else if (lowPassCurveTime <= 0 && frequencyAnimationDirection < 0) {
			frequencyAnimationDirection = 0;
		}

		lowPassCurveTime = Mathf.Clamp(lowPassCurveTime, 0, 1);

		// Curve value 0 gives the lowest cutoff and 1 gives 22000 Hz, the fully open filter.
		float freq = min + lowPassFrequencyCurve.Evaluate(lowPassCurveTime) * (normalFrequency - min); 

		mixer.SetFloat("LowpassFreq", freq);
	}

	public static void EnableLowPass(bool enable) {
		// Enabling moves the curve time toward 0, the low cutoff, and disabling moves it toward 1.
		frequencyAnimationDirection = enable ? -1 : 1;
	}

	public static void SetTrack(int track) {
		// currentTrack is static and starts at -1, so the first call always loads a track and
		// repeated calls with the same index are ignored.
		if (track == currentTrack) {
			return;
		}

		currentTrack = track;

		singleton.musicPlayer.SetTrack(singleton.intros[track], singleton.introLengths[track], singleton.tracks[track], singleton.loopTimes[track], singleton.mixerGroups[track]);
	}

	public static void PlayCreditsTrack() {
		singleton.musicPlayer.SetBasicTrack(singleton.creditsTrack, singleton.creditsGroup, delegate(bool obj) {
			// When the credits clip finishes, the player is handed the current track again with
			// the same parallel-array entries that SetTrack uses.
			singleton.musicPlayer.SetTrack(singleton.intros[currentTrack], singleton.introLengths[currentTrack], singleton.tracks[currentTrack], singleton.loopTimes[currentTrack], singleton.mixerGroups[currentTrack]);
		});
	}

	public static void CancelCreditsTrack() {
		singleton.musicPlayer.CancelBasicTrack();
		singleton.musicPlayer.SetTrack(singleton.intros[currentTrack], singleton.introLengths[currentTrack], singleton.tracks[currentTrack], singleton.loopTimes[currentTrack], singleton.mixerGroups[currentTrack]);
	}

	public static void SetPitch(float pitch) {
		singleton.musicPlayer.SetPitch(pitch);
	}
}
