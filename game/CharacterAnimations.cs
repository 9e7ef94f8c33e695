/*
 * Drives the character's legacy Animation component by clip name. Every public call maps an
 * AnimationType to a name through the shared AnimationNames table and checks that the clip exists;
 * playback calls also require ChangeEnabled. Init must run first, because it fetches the Animation
 * from the chosen character, picks the default clip for slot 0 and applies the speeds from Timers.
 * Play starts a clip, and for a one-shot clip it starts PlayDefaultAnimation, which crossfades
 * back to slot 0 at 80% of the clip and then fires the stored callback. Play and PlayQueue fire
 * any pending callback first, so each callback runs at most once.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Serializable so these speeds can be set in the Inspector. Init copies them onto the clip states
/// and writes Info_SideJumpTime back.
/// </summary>
[Serializable]
public class AnimationTimers
{
    public float RollSpeed = 1;
    public float JumpSpeed = 1;  
    public float SaltoSpeed = 1.5f;
    /// <summary>
    /// Has no initializer, so it is 0 unless set in the Inspector. Init applies it to both side
    /// jump clips.
    /// </summary>
    public float SideJumpSpeed;
    /// <summary>
    /// This is output, not a setting: Init overwrites it with the length of the jump_left clip in
    /// seconds.
    /// </summary>
    public float Info_SideJumpTime;
    public float FrontCollisionSpeed = 1.5f;
    public float HalfCollisionSpeed = 1f;
    public float RunSpeed = 1;
    public float FlySpeed = 1;
    public float DiveSpeed = 1;
    public float JetPackSpeed = 1;
}
public class CharacterAnimations : MonoBehaviour
{
    public Animation Animations;
    public AnimationState[] allanim;
    public AnimationTimers Timers;
    /// <summary>
    /// Indexed by casting an AnimationType to int, so the order here must match that enum. Slot 0
    /// is the default clip that PlayDefaultAnimation returns to. Init rewrites slot 0, and because
    /// the array is static the change holds for every instance.
    /// </summary>
    private static string[] AnimationNames = new string[]
    {
        "run",
        "jump_left",
        "jump_right",
        "jump",
        "roll",
        "front_collision",
        "left_collision",
        "half_collision",
        "fly",
        "dive_once",
        "jet_pack",
        "salto",
    };

    private MovmentMode levelMode;
    private float _animationTimer;
    public string CurrentAnimation;
    public delegate void OnAnimationEnd();
    /// <summary>
    /// The pending end-of-clip callback. Each reader copies and clears it before invoking it, so a
    /// callback that starts another animation cannot trigger itself again.
    /// </summary>
    private OnAnimationEnd AnimationCallback;
    /// <summary>
    /// Set by every Play call, even one that plays nothing. PlayDefaultAnimation reads it to decide
    /// whether to return to the default clip.
    /// </summary>
    private bool IsLocked;

    void Awake() { }

    void Start()
    {
        Init();
    }

    public void Init()
    {
        // Every other method reads Animations, so this assignment must happen before any of them
        // is called.
        Animations = SingletonBehaviour<CharacterManager>.Instance.chosenCharacter.GetComponent<Animation>();

        // When animations are disabled, slot 0 becomes fly or dive, so the default clip is no
        // longer run in that mode.
        if (SingletonBehaviour<WorldManager>.Instance.DisableAnimations)
        {
            if (SingletonBehaviour<WorldManager>.Instance.IsJetpackEnabled)
            {
                AnimationNames[0] = "fly";
            }
            else
            {
                AnimationNames[0] = "dive";
            }

        }
        else
        {
            AnimationNames[0] = "run";
        }

        Timers.Info_SideJumpTime = Animations["jump_left"].length;

        Animations["roll"].normalizedSpeed = Timers.RollSpeed;
        Animations["jump"].normalizedSpeed = Timers.JumpSpeed;
        Animations["salto"].normalizedSpeed = Timers.SaltoSpeed;
        Animations["jump_left"].normalizedSpeed = Timers.SideJumpSpeed;
        Animations["jump_right"].normalizedSpeed = Timers.SideJumpSpeed;
        // Unlike the other clips, front_collision is set through plain speed rather than
        // normalizedSpeed.
        Animations["front_collision"].speed = Timers.FrontCollisionSpeed;
        Animations["half_collision"].normalizedSpeed = Timers.HalfCollisionSpeed;
        Animations["run"].normalizedSpeed = Timers.RunSpeed;
        Animations["fly"].normalizedSpeed = Timers.FlySpeed;
        Animations["dive"].normalizedSpeed = Timers.DiveSpeed;
        Animations["jet_pack"].normalizedSpeed = Timers.JetPackSpeed;

        Play(AnimationType.Run);
    }

    // Update is called once per frame
    void Update() { }

    /// <summary>
    /// Возвращает количество пройденного клипа анимации относительно общей длительности
    /// </summary>
    /// <param name="type">Тип анимации</param>
    public float GetAnimationStep(AnimationType type)
    {
        var name = AnimationNames[(int)type];

        // Returns the fraction of the clip elapsed, e.g. time 0.5 of a 2-second clip gives 0.25.
        // Returns 0 when the clip is missing or not playing.
        if (IsClipsAvailable(name) && IsPlaying(type))
        {
            return Animations[name].time / Animations[name].length;
        }

        return 0;
    }
    float speed = 1.3f;
    /// <summary>
    /// Изменяет скорость воспроизведения клипа
    /// </summary>
    public void SetAnimationSpeed(AnimationType type, float speed)
    {
        var name = AnimationNames[(int)type];

        if (IsClipsAvailable(name))
        {
            // Not gated by ChangeEnabled. It sets plain speed, which replaces the rate Init
            // applied to this clip.
            Animations[name].speed = speed;
        }
    }

    /// <summary>
    /// Смешивает предыдущую анимацию с текущей различными весами
    /// </summary>
    public void Blend(AnimationType type)
    {
        // Blend, Rewind and PlayStatic do nothing while ChangeEnabled is false. They leave
        // CurrentAnimation, the callback and the return coroutine untouched.
        if (ChangeEnabled)
        {
            var name = AnimationNames[(int)type];

            if (IsClipsAvailable(name))
            {
                Animations.Blend(name);
            }
        }
    }

    /// <summary>
    /// Возвращает состояние клипа в исходное положение
    /// </summary>
    public void Rewind(AnimationType type)
    {
        if (ChangeEnabled)
        {
            var name = AnimationNames[(int)type];

            if (IsClipsAvailable(name))
            {
                Animations.Rewind(name);

            }
        }
    }

    public void PlayStatic(AnimationType type)
    {
        if (ChangeEnabled)
        {
            var name = AnimationNames[(int)type];

            if (IsClipsAvailable(name))
            {
                // Animations.Play switches at once, without a crossfade.
                Animations.Play(name);
            }
        }
    }

    public void PlayQueue(AnimationType type, bool queue)
    {
        if (ChangeEnabled)
        {
            // The previous clip's callback fires even if the new clip turns out to be missing.
            if (AnimationCallback != null)
            {
                OnAnimationEnd ended = AnimationCallback;
                AnimationCallback = null;
                ended();
            }

            // Cancels any pending return to the default clip. No new coroutine is started and no
            // callback is stored, so nothing here brings a queued clip back to slot 0.
            StopCoroutine("PlayDefaultAnimation");
            var name = AnimationNames[(int)type];

            if (IsClipsAvailable(name))
            {
                CurrentAnimation = name;

                if (queue)
                {
                    // CrossFadeQueued waits until the current clips finish, whereas CrossFade
                    // starts the fade now.
                    Animations.CrossFadeQueued(name);
                }
                else
                {
                    Animations.CrossFade(name);
                }
            }
        }
    }

    /// <summary>
    /// Проигрывает выбранную анимацию
    /// </summary>
    /// <param name="type">Тип анимации</param>
    /// <param name="locked">блокировать другую анимацию</param>
    /// <param name="callback">возращает после окончания анимации</param>
    /// <param name="step">стартует воспроизведение с выбранного шага</param>
    public void Play(AnimationType type, bool locked = false, OnAnimationEnd callback = null, float step = 0)
    {
        // Assigned before the checks, so a refused locked request still stops a running
        // PlayDefaultAnimation from returning to the default clip.
        IsLocked = locked;

        string name = AnimationNames[(int)type];

        Debug.Log("Try Animation: " + name);

        if (IsClipsAvailable(name) && ChangeEnabled)
        {
            if (AnimationCallback != null)
            {
                OnAnimationEnd ended = AnimationCallback;
                AnimationCallback = null;
                ended();
            }

            StopCoroutine("PlayDefaultAnimation");

            CurrentAnimation = name;

            // Looping clips only crossfade in. No callback is kept and no return coroutine starts,
            // so a callback passed with a looping clip is never called.
            if (Animations[name].wrapMode == WrapMode.Loop)
            {
                Animations.CrossFade(name);
            }
            else
            {
                Debug.Log("Play Animation: " + name);

                // A clip that is already playing is rewound, so it restarts from its beginning.
                if (Animations.IsPlaying(name))
                {
                    Animations.Rewind(name);
                    Animations.CrossFade(name);
                }
                else
                {
                    Animations.CrossFade(name);
                }

                // A locked one-shot clip gets no callback and no coroutine, so nothing here
                // returns to the default clip after it.
                if (!locked)
                {
                    AnimationCallback = callback;

                    // Started by name so that StopCoroutine("PlayDefaultAnimation") can stop it.
                    // It runs to its first yield immediately, before the time below is set.
                    StartCoroutine("PlayDefaultAnimation", name);
                }
            }

            // Starts playback at a fraction of the length, e.g. step 0.5 on a 1.2-second clip
            // gives time 0.6. With a step of 0.8 or more, the coroutine finishes on the next
            // frame.
            Animations[name].time = Animations[name].length * step;
        }
    }

    /// <summary>
    /// While false, Play, PlayQueue, Blend, Rewind and PlayStatic ignore requests.
    /// PlayDefaultAnimation sets it back to true when its clip reaches 80%.
    /// </summary>
    public bool ChangeEnabled = true;
    /// <summary>
    /// Проверяет наличие клипа в компоненте анимации
    /// </summary>
    /// <param name="name">Имя клипа</param>
    /// <returns>TRUE - существует/FALSE - не существует</returns>
    bool IsClipsAvailable(string name)
    {
        var clip = Animations.GetClip(name);
        if (clip != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Проверяет проигрывается ли выбранный клип
    /// </summary>
    /// <param name="type">Тип анимации</param>
    public bool IsPlaying(AnimationType type)
    {
        var name = AnimationNames[(int)type];
        return Animations.IsPlaying(name);
    }

    /// <summary>
    /// Проверяет не превысило ли время проигрывания клипа длительность анимации
    /// </summary>
    /// <param name="type">Тип анимации</param>
    public bool IsLastFrame(AnimationType type)
    {
        string name = AnimationNames[(int)type];
        if (IsClipsAvailable(name))
        {
            var state = Animations[name];
            // True once time has reached or passed the clip length, e.g. time 1.0 on a 1.0-second
            // clip.
            if (state.length <= state.time)
            {
                return true;
            }
            return false;
        }

        return false;
    }


    public float AnimationTimer;


    public bool IsPlayingClamped(AnimationType animation)
    {
        // True only while the clip is playing and its time is still below its length.
        if (IsLastFrame(animation) || !IsPlaying(animation))
        {
            return false;
        }

        return true;
    }

    public bool IsPlayingNotClamped(AnimationType animation)
    {
        // Works like IsPlayingClamped, but reads the state without first checking that the clip
        // exists.
        var name = AnimationNames[(int)animation];
        if (Animations.IsPlaying(name))
        {
            var state = Animations[name];

            if (state.length <= state.time)
            {
                return false;
            }

            return true;
        }
        return false;
    }

    IEnumerator PlayDefaultAnimation(string animation)
    {
        // Waits frame by frame until the clip is 80% through. normalizedTime is time divided by
        // length, e.g. 0.96 s of a 1.2 s clip.
        while (Animations[animation].normalizedTime < 0.8f)
        {
            yield return 0;
        }

        // IsLocked is read now, not when the clip started, so a later Play call that set it can
        // still keep the current clip.
        if (!IsLocked)
        {
            CurrentAnimation = AnimationNames[0];

            Animations.CrossFade(CurrentAnimation);
        }

        if (!ChangeEnabled)
        {
            ChangeEnabled = true;
        }

        // The callback fires after the crossfade back and after ChangeEnabled is restored, so it
        // may start another animation.
        if (AnimationCallback != null)
        {
            OnAnimationEnd ended = AnimationCallback;
            AnimationCallback = null;
            ended();
        }
    }
}
