using UnityEngine;

namespace Extension
{
    public static class AudioSourceExtension
    {
        public static void HandleSoundEffectPlay(this AudioSource source)
        {
            source.Play();
        }

        // Keeps a looping sound going; mute is true when it must not sound.
        public static void HandlePlayContinousSound(this AudioSource source, bool mute)
        {
            if (mute)
            {
                source.Stop();
            }
            else if (!source.isPlaying)
            {
                source.Play();
            }
        }
    }
}
