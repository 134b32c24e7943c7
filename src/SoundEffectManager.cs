/*
 * Plays the game's sound effects through one persistent component that keeps a growing pool of
 * AudioSource components on its own GameObject. Each static Play method returns silently when its
 * clip is unassigned. Otherwise it takes a free source from the pool, routes it to a mixer group,
 * sets the clip and plays it. The alert works differently: StartAlertSound claims one or three
 * sources and holds them in static fields, StopAlertSound fades them out through a coroutine, and
 * PlayerIsOutsideCircle drives mixer parameters in vampire mode. Awake must run before the static
 * calls, since they read the singleton field.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;

public class SoundEffectManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances destroy themselves, so static calls all
    /// reach this one.
    /// </summary>
    public static SoundEffectManager singleton;

    /// <summary>
    /// Its exposed parameters are written by PlayerIsOutsideCircle.
    /// </summary>
    public AudioMixer mixer;
    /// <summary>
    /// Default output group, applied to every source on reset; sounds that set no group of their
    /// own, such as game over and return to circle, play through it.
    /// </summary>
    public AudioMixerGroup sfxGroup;
    public AudioMixerGroup gameStartGroup;
    public AudioMixerGroup newColorGroup;
    public AudioMixerGroup boostGroup;
    public AudioMixerGroup collisionGroup;
    public AudioMixerGroup alertGroup;
    public AudioMixerGroup vampireSirenGroup;
    public AudioMixerGroup vampireNoiseGroup;
    public AudioMixerGroup bombExplosionGroup;
    public AudioMixerGroup bossHurtGroup;
    public AudioMixerGroup highscoreEndGameGroup;
    public AudioMixerGroup highscoreMidGameGroup;
    public AudioMixerGroup modeChangedGroup;
    public AudioMixerGroup menuButtonGroup;
    public AudioMixerGroup menuDeniedGroup;
    public AudioMixerGroup pickupGroup;
    public AudioMixerGroup introVoiceGroup;

    public AudioClip gameStartSound;
    public AudioClip gameOverSound;
    public AudioClip newColorSound;
    public AudioClip playerBoostSound;
    public AudioClip collisionSound;
    public AudioClip returnToCircleSound;
    public AudioClip alertSound;
    public AudioClip vampireSirenIntroSound;
    public AudioClip vampireSirenLoopSound;
    public AudioClip vampireNoiseSound;
    /// <summary>
    /// Sources held by the current alert, null when none is held; ObtainAudioSource skips them, and
    /// StartAlertSound and FadeAlertSound set and clear them together.
    /// </summary>
    private static AudioSource alertAudioSource;
    private static AudioSource sirenIntroAudioSource;
    private static AudioSource sirenLoopAudioSource;
    /// <summary>
    /// The running fade, kept so a new alert can stop it and a repeated stop request does not start
    /// a second one.
    /// </summary>
    private static IEnumerator fadeAlertRoutine;
    public AudioClip bombArmedSound;
    public AudioClip bombExplosionSound;
    public AudioClip bossGunSound;
    public AudioClip bossHurtSound;
    public AudioClip highScoreEndGameSound;
    public AudioClip highScoreMidGameSound;
    public AudioClip modeChangedSound;
    public AudioClip menuButtonPressedSound;
    public AudioClip menuDeniedSound;
    public AudioClip pickupSound;
    public AudioClip skipCreditsSound;
    public AudioClip introVoiceSound;

    /// <summary>
    /// Pool of sources, all components on this GameObject; Awake fills it with five.
    /// </summary>
    private List<AudioSource> sources = new List<AudioSource>();

    #region Public

    /// <summary>
    /// Hands out a reset source; the caller sets clip and group and plays it, and never returns it,
    /// because a source counts as free again once it stops playing.
    /// </summary>
    public static AudioSource Obtain()
    {
        return singleton.ObtainAudioSource();
    }

    #endregion

    #region Private

    void Awake()
    {
        // Keeps only the first instance; a duplicate is destroyed and returns before adding
        // sources or surviving scene loads.
        if (singleton == null) {
            singleton = this;
        }
        else {
            Destroy(gameObject);
            return;
        }

        // Survives scene loads so the pool and alert state persist across scenes.
        DontDestroyOnLoad(gameObject);

        // Pre-creates five sources so the first sounds need not add components; more are added on
        // demand.
        for (int i = 0; i < 5; i++) {
            AudioSource newSource = gameObject.AddComponent<AudioSource>();
            sources.Add(newSource);
            ResetAudioSource(newSource);
        }
    }

    /// <summary>
    /// A source is free once it stops playing, so a looping source stays taken until it is stopped.
    /// The alert's sources stay taken while it holds them, even after a clip has ended, so its fade
    /// never reaches another effect. The pool grows and never shrinks.
    /// </summary>
    private AudioSource ObtainAudioSource()
    {
        for (int i = 0; i < sources.Count; i++) {
            AudioSource source = sources [i];
            if (!source.isPlaying && source != alertAudioSource && source != sirenIntroAudioSource && source != sirenLoopAudioSource) {
                ResetAudioSource(source);
                return source;
            }
        }

        // No free source: grow the pool by one, e.g. a sixth source when all five initial ones are
        // busy or held by the alert.
        AudioSource newSource = gameObject.AddComponent<AudioSource>();
        sources.Add(newSource);
        ResetAudioSource(newSource);
        return newSource;
    }

    /// <summary>
    /// Clears what callers change (pitch, volume, loop, group), so a reused source carries none of
    /// these from its last sound.
    /// </summary>
    private void ResetAudioSource(AudioSource audioSource)
    {
        audioSource.pitch = 1;
        audioSource.volume = 1;
        audioSource.loop = false;
        audioSource.outputAudioMixerGroup = sfxGroup;
    }

    /// <summary>
    /// Each Play method below follows the same path: skip if the clip is null, obtain, route to its
    /// group, set the clip, play.
    /// </summary>
    public static void PlayGameStartSound()
    {
        if (singleton.gameStartSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.gameStartGroup;
        sfxSource.clip = singleton.gameStartSound;
        sfxSource.Play();
    }

    /// <summary>
    /// Keeps the default sfx group set by the reset.
    /// </summary>
    public static void PlayGameOverSound()
    {
        if (singleton.gameOverSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.clip = singleton.gameOverSound;
        sfxSource.Play();
    }

    public static void PlayNewColorSound()
    {
        if (singleton.newColorSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.newColorGroup;
        sfxSource.clip = singleton.newColorSound;
        sfxSource.Play();
    }

    public static void PlayPlayerBoostSound()
    {
        if (singleton.playerBoostSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.boostGroup;
        sfxSource.clip = singleton.playerBoostSound;
        // Random.value lies in 0 to 1, so pitch lands between 0.9 and 1.1.
        sfxSource.pitch = 0.9f + 0.2f * UnityEngine.Random.value;
        sfxSource.Play();
    }

    /// <summary>
    /// Volume grows with speed and caps at 1: speed 0.5 gives 0.325, speed 2 gives min(1.3, 1) = 1.
    /// </summary>
    public static void PlayCollisionSound(float speed, SpawnManager.Mass objectMass)
    {
        if (singleton.collisionSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.collisionGroup;
        sfxSource.clip = singleton.collisionSound;
        sfxSource.volume = Mathf.Min(0.65f * speed, 1f);
        sfxSource.pitch = 0.9f + 0.2f * UnityEngine.Random.value;
        sfxSource.Play();
    }

    /// <summary>
    /// Keeps the default sfx group set by the reset.
    /// </summary>
    public static void PlayReturnToCircleSound()
    {
        if (singleton.returnToCircleSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.clip = singleton.returnToCircleSound;
        sfxSource.Play();
    }

    /// <summary>
    /// Restarts the alert from scratch: cancels any fade in progress, then stops and releases the
    /// previous alert's sources before claiming new ones, so no old siren or fade keeps running.
    /// Returns early when alertSound is unassigned, even in vampire mode, whose clips are separate
    /// fields.
    /// </summary>
    public static void StartAlertSound()
    {
        if (singleton.alertSound == null)
            return;

        if (fadeAlertRoutine != null)
            singleton.StopCoroutine(fadeAlertRoutine);
        fadeAlertRoutine = null;

        if (alertAudioSource != null)
            alertAudioSource.Stop();
        if (sirenIntroAudioSource != null)
            sirenIntroAudioSource.Stop();
        if (sirenLoopAudioSource != null)
            sirenLoopAudioSource.Stop();
        alertAudioSource = null;
        sirenIntroAudioSource = null;
        sirenLoopAudioSource = null;
        
        // Vampire mode layers a looping noise, a one-shot siren intro and a looping siren.
        if (GameManager.IsInVampireMode()) {
            alertAudioSource = Obtain();
            alertAudioSource.outputAudioMixerGroup = singleton.vampireNoiseGroup;
            alertAudioSource.clip = singleton.vampireNoiseSound;
            alertAudioSource.loop = true;
            alertAudioSource.Play();

            // alertAudioSource is assigned before this call, so ObtainAudioSource already excludes
            // it and returns a different source; the same holds for the loop source below.
            sirenIntroAudioSource = Obtain();
            sirenIntroAudioSource.outputAudioMixerGroup = singleton.vampireSirenGroup;
            sirenIntroAudioSource.clip = singleton.vampireSirenIntroSound;
            sirenIntroAudioSource.Play();

            sirenLoopAudioSource = Obtain();
            sirenLoopAudioSource.outputAudioMixerGroup = singleton.vampireSirenGroup;
            sirenLoopAudioSource.clip = singleton.vampireSirenLoopSound;
            sirenLoopAudioSource.loop = true;
            // Scheduled on the audio DSP clock to start when the intro ends, e.g. a 2.5 s intro
            // starts the loop at dspTime + 2.5.
            sirenLoopAudioSource.PlayScheduled(AudioSettings.dspTime + sirenIntroAudioSource.clip.length);
        }
        else {
            // Outside vampire mode a single non-looping alert clip plays.
            alertAudioSource = Obtain();
            alertAudioSource.outputAudioMixerGroup = singleton.alertGroup;
            alertAudioSource.clip = singleton.alertSound;
            alertAudioSource.Play();
        }
    }

    /// <summary>
    /// Starts a fade only when an alert holds a source and no fade is running, so repeated calls
    /// during a fade do nothing.
    /// </summary>
    public static void StopAlertSound()
    {
        if (singleton.alertSound == null)
            return;

        if (fadeAlertRoutine == null && alertAudioSource != null) {
            fadeAlertRoutine = FadeAlertSound();
            singleton.StartCoroutine(fadeAlertRoutine);
        }
    }

    /// <summary>
    /// Lowers volume by 2 per second, so full volume fades in about half a second: at 60 fps each
    /// frame subtracts about 0.033 and 1.0 reaches 0 in roughly 30 frames. Afterwards it stops and
    /// releases all three sources and clears its own handle so a later stop can fade again.
    /// </summary>
    private static IEnumerator FadeAlertSound()
    {
        while (alertAudioSource.volume > 0) {
            // Waits a frame first, so each decrement uses that frame's deltaTime.
            yield return null;
            alertAudioSource.volume -= Time.deltaTime * 2;
            // The siren fields are set together in vampire mode, so checking the intro covers the
            // loop as well.
            if (sirenIntroAudioSource != null) {
                sirenIntroAudioSource.volume = alertAudioSource.volume;
                sirenLoopAudioSource.volume = alertAudioSource.volume;
            }
        }

        alertAudioSource.Stop();
        if (sirenIntroAudioSource != null) {
            sirenIntroAudioSource.Stop();
            sirenLoopAudioSource.Stop();
        }

        alertAudioSource = null;
        sirenIntroAudioSource = null;
        sirenLoopAudioSource = null;
        fadeAlertRoutine = null;
    }

    /// <summary>
    /// Outside vampire mode nothing changes. At distance 2: noise lowpass 10000, siren lowpass
    /// 4300, siren pitch 1.5, alert distance (2 − 1) / 1.9 ≈ 0.53, raw volume −2.87 − 5 = −7.87.
    /// Alert distance reaches its 0.6 cap near 2.14 and raw volume its −15 floor near 3.43; at or
    /// below 1 they stay 0 and −2.87.
    /// </summary>
    public static void PlayerIsOutsideCircle(float distanceFromCircle)
    {
        if (GameManager.IsInVampireMode()) {
            float lowPassNoise = 2000f + 4000f * distanceFromCircle;
            float lowPassSiren = 300f + 2000f * distanceFromCircle;
            float alertVol = distanceFromCircle > 1f ? Mathf.Clamp((distanceFromCircle - 1f) / 1.9f, 0f, 0.6f) : 0f;
            float sirenPitch = 0.5f * (1f + distanceFromCircle);
            float rawAlertVol = distanceFromCircle > 1f ? Mathf.Clamp(-2.87f - (distanceFromCircle - 1f) / 0.2f, -15f, 0f) : -2.87f;

            // These names must be exposed parameters of the mixer; SetFloat on an unexposed name
            // changes nothing.
            singleton.mixer.SetFloat("VampNoiseLowpass", lowPassNoise);
            singleton.mixer.SetFloat("VampSirenLowpass", lowPassSiren);
            singleton.mixer.SetFloat("VampSirenPitch", sirenPitch);
            singleton.mixer.SetFloat("VampAlertDist", alertVol);
            singleton.mixer.SetFloat("VampAlertVol", rawAlertVol);
        }
    }

    /// <summary>
    /// Routed to the explosion group; same pattern as the other plays.
    /// </summary>
    public static void PlayBombExplosionSound()
    {
        if (singleton.bombExplosionSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.bombExplosionGroup;
        sfxSource.clip = singleton.bombExplosionSound;
        sfxSource.Play();
    }

    /// <summary>
    /// Routed to the boss-hurt group.
    /// </summary>
    public static void PlayBossHurtSound()
    {
        if (singleton.bossHurtSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.bossHurtGroup;
        sfxSource.clip = singleton.bossHurtSound;
        sfxSource.Play();
    }

    /// <summary>
    /// End-of-game and mid-game high scores use separate clips and groups.
    /// </summary>
    public static void PlayEndGameHighScoreSound()
    {
        if (singleton.highScoreEndGameSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.highscoreEndGameGroup;
        sfxSource.clip = singleton.highScoreEndGameSound;
        sfxSource.Play();
    }

    public static void PlayMidGameHighScoreSound()
    {
        if (singleton.highScoreMidGameSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.highscoreMidGameGroup;
        sfxSource.clip = singleton.highScoreMidGameSound;
        sfxSource.Play();
    }

    /// <summary>
    /// Routed to the mode-change group.
    /// </summary>
    public static void PlayModeChangedSound()
    {
        if (singleton.modeChangedSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.modeChangedGroup;
        sfxSource.clip = singleton.modeChangedSound;
        sfxSource.Play();
    }

    /// <summary>
    /// Menu press and menu denial use separate clips and groups.
    /// </summary>
    public static void PlayMenuIconPressedSound()
    {
        if (singleton.menuButtonPressedSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.menuButtonGroup;
        sfxSource.clip = singleton.menuButtonPressedSound;
        sfxSource.Play();
    }

    public static void PlayMenuDeniedSound()
    {
        if (singleton.menuDeniedSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.menuDeniedGroup;
        sfxSource.clip = singleton.menuDeniedSound;
        sfxSource.Play();
    }

    /// <summary>
    /// Routed to the pickup group.
    /// </summary>
    public static void PlayPickupSound()
    {
        if (singleton.pickupSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.pickupGroup;
        sfxSource.clip = singleton.pickupSound;
        sfxSource.Play();
    }

    /// <summary>
    /// Sets sfxGroup explicitly, the same group the reset already applied.
    /// </summary>
    public static void PlaySkipCreditsSound()
    {
        if (singleton.skipCreditsSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.sfxGroup;
        sfxSource.clip = singleton.skipCreditsSound;
        sfxSource.Play();
    }

    /// <summary>
    /// Routed to the intro voice group.
    /// </summary>
    public static void PlayIntroVoiceSound()
    {
        if (singleton.introVoiceSound == null)
            return;

        AudioSource sfxSource = Obtain();
        sfxSource.outputAudioMixerGroup = singleton.introVoiceGroup;
        sfxSource.clip = singleton.introVoiceSound;
        sfxSource.Play();
    }

    #endregion

    #region Fake Methods

    /// <summary>
    /// Instance wrappers forward to the static plays, so a reference to this component can trigger
    /// them.
    /// </summary>
    public void PlaySound0()
    {
        PlayNewColorSound();
    }

    public void PlaySound1()
    {
        PlayPlayerBoostSound();
    }

    public void PlaySound2()
    {
        PlayBombExplosionSound();
    }

    public void PlaySound3()
    {
        PlayEndGameHighScoreSound();
    }

    public void PlaySound4()
    {
        PlayBossHurtSound();
    }

    #endregion
}
