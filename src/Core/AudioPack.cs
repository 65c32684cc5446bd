/*
 * Holds a set of clips and the playback values used when an AudioPlayOperation is built from a
 * pack. Each randomized property draws a new value on every read when its Ranged flag is set, and
 * otherwise returns the Min field.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Core
{
    [CreateAssetMenu(menuName = "Core/Audio/Pack")]
    public class AudioPack : ScriptableObject
    {
        #region Datas
        public AudioClip[] Clips;
        /// <summary>
        /// Unity's integer Random.Range excludes the upper bound, so 3 clips give index 0, 1 or 2;
        /// an empty array makes Range(0, 0) return 0, and the indexing then throws.
        /// </summary>
        public AudioClip Clip => Clips[UnityEngine.Random.Range(0, Length)];
        public AudioClip this[int index] => Clips[index];
        public int Length => Clips.Length;    

        public AudioType Type;
        public AudioLoop LoopMode = AudioLoop.Disabled;

        public AudioRolloffMode Rolloff;

        #region Variables
        public float PitchMin = 1;
        public float PitchMax = 1;
        public bool RangedPitch = false;

        public float VolumeMin = 1;
        public float VolumeMax = 1;
        public bool RangedVolume = false;

        public bool RangedSpatialBlend = false;
        public float SpatialBlendMin = 0;
        public float SpatialBlendMax = 0;

        public bool RangedStereoPan = false;
        public float StereoPanMin = 0;
        public float StereoPanMax = 0;

        public bool RangedSpread = false;
        public float SpreadMin = 0;
        public float SpreadMax = 0;

        public bool RangedDoppler = false;
        public float DopplerMin = 0;
        public float DopplerMax = 0;

        public float MinDistance = 1;
        public float MaxDistance = 500;


        public AudioClip First() => Clips[0];
        public AudioClip Last() => Clips[^1];
        public AudioClip Random() => Clips[UnityEngine.Random.Range(0, Clips.Length)];
        /// <summary>
        /// Gives an excluded clip only when every clip in the pack is excluded.
        /// </summary>
        public AudioClip Random(params AudioClip[] exclude)
        {
            AudioClip clip = Random();
            // When every clip is excluded, redrawing could never succeed, so the first draw is
            // returned; otherwise it redraws until a clip outside the list comes up.
            if (System.Array.TrueForAll(Clips, c => System.Array.Exists(exclude, x => x == c)))
                return clip;
            while (System.Array.Exists(exclude, x => x == clip))
            {
                clip = Random();
            }
            return clip;
        }
        #endregion

        #region Random
        /// <summary>
        /// The float Random.Range includes both ends, so bounds 0.9 and 1.1 with RangedPitch set
        /// give a value from 0.9 to 1.1, and two reads give two separate draws.
        /// </summary>
        public float Pitch => RangedPitch == false ? PitchMin : UnityEngine.Random.Range(PitchMin, PitchMax);
        public float Volume => RangedVolume == false ? VolumeMin : UnityEngine.Random.Range(VolumeMin, VolumeMax);

        public float SpatialBlend => RangedSpatialBlend == false ? SpatialBlendMin : UnityEngine.Random.Range(SpatialBlendMin, SpatialBlendMax);
        public float StereoPan => RangedStereoPan == false ? StereoPanMin : UnityEngine.Random.Range(StereoPanMin, StereoPanMax);
        public float Spread => RangedSpread == false ? SpreadMin : UnityEngine.Random.Range(SpreadMin, SpreadMax);
        public float Doppler => RangedDoppler == false ? DopplerMin : UnityEngine.Random.Range(DopplerMin, DopplerMax);




        #endregion

        #endregion

    }
}
