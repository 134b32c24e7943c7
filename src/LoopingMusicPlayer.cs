/*
 * Plays music on two alternating AudioSources scheduled on the DSP clock, so an optional intro
 * flows into a main clip that repeats without gaps. SetTrack fades out current audio in a
 * coroutine, then schedules the first clip. Update then schedules the main clip on the idle source
 * shortly before nextEventTime and advances that time by mainLength. SetBasicTrack instead plays
 * one clip on the first source, cancels any pending SetTrack, and can fire a callback one second
 * before the clip ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using System;

public class LoopingMusicPlayer: MonoBehaviour {

    public AudioMixerGroup mixerGroup;

    private AudioSource[] sources;
    private int currentSource;
    private AudioClip mainClip;
    private float mainLength = 10f;
    /// <summary>
    /// DSP time at which the next clip must start; double.MaxValue means nothing is due.
    /// </summary>
    private double nextEventTime;
    private float fadeSpeed = 5f;
    private float extraScheduleDuration = 2f;
    
    private bool isPlaying;
    private bool isPlayingBasicTrack;

    private IEnumerator setTrack;
    private IEnumerator callbackRoutine;

    private void Awake() {
        sources = new AudioSource[] {
            gameObject.AddComponent<AudioSource>(),
            gameObject.AddComponent<AudioSource>()
        };
    }

    public void SetTrack(AudioClip intro, float introLength, AudioClip main, float mainLength, AudioMixerGroup mixerGroup = null) {
        // While a track change is fading, later SetTrack calls are ignored.
        if(setTrack != null) return;
        isPlayingBasicTrack = false;

        // Keeps Update from scheduling the old main clip during the fade.
        nextEventTime = double.MaxValue;

        mainClip = main;
        this.mainLength = mainLength;

        if(callbackRoutine != null) {
            StopCoroutine(callbackRoutine);
            callbackRoutine = null;
        }

        setTrack = SetTrackRoutine(intro, introLength, main, mainLength, mixerGroup);
        StartCoroutine(setTrack);
    }

    public void SetBasicTrack(AudioClip track, AudioMixerGroup mixerGroup = null, Action<bool> callback = null) {
        if(setTrack != null) {
            StopCoroutine(setTrack);
            setTrack = null;
        }

        // Both sources are stopped and restored to full volume because an interrupted fade may
        // have left them quiet.
        sources[0].Stop();
        sources[1].Stop();

        sources[0].volume = 1f;
        sources[1].volume = 1f;

        isPlayingBasicTrack = true;
        nextEventTime = double.MaxValue;

        if(callbackRoutine != null) {
            StopCoroutine(callbackRoutine);
            callbackRoutine = null;
        }

        AudioMixerGroup group = mixerGroup == null ? this.mixerGroup : mixerGroup;

        sources[0].outputAudioMixerGroup = group;
        sources[0].clip = track;

        sources[0].Play();
        isPlaying = true;

        if(callback != null) {
            // WaitForSeconds uses scaled time; a clip shorter than one second gives a negative
            // delay, so the callback fires almost at once.
            callbackRoutine = CallbackRoutine(track.length - 1f, callback);
            StartCoroutine(callbackRoutine);
        }
    }

    private IEnumerator SetTrackRoutine(AudioClip intro, float introLength, AudioClip main, float mainLength, AudioMixerGroup mixerGroup) {
        if(isPlaying) {
            float startVol = 1f;
            float vol = startVol;
            // At a fadeSpeed of 5 the fade lasts about 0.2 seconds.
            while(vol > 0f) {
                vol -= Time.deltaTime * fadeSpeed;
                if(vol < 0f)
                    vol = 0f;

                sources[0].volume = vol;
                sources[1].volume = vol;

                yield return null;
            }

            sources[0].Stop();
            sources[1].Stop();

            sources[0].volume = startVol;
            sources[1].volume = startVol;
        }

        AudioMixerGroup group = mixerGroup == null ? this.mixerGroup : mixerGroup;

        sources[0].outputAudioMixerGroup = group;
        sources[1].outputAudioMixerGroup = group;

        // The 0.1 second lead keeps the scheduled start from already being in the past.
        double startTime = AudioSettings.dspTime + 0.1;

        if(intro != null) {
            sources[currentSource].clip = intro;
            nextEventTime = startTime + introLength;
        } else {
            sources[currentSource].clip = main;
            nextEventTime = startTime + mainLength;
        }

        sources[currentSource].PlayScheduled(startTime);
        // Flipping the index leaves the other source free for the next clip that Update schedules.
        currentSource = 1 - currentSource;
        isPlaying = true;
        setTrack = null;
    }

    private IEnumerator CallbackRoutine(float delay, Action<bool> callback) {
        yield return new WaitForSeconds(delay);

        callback(true);

        callbackRoutine = null;
    }

    private void Update() {
        if(isPlaying && !isPlayingBasicTrack) {
            double time = AudioSettings.dspTime;

            // With a 2-second lead and an 8-second intro started at time t, the main clip is
            // scheduled once dspTime passes t+6, and nextEventTime becomes t+8+mainLength.
            if(time + extraScheduleDuration > nextEventTime) {
                sources[currentSource].clip = mainClip;
                sources[currentSource].PlayScheduled(nextEventTime);

                currentSource = 1 - currentSource;
                nextEventTime += mainLength;
            }
        }
    }

    public void SetPitch(float pitch) {
        sources[0].pitch = pitch;
        sources[1].pitch = pitch;
    }

    public void CancelBasicTrack() {
        if(callbackRoutine != null) {
            StopCoroutine(callbackRoutine);
            callbackRoutine = null;
        }

        // Unlike SetBasicTrack, this leaves isPlaying and isPlayingBasicTrack unchanged.
        sources[0].Stop();
        sources[1].Stop();

        sources[0].volume = 1f;
        sources[1].volume = 1f;
    }
}
