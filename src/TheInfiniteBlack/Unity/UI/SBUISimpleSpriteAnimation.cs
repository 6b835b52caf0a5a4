/*
 * Cycles the UISprite on the same object through the named frames at framesPerSecond, timed by
 * real rather than scaled time. It can start on Start and loop. isPlaying gates Update; when the
 * last frame passes without loop, playback stops and the last frame stays shown.
 */
using UnityEngine;

namespace TheInfiniteBlack.Unity.UI
{
    /// <summary>
    /// Basic sprite animation -- addition is supports multiple sprite animations
    /// </summary>
    [RequireComponent(typeof(UISprite))]
    public class SBUISimpleSpriteAnimation : MonoBehaviour
    {
        public UIAtlas atlas;

        public int framesPerSecond;
        public bool playOnStart;
        public bool loop;

        public string[] spriteFrames;


        protected UISprite mSprite;
        protected bool mActive;
        protected float mDelta;
        protected int mFrameIndex;

        public bool isPlaying
        {
            get { return mActive; }
            set
            {
                mActive = value;
            }
        }

        protected virtual void Start()
        {
            mSprite = GetComponent<UISprite>();

            if (playOnStart)
            {
                isPlaying = true;
            }
        }

        protected virtual void Update()
        {
            // Needs at least two frames and a positive rate; otherwise the sprite is left as it
            // is.
            if (mActive && ((spriteFrames.Length > 1) && (framesPerSecond > 0)))
            {
                mDelta += RealTime.deltaTime;
                float rate = 1f / framesPerSecond;

                if (rate < mDelta)
                {
                    // Leftover time carries into the next frame; e.g. at 10 fps a 0.13 s delta
                    // advances one frame and keeps 0.03. Only one frame advances per Update, even
                    // after a long stall.
                    mDelta = (rate > 0f) ? mDelta - rate : 0f;

                    if (++mFrameIndex >= spriteFrames.Length)
                    {

                        mFrameIndex = 0;
                        // Wrapping to frame 0 stops playback unless loop is set, and the sprite is
                        // not switched to frame 0 then.
                        mActive = loop;
                    }

                    if (mActive)
                    {
                        mSprite.spriteName = spriteFrames[mFrameIndex];
                    }
                }
            }
        }
    }
}
