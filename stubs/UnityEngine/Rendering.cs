// Stand-in for the Unity engine's art and effects: Sprite (a name: blank placeholder art),
// SpriteRenderer, Animation and ParticleSystem (playing for a while once started), the inspector
// attribute, and the coroutine yield instructions.
using System;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class Animation : Behaviour
    {
        double playingUntil = -1;

        /// <summary>Plays the object's clip, half a second long.</summary>
        public bool Play()
        {
            playingUntil = Time.now + 0.5;
            return true;
        }

        public bool isPlaying => Time.now < playingUntil;
    }

    public class ParticleSystem : Behaviour
    {
        double playingUntil = -1;

        /// <summary>Emits for one second.</summary>
        public void Play() => playingUntil = Time.now + 1;

        public bool isPlaying => Time.now < playingUntil;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame
    {
    }
}
