/*
 * Plays background music, one looping effect and overlapping one-shot effects on AudioSources
 * borrowed from a MainMono. SetCom must come before Init, which copies the sources and the game
 * data; every play or stop call reads what Init stored. Clip indices map to Resources paths in two
 * switch tables, and each play loads its clip again. Three pieces of state track what is sounding:
 * CurBgIndex for music, CurIndexLoop for the loop source, and m_listCurIndex for each pooled
 * source, each -1 when idle. Stop and switch calls clear them, and that decides what later plays
 * skip and what a switch-on resumes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IXRALIX
{
    /// <summary>
    ///     音乐管理数据
    /// </summary>
    public class AudioHandle
    {
        #region 背景

        /// <summary>
        /// Index of the current background track, or -1; PlayBGIndex ignores a request equal to it.
        /// </summary>
        private int CurBgIndex;

        #endregion

        #region 循环音效

        /// <summary>
        /// -1 means no looped sound is active.
        /// </summary>
        private int CurIndexLoop;

        #endregion

        /// <summary>
        /// Supplies the audio sources; set through SetCom.
        /// </summary>
        private MainMono Com;
        private AudioSource audioBg;
        private AudioSource audioFrLoop;
        private GameData gameData;
        /// <summary>
        /// Pool for non-looping effects, shared by reference with Com from Init on.
        /// </summary>
        private List<AudioSource> m_listAudio;

        /// <summary>
        /// Parallel to m_listAudio: slot i holds the index last played on source i, or -1 when
        /// cleared.
        /// </summary>
        private List<int> m_listCurIndex;

        #region UserAPI

        public void PlayBGIndex(int index)
        {
            __PlayBGIndex(index);
        }

        public void PlayIndex(int index, bool loop)
        {
            __PlayIndex(index, loop);
        }

        public void StopIndex(int index)
        {
            __StopIndex(index);
        }

        /// <summary>
        /// Must run before Init, which reads its sources from Com.
        /// </summary>
        public void SetCom(MainMono com)
        {
            Com = com;
        }

        /// <summary>
        /// Call after SetCom. Calling it again rebuilds the slot list and resets the music and loop
        /// indices without stopping any source.
        /// </summary>
        public void Init()
        {
            __Init();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public void SwitchBgAudio(bool bo)
        {
            __SwitchBgAudio(bo);
        }

        public void SwitchAudioAtAll(bool bo)
        {
            __SwitchAudioAtAll(bo);
        }

        /// <summary>
        ///     根据索引获取音效
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public AudioClip GetAudio(int index)
        {
            return __GetAudio(index);
        }

        public void StopAtAll()
        {
            __StopAtAll();
        }

        public void ChangeYinXiaoValue(float value)
        {
            __ChangeYinXiaoValue(value);
        }

        public void ChangeBgValue(float value)
        {
            __ChangeBgValue(value);
        }

        #endregion

        #region Core

        private void __Init()
        {
            m_listAudio = Com.m_listAudio;
            audioBg = Com.m_auBG;
            audioFrLoop = Com.m_auFrontLoop;
            // Must follow the assignment above, because the slot list is sized from m_listAudio's
            // count at this moment.
            __ResetIndex();
            CurBgIndex = -1;
            CurIndexLoop = -1;
            // Play calls check the music and effect volumes on this object.
            gameData = MainManager.Instance.GetGameData();
    }

        private void __ResetIndex()
        {
            // One -1 slot per pooled source, or an empty list if the pool is null.
            m_listCurIndex = new List<int>();
            if (m_listAudio != null)
            {
                for (var i = 0; i < m_listAudio.Count; i++)
                {
                    m_listCurIndex.Add(-1);
                }
            }
        }

        private void __StopAtAll()
        {
            if (m_listAudio != null && m_listAudio.Count > 0)
            {
                for (var i = 0; i < m_listAudio.Count; i++)
                {
                    // Stops pooled sources only; the loop source and the music keep playing.
                    m_listAudio[i].Stop();
                }

                // Clears every slot, so a later switch-on does not restart these sources.
                __ResetIndex();
            }
        }

        private void __PlayBGIndex(int index)
        {
            // Example: PlayBGIndex(0) twice starts the track once. After SwitchBgAudio(false) sets
            // CurBgIndex to -1, PlayBGIndex(0) starts it again.
            if (CurBgIndex == index)
            {
                return;
            }

            // With music volume 0 the request is dropped and CurBgIndex stays unchanged, so the
            // same index can be requested later.
            if (gameData.yinYueValue==0)
            {
                return;
            }

            CurBgIndex = index;
            audioBg.Stop();
            audioBg.loop = true;
            // Only index 0 has a background clip; any other index assigns null.
            audioBg.clip = __GetBGAudio(index);
            audioBg.Play();
        }

        /// <summary>
        ///     音量
        /// </summary>
        /// <param name="value"></param>
        private void __ChangeYinXiaoValue(float value)
        {
            if (m_listAudio != null && m_listAudio.Count > 0)
            {
                for (var i = 0; i < m_listAudio.Count; i++)
                {
                    // Applies to the pooled sources only; audioFrLoop is not changed here.
                    m_listAudio[i].volume = value;
                }
            }
        }

        /// <summary>
        ///     音量
        /// </summary>
        /// <param name="value"></param>
        private void __ChangeBgValue(float value)
        {
            // Music volume is set apart from the effect volume.
            audioBg.volume = value;
        }

        private void __PlayIndex(int index, bool loop = false)
        {
            //防止播放同一个音乐
            if (CurIndexLoop == index && loop && audioFrLoop.isPlaying)
            {
                return;
            }


            // The guard above skips only a loop that is still playing with the same index; a
            // stopped loop restarts, and one-shots are never skipped as repeats. With effect
            // volume 0 nothing is recorded or played.
            if (gameData.yinXiaoValue == 0)
            {
                return;
            }

            if (loop)
            {
                // A new loop replaces any current one, since there is a single loop source.
                CurIndexLoop = index;
                audioFrLoop.Stop();
                audioFrLoop.loop = loop;
                audioFrLoop.clip = __GetAudio(index);
                audioFrLoop.Play();
            }
            else
            {
                // Takes the first non-null idle source; if every source is busy, the effect is
                // dropped. Example: with sources 0 and 1 playing and 2 idle, index 5 goes to
                // source 2 and slot 2 becomes 5.
                for (var i = 0; i < m_listAudio.Count; i++)
                {
                    if (m_listAudio[i] != null)
                    {
                        if (!m_listAudio[i].isPlaying)
                        {
                            // Recorded so StopIndex and a switch-on can find this source. The slot
                            // stays set after the clip ends by itself.
                            m_listCurIndex[i] = index;
                            m_listAudio[i].Stop();
                            m_listAudio[i].loop = loop;
                            m_listAudio[i].clip = __GetAudio(index);
                            m_listAudio[i].Play();
                            break;
                        }
                    }
                }
            }
        }

        private void __StopIndex(int index)
        {
            // The loop is matched first; when it matches, pooled sources holding the same index
            // are left alone.
            if (CurIndexLoop == index)
            {
                audioFrLoop.Stop();
                CurIndexLoop = -1;
                return;
            }

            // Stops only the first slot holding the index, so an index playing on two sources
            // needs two calls.
            for (var i = 0; i < m_listCurIndex.Count; i++)
            {
                if (m_listCurIndex[i] == index)
                {
                    m_listAudio[i].Stop();
                    m_listCurIndex[i] = -1;
                    break;
                }
            }
        }

        private void __RemoveAtAll()
        {
            // Switches all effects off; the background music is not affected.
            __SwitchAudioAtAll(false);
        }

        private void __SwitchBgAudio(bool bo)
        {
            if (bo)
            {
                // Replays whatever clip audioBg holds, without the music volume check in
                // PlayBGIndex.
                audioBg.Play();
            }
            else
            {
                audioBg.Stop();
                // Cleared so the next PlayBGIndex with the same index is not skipped.
                CurBgIndex = -1;
            }
        }

        /// <summary>
        ///     开启或关闭全部音频
        /// </summary>
        /// <param name="bo"></param>
        private void __SwitchAudioAtAll(bool bo)
        {
            if (bo)
            {
                if (m_listAudio != null && m_listAudio.Count > 0)
                {
                    for (var i = 0; i < m_listAudio.Count; i++)
                    {
                        // Only sources still holding an index play again; switching off clears them.
                        if (m_listCurIndex[i] != -1)
                        {
                            m_listAudio[i].Play();
                        }
                    }
                }

                // Resumes the loop only if no stop has cleared CurIndexLoop.
                if (CurIndexLoop != -1)
                {
                    audioFrLoop.Play();
                }
            }
            else
            {
                if (m_listAudio != null && m_listAudio.Count > 0)
                {
                    for (var i = 0; i < m_listAudio.Count; i++)
                    {
                        m_listAudio[i].Stop();
                        m_listCurIndex[i] = -1;
                    }
                }

                audioFrLoop.Stop();
                // With CurIndexLoop reset, a later switch-on does not restart the loop.
                CurIndexLoop = -1;
            }
        }

        private AudioClip __GetBGAudio(int index)
        {
            var path = "";
            switch (index)
            {
                case 0: //主页BGM
                    path = "Audio/bgmusic";
                    break;
            }

            if (!string.IsNullOrEmpty(path))
            {
                // Loads on every call; the as cast yields null if the loaded asset is not an
                // AudioClip.
                return Resources.Load(path) as AudioClip;
            }

            return null;
        }

        private AudioClip __GetAudio(int index)
        {
            var path = "";
            // Indices 0 to 9 name separate clips, and 10 to 24 all use the same folder path. Any
            // other index has no case and returns null without loading.
            switch (index)
            {
                case 0:
                    path = "Audio/button";
                    break;
                case 1:
                    path = "Audio/fire";
                    break;
                case 2:
                    path = "Audio/money";
                    break;
                case 3:
                    path = "Audio/levelUp";
                    break;
                case 4:
                    path = "Audio/fail";
                    break;
                case 5:
                    path = "Audio/trainarrive";
                    break;
                case 6:
                    path = "Audio/UnlockArea";
                    break;
                case 7:
                    path = "Audio/CanUnlockSkin";
                    break;
                case 8:
                    path = "Audio/OpenBox";
                    break;
                case 9:
                    path = "Audio/GetSkinByBox";
                    break;
                case 10:
                    path = "Audio/";
                    break;
                case 11:
                    path = "Audio/";
                    break;
                case 12:
                    path = "Audio/";
                    break;
                case 13:
                    path = "Audio/";
                    break;
                case 14:
                    path = "Audio/";
                    break;
                case 15:
                    path = "Audio/";
                    break;
                case 16:
                    path = "Audio/";
                    break;
                case 17:
                    path = "Audio/";
                    break;
                case 18:
                    path = "Audio/";
                    break;
                case 19:
                    path = "Audio/";
                    break;
                case 20:
                    path = "Audio/";
                    break;
                case 21:
                    path = "Audio/";
                    break;
                case 22:
                    path = "Audio/";
                    break;
                case 23:
                    path = "Audio/";
                    break;
                case 24:
                    path = "Audio/";
                    break;
            }

            if (!string.IsNullOrEmpty(path))
            {
                return Resources.Load(path) as AudioClip;
            }

            return null;
        }

        #endregion
    }
}
