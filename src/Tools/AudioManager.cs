/*
 * Drives all stage music through one AudioSource, using flags that Update reads each frame to
 * chain timed transitions. The overworld plays a non-looping intro, and Update swaps in the
 * looping main track when it ends; the underground loops at once. Star music runs 10 s and then
 * restarts the current stage track. A miss waits 0.9 s before its clip plays, and a clear plays
 * the pole sound, then the clear track after 1.6 s. After the hurry-up alert, both stage tracks
 * use their hurry versions until Reset clears every flag and timer.
 */
using UnityEngine;

/// <summary>
/// BGMの再生とか管理するやつ
/// GameManagerによって配置される
/// </summary>
namespace Tools
{
    public class AudioManager : Object
    {
        private float DROP_TIME = 10;
        private float MISS_DELAY = 0.9f;
        private float CLEAR_WALK_TIME = 1.6f;
        private float HURRY_UP_A = 2.0f;
        public AudioSource gM_aS;

        private AudioClip overStart;
        private AudioClip over;
        private AudioClip under;
        private AudioClip star;
        private AudioClip miss;
        private AudioClip pole;
        private AudioClip clear;
        private AudioClip hurryUpStart;

        private AudioClip overworld_start_hurry;
        private AudioClip overworld_main_hurry;
        private AudioClip underground_hurry;
        private AudioClip gameOver;

        //BGMの流れ
        private bool isStart;
        private bool isDrop;
        private bool isMiss;
        /// <summary>
        /// Only Reset clears this. While it is set, Update stops the source and returns whenever
        /// the source falls silent, which also blocks the switch from intro to main track.
        /// </summary>
        private bool isFinish;
        private bool isUnder;
        private bool isOver;
        private bool isVolumeDown;
        private bool isVolumeUp;
        private bool isClear;
        private bool isHurryUpStart;
        private bool isHurryUp;


        /// <summary>
        /// Each timer counts seconds upward and goes back to 0 when its step fires.
        /// </summary>
        private float drop_time;
        private float miss_time;
        private float clear_time;

        public AudioManager(AudioSource aS)
        {
            this.gM_aS = aS;
            overStart = Resources.Load<AudioClip>("Sounds/BGMs/1_1_overworld_start");
            over = Resources.Load<AudioClip>("Sounds/BGMs/1_1_overworld_main");
            under = Resources.Load<AudioClip>("Sounds/BGMs/1_1_underground_main");
            star = Resources.Load<AudioClip>("Sounds/BGMs/star");
            miss = Resources.Load<AudioClip>("Sounds/BGMs/miss");
            pole = Resources.Load<AudioClip>("Sounds/SEs/pole");
            clear = Resources.Load<AudioClip>("Sounds/BGMs/clear");
            hurryUpStart = Resources.Load<AudioClip>("Sounds/BGMs/hurry_up_alert");

            overworld_start_hurry = Resources.Load<AudioClip>("Sounds/BGMs/overworld_start_hurry");
            overworld_main_hurry = Resources.Load<AudioClip>("Sounds/BGMs/overworld_main_hurry");
            underground_hurry = Resources.Load<AudioClip>("Sounds/BGMs/underground_hurry");
            gameOver = Resources.Load<AudioClip>("Sounds/BGMs/gameover");
        }

        public void Update()
        {
            // Hurry up end
            if (isHurryUpStart && !gM_aS.isPlaying && !isMiss)
            {
                // The alert has ended, so the stage track restarts in its hurry version, and
                // isHurryUp keeps later restarts hurried.
                isHurryUpStart = false;
                isHurryUp = true;

                if (isOver)
                {
                    OverWorldStart(true);
                }
                else if(isUnder)
                {
                    UndergroundStart(true);
                }
            }

            // Branch order matters: a branch that returns also skips the volume fades and the
            // clear timer for that frame.
            if (isFinish && !gM_aS.isPlaying)
            {
                gM_aS.Stop();
                return;
            }else if (isMiss)
            {
                // With 1/60 s frames this takes about 54 frames, after which the clip that Miss
                // set starts playing.
                float miss_t = miss_time + Time.deltaTime;

                if (miss_t < MISS_DELAY)
                {
                    miss_time = miss_t;
                    return;
                }
                isMiss = false;
                isFinish = true;
                miss_time = 0.0f;
                // Miss set the clip without playing it. From here isFinish keeps the source silent
                // once the clip ends.
                gM_aS.Play();
                return;
            }
            else if (isStart && !gM_aS.isPlaying)
            {
                // overWorldのBGM始まり
                gM_aS.loop = true;
                isStart = false;
                // Once the alert has run, the main loop is the hurry version.
                if(!isHurryUp)
                {
                    gM_aS.clip = over;
                }
                else
                {
                    gM_aS.clip = overworld_main_hurry;
                }
                gM_aS.Play();
                return;
            }
            else if (isDrop)
            {
                drop_time += Time.deltaTime;
                // The star music is stopped here and the stage track restarts, from its intro in
                // the overworld or as a loop underground.
                if (DROP_TIME < drop_time)
                {
                    isDrop = false;
                    drop_time = 0.0f;
                    gM_aS.Stop();
                    if (isOver)
                    {
                        OverWorldStart();
                    }
                    else if (isUnder)
                    {
                        UndergroundStart();
                    }
                }
                return;
            }
            else if (isVolumeDown)
            {
                VolumeDown();
            }
            else if (isVolumeUp)
            {
                VolumeUp();
            }
            
            if (isClear)
            {
                clear_time += Time.deltaTime;
                if (CLEAR_WALK_TIME <= clear_time)
                {
                    gM_aS.Stop();
                    gM_aS.clip = clear;
                    gM_aS.Play();

                    isClear = false;
                }
            }
        }

        /// <summary>
        /// 地上面のBGMを再生する
        /// </summary>
        public void OverWorldStart()
        {
            if (isHurryUp)
            {
                OverWorldStart(true);
            }
            else
            {
                OverWorldStart(false);
            }
        }

        /// <summary>
        /// 地上面のBGMを再生する
        ///   isHurry : あわただしい化どうか
        /// </summary>
        public void OverWorldStart(bool isHurry)
        {
            isStart = true;
            isOver = true;
            isUnder = false;
            // The intro plays once, and Update's isStart branch moves to the looping main track
            // when it ends.
            gM_aS.loop = false;
            gM_aS.Stop();
            if (!isHurry)
            {
                gM_aS.clip = overStart;
            }
            else
            {
                gM_aS.clip = overworld_start_hurry;
            }
            gM_aS.Play();
        }

        /// <summary>
        /// 地下面のBGMを再生する
        /// </summary>
        public void UndergroundStart()
        {
            if (isHurryUp)
            {
                UndergroundStart(true);
            }
            else
            {
                UndergroundStart(false);
            }
        }

        /// <summary>
        /// 地下面のBGMを再生する
        ///   isHurry : あわただしいかどうか
        /// </summary>
        public void UndergroundStart(bool isHurry)
        {
            isUnder = true;
            isOver = false;
            gM_aS.Stop();
            // The underground has no intro, so it loops at once and leaves isStart untouched.
            gM_aS.loop = true;
            if (!isHurry)
            {
                gM_aS.clip = under;
            }
            else
            {
                gM_aS.clip = underground_hurry;
            }
            gM_aS.Play();
        }

        /// <summary>
        /// BGMによるStarDrop演出
        /// </summary>
        public void Drop()
        {
            isDrop = true;
            // Loop keeps its previous setting; the 10 s timer ends the star music either way.
            gM_aS.Stop();
            gM_aS.clip = star;
            gM_aS.Play();
        }

        /// <summary>
        /// BGMによるとり逃がし演出
        /// </summary>
        public void Miss()
        {
            // Clearing the hurry start and the star keeps the hurry-alert and star-end checks from
            // playing stage music over the miss.
            isMiss = true;
            isHurryUpStart = false;
            isDrop = false;
            gM_aS.Stop();
            gM_aS.clip = miss;
            // Playback waits for Update's miss branch after MISS_DELAY.
            gM_aS.loop = false;
        }

        public void VolumeDown()
        {
            isVolumeUp = false;
            if (!isVolumeDown)
            {
                // With the flag set, Update keeps calling this every frame until the floor is
                // reached.
                isVolumeDown = true;
            }
            // Each call moves 0.005, so going from 1.0 down to 0.4 takes 120 calls, about 2 s at
            // 60 frames per second.
            float v = gM_aS.volume - 0.005f;
            if (v<0.4f)
            {
                isVolumeDown = false;
                v = 0.4f;
            }
            gM_aS.volume = v;
        }

        public void VolumeUp()
        {
            isVolumeDown = false;
            if (!isVolumeUp)
            {
                isVolumeUp = true;
            }
            // The same step upward: from 0.4 back to the 1.0 ceiling takes 120 calls.
            float v = gM_aS.volume + 0.005f;
            if (1.0f< v)
            {
                v = 1.0f;
                isVolumeUp = false;
            }
            gM_aS.volume = v;
        }

        public void VolumeReset()
        {
            isVolumeUp = isVolumeDown = false;
            gM_aS.volume = 1.0f;
        }

        public void GoToUnderground()
        {
            // Resets the volume to full and stops the music; the next track must be started
            // separately.
            VolumeReset();
            gM_aS.Stop();
        }

        public void GoToOverWorld()
        {
            VolumeReset();
            gM_aS.Stop();
        }

        public void Clear()
        {
            // Clearing isStart keeps the end of the overworld intro from replacing the pole sound
            // with the main loop.
            isStart = false;
            gM_aS.loop = false;
            gM_aS.Stop();
            gM_aS.clip = pole;
            gM_aS.Play();
            // Update stops the pole sound and plays the clear track once clear_time reaches 1.6 s.
            isClear = true;
        }
        public void HurryUp()
        {
            // Update waits for the source to go silent and then restarts the stage track in hurry
            // form; Miss cancels this.
            isHurryUpStart = true;
            gM_aS.Stop();
            // Stop comes first so the stage music does not play under the alert.
            gM_aS.PlayOneShot(hurryUpStart);
        }
        public void GameOver()
        {
            gM_aS.Stop();
            gM_aS.clip = gameOver;
            gM_aS.Play();
        }

        public void Clucker()
        {
            gM_aS.PlayOneShot(Resources.Load<AudioClip>("Sounds/SEs/clucker"));
        }

        public void Audience()
        {
            gM_aS.PlayOneShot(Resources.Load<AudioClip>("Sounds/SEs/audience"));
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Reset()
        {
            gM_aS.Stop();
            isStart = isDrop = isMiss = isFinish = isUnder = isOver= isVolumeDown= isVolumeUp = isClear = isHurryUpStart = isHurryUp =false;
            gM_aS.loop = false;
            drop_time = miss_time = clear_time = 0.0f;
        }
    }
}
