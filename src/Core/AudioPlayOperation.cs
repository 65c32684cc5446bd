/*
 * Collects the settings for one playback and then passes itself to Audio.Play. Every field except
 * Clip and Type is nullable, and a field left null leaves its value to Audio.Play. Each setter
 * returns the same object so calls chain, and a later call overwrites an earlier one, e.g.
 * Sfx(pack).SetVolume(0.5f) replaces the pack's volume.
 */
using UnityEngine;
using UnityEngine.Audio;


namespace Core
{
    public class AudioPlayOperation
    {
        internal AudioClip Clip;
        internal AudioType Type;
        internal string Nickname;
        internal bool? Loop;
        internal float? Pitch;
        internal float? Spread;
        internal int? Priority;
        internal float? Volume;
        internal float? Doppler;
        internal float? StereoPan;
        internal Vector3? Position;
        internal float? MinDistance;
        internal float? MaxDistance;
        internal float? SpatialBlend;
        internal AudioRolloffMode? RollofMode;

        private AudioPlayOperation() { }
        internal AudioPlayOperation(AudioClip clip, AudioType type)
        {
            Clip = clip;
            Type = type;
        }
        internal AudioPlayOperation(AudioPack pack, AudioType type)
        {
            // The pack's clip and every randomized value are drawn once here, so the operation
            // keeps fixed values although pack properties redraw on each read. Nickname, Position
            // and Priority stay unset.
            Clip = pack.Clip;
            Type = type;

            SetLoopMode(pack.LoopMode);
            SetPitch(pack.Pitch);
            SetSpread(pack.Spread);
            SetVolume(pack.Volume);
            SetDoppler(pack.Doppler);
            SetStereoPan(pack.StereoPan);
            SetDistance(pack.MinDistance, pack.MaxDistance);
            SetSpatialBlend(pack.SpatialBlend);
            SetRolloffMode(pack.Rolloff);
        }

        public AudioPlayOperation SetNickname(string nickname)
        {
            Nickname = nickname;
            return this;
        }
        public AudioPlayOperation SetLoopMode(AudioLoop loopMode)
        {
            // Only AudioLoop.Enabled turns looping on; any other mode sets it to false rather than
            // leaving it unset.
            Loop = loopMode == AudioLoop.Enabled;
            return this;
        }
        public AudioPlayOperation SetPitch(float pitch)
        {
            Pitch = pitch;
            return this;
        }
        public AudioPlayOperation SetSpread(float spread)
        {
            Spread = spread;
            return this;
        }
        public AudioPlayOperation SetVolume(float volume)
        {
            Volume = volume;
            return this;
        }
        public AudioPlayOperation SetDoppler(float doppler)
        {
            Doppler = doppler;
            return this;
        }
        public AudioPlayOperation SetStereoPan(float stereoPan)
        {
            StereoPan = stereoPan;
            return this;
        }
        public AudioPlayOperation SetPosition(Vector3 position)
        {
            Position = position;
            return this;
        }
        public AudioPlayOperation SetMinDistance(float min)
        {
            MinDistance = min;
            return this;
        }
        public AudioPlayOperation SetMaxDistance(float max)
        {
            MaxDistance = max;
            return this;
        }
        public AudioPlayOperation SetDistance(float min, float max)
        {
            // Sets both bounds at once; SetMinDistance and SetMaxDistance each change one.
            MaxDistance = max;
            MinDistance = min;
            return this;
        }
        public AudioPlayOperation SetSpatialBlend(float spatialBlend)
        {
            SpatialBlend = spatialBlend;
            return this;
        }
        public AudioPlayOperation SetRolloffMode(AudioRolloffMode rolloffMode)
        {
            RollofMode = rolloffMode;
            return this;
        }
        public AudioPlayOperation SetPriority(int priority)
        {
            Priority = priority;
            return this;
        }
        public AudioPlayOperation SetPriority(AudioPriority priority)
        {
            // The enum's underlying integer becomes the priority.
            Priority = (int)priority;
            return this;
        }

        public AudioSource Play() => Audio.Play(this);
        /// <summary>
        /// On a nickname clash this renames the new play instead of returning the source already
        /// playing.
        /// </summary>
        public AudioSource ForcePlay() => Audio.Play(this, true);
    }
}
