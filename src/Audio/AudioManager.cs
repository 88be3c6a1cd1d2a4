using System.Collections.Generic;
using UnityEngine;

namespace Audio
{
    /// <summary>
    /// Plays sounds from Resources, each clip loaded once; a play is stopped by the id it returned.
    /// </summary>
    public class AudioManager
    {
        private GameObject mGameObject = new GameObject("AudioManager");
        private Dictionary<string, AudioClip> mClips = new Dictionary<string, AudioClip>();
        private List<AudioSource> mSources = new List<AudioSource>();

        public static AudioManager Instance
        {
            get;
        } = new AudioManager();

        public int PlaySound(string path, bool loop = false)
        {
            AudioClip clip;
            if (!mClips.TryGetValue(path, out clip))
            {
                clip = Resources.Load<AudioClip>(path);
                mClips.Add(path, clip);
            }
            // The id is the index of the source; a source is used again once its play is over.
            int id = mSources.FindIndex(source => !source.isPlaying);
            if (id < 0)
            {
                id = mSources.Count;
                mSources.Add(mGameObject.AddComponent<AudioSource>());
            }
            mSources[id].clip = clip;
            mSources[id].loop = loop;
            mSources[id].Play();
            return id;
        }

        public void StopSound(int id)
        {
            mSources[id].Stop();
        }
    }
}
