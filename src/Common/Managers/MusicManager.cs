/*
 * Plays background music on one AudioSource and one-shot effects on a second, and moves music
 * volume along a cubic ease curve each frame. PlayMusic, PlayCurrentMusic and StopMusic do not
 * change volume themselves. They set status, fadeStart, the fade durations and sometimes nextClip,
 * and Update reads those shared fields to drive volume. When a fade-out ends with a clip queued,
 * Update starts that clip and switches to a fade-in. Init needs both sources assigned first,
 * because Load writes soundSource.volume and PlayMusic reads musicSource. The on/off switches are
 * written to PlayerPrefs on pause and quit.
 */
using UnityEngine;
using System.Collections;

namespace Common.Managers
{
    public class MusicManager : Manager
    {
        /// <summary>
        /// This is the level that fade-ins climb to from 0 and that fade-outs start from.
        /// </summary>
        public float musicVolume = 0.7f;
        public bool soundEnabled = true;
        public bool musicEnabled = true;

        public enum MusicStatus
        {
            Playing,
            FadingOut,
            FadingIn,
        }

        public MusicStatus status;

        public AudioSource musicSource;
        public AudioSource soundSource;

        [Header("Clips")]
        [Space]
        public AudioClip interfaceMusicClip;
        public AudioClip buttonClickClip;

        /// <summary>
        /// This holds a clip queued while the current one fades out. Update starts it when the
        /// fade-out finishes, and StopMusic moves it onto the source without playing it.
        /// </summary>
        private AudioClip nextClip;

        private float fadeOut;
        private float fadeIn;
        /// <summary>
        /// Time.time at the start of the current fade; both fade branches in Update measure elapsed
        /// time from it.
        /// </summary>
        private float fadeStart;

        private string PREF_KEY = "musicmanager.";

        public override void Init()
        {
            Load();
            PlayMusic(interfaceMusicClip);
        }

        void Update()
        {
            if (status == MusicStatus.FadingOut)
            {
                if (Time.time < fadeStart + fadeOut)
                {
                    // The volume is musicVolume minus the eased rise. For example, with
                    // musicVolume 0.7 and fadeOut 1, at 0.5 s the ease returns 0.35, so the volume
                    // is 0.35.
                    musicSource.volume = musicVolume - EaseCubicInOut(Time.time - fadeStart, 0.0f, musicVolume, fadeOut);
                }
                else
                {
                    // This is also how StopMusic ends: the source is stopped at volume 0 with
                    // status Playing, unless a queued clip turns the fade-out into a fade-in.
                    musicSource.Stop();
                    musicSource.volume = 0.0f;
                    status = MusicStatus.Playing;

                    if (nextClip != null)
                    {
                        musicSource.clip = this.nextClip;
                        musicSource.Play();
                        this.nextClip = null;

                        fadeStart = Time.time;
                        status = MusicStatus.FadingIn;
                    }
                }
            }
            else if (status == MusicStatus.FadingIn)
            {
                if (Time.time < fadeStart + fadeIn)
                {
                    musicSource.volume = EaseCubicInOut(Time.time - fadeStart, 0.0f, musicVolume, fadeIn);
                }
                else
                {
                    // Setting the exact target here is needed because the last in-curve frame can
                    // land short of musicVolume.
                    musicSource.volume = musicVolume;
                    status = MusicStatus.Playing;
                }
            }
        }

        /// <summary>
        /// Effects are muted through volume, not by stopping the source, so one-shots still run
        /// silently.
        /// </summary>
        public void ChangeSound()
        {
            soundEnabled = !soundEnabled;

            if (soundEnabled)
            {
                soundSource.volume = 1f;
            }
            else
            {
                soundSource.volume = 0f;
            }
        }

        /// <summary>
        /// Turning music back on replays whatever clip sits on the source, including one parked
        /// there by PlayMusic or StopMusic while music was off.
        /// </summary>
        public void ChangeMusic()
        {
            musicEnabled = !musicEnabled;

            if (musicEnabled)
            {
                PlayCurrentMusic();
            }
            else
            {
                StopMusic(0.2f);
            }
        }

        public void Play(AudioClip clip, float volume = 1.0f, float pitch = 1.0f)
        {
            soundSource.pitch = pitch;
            soundSource.PlayOneShot(clip, volume);
        }

        public void PlayButtonClick()
        {
            Play(buttonClickClip);
        }

        public void PlayMusic(AudioClip clip, float fadeOut = 1.0f, float fadeIn = 1.0f)
        {
            if (musicEnabled)
            {
                // A request for the clip already on the source is ignored unless its volume is 0,
                // as after a finished StopMusic, in which case it is started again.
                if (clip != this.musicSource.clip || this.musicSource.volume == 0f)
                {
                    // A playing source fades out first. The new clip and the fade-in length are
                    // stored for Update to use once the fade-out ends.
                    if (musicSource.isPlaying)
                    {
                        this.fadeOut = fadeOut;
                        this.fadeIn = fadeIn;

                        this.nextClip = clip;

                        status = MusicStatus.FadingOut;
                        fadeStart = Time.time;
                    }
                    else
                    {
                        // With nothing playing, the clip starts at once at volume 0 and fades
                        // straight in.
                        this.fadeIn = fadeIn;
                        musicSource.volume = 0f;
                        musicSource.clip = clip;
                        musicSource.Play();

                        status = MusicStatus.FadingIn;
                        fadeStart = Time.time;
                    }
                }
            }
            else
            {
                // With music off the clip only waits on the source, for PlayCurrentMusic.
                musicSource.clip = clip;
            }
        }

        /// <summary>
        /// The fade-in starts from the curve's value at t = 0, which is 0, whatever the source's
        /// volume was.
        /// </summary>
        public void PlayCurrentMusic(float fadeIn = 1f)
        {
            this.fadeIn = fadeIn;

            status = MusicStatus.FadingIn;
            fadeStart = Time.time;

            musicSource.Play();
        }

        public void StopMusic(float fadeOut = 0.2f)
        {
            // The fade-out always runs from musicVolume down, not from the current volume. This
            // holds even if a fade-in was only partly done.
            this.fadeOut = fadeOut;

            // A clip queued by PlayMusic is not started after the stop; it waits on the source.
            if (nextClip != null)
            {
                musicSource.clip = nextClip;
                nextClip = null;
            }

            status = MusicStatus.FadingOut;
            fadeStart = Time.time;
        }

        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Save();
            }
        }

        void OnApplicationQuit()
        {
            Save();
        }

        /// <summary>
        /// Each switch is stored as 1 or 0; Load reads the same keys.
        /// </summary>
        private void Save()
        {
            PlayerPrefs.SetInt(PREF_KEY + "music", musicEnabled ? 1 : 0);
            PlayerPrefs.SetInt(PREF_KEY + "sound", soundEnabled ? 1 : 0);
        }

        private void Load()
        {
            // A default of 1 turns both music and sound on when nothing has been stored yet.
            musicEnabled = PlayerPrefs.GetInt(PREF_KEY + "music", 1) == 1;
            soundEnabled = PlayerPrefs.GetInt(PREF_KEY + "sound", 1) == 1;
            // The sound switch is applied here. The music switch takes effect through PlayMusic,
            // which parks the clip instead of playing it when music is off.
            soundSource.volume = soundEnabled ? 1f : 0f;
        }

        private IEnumerator SwapMusic()
        {
            musicSource.volume = 0.0f;

            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// This is the cubic in-out ease: t is elapsed time, b the start, c the change and d the
        /// duration. It returns b at t = 0 and b + c at t = d. For example, with d = 1 and t =
        /// 0.25, t becomes 0.5, giving b + c × 0.0625.
        /// </summary>
        private float EaseCubicInOut(float t, float b, float c, float d)
        {
            t /= d / 2;

            if (t < 1f)
            {
                return c / 2 * t * t * t + b;
            }

            t -= 2f;

            return c / 2 * (t * t * t + 2) + b;
        }
    }
}
