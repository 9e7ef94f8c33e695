/*
 * Shows score and message pop-ups on a TextMesh as a chain of timed steps. An OnStart overload
 * sets the text and a preset. PrepareMesh then shifts the mesh by -zDistance on local z, stores
 * its position and scale, and builds the step list for that preset. LateUpdate runs the current
 * step each frame and moves to the next one when its UpdateAnimation returns false. Past the last
 * step the GameObject is destroyed, except for TextStatic. Setting Enabled restarts the chain from
 * the stored position and scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

public class Points : MonoBehaviour
{
    public enum AnimationPreset
    {
        Points,
        FloatingPoints,
        PointsInfo,
        TextDynamic,
        TextStatic,
    }
    /// <summary>
    /// Base class for one timed step. TimeLeft counts down from Duration, and UpdateAnimation
    /// returns true while the step is still running. When built with a target, it measures widths
    /// and records the target's position through Reset.
    /// </summary>
    public abstract class PointsAnimation
    {
        public TextMesh Mesh;
        protected Transform Target;

        public float TargetWidth;
        public float MeshWidth;

        public float Duration;
        public float TimeLeft;

        public Vector3 vDefaultFontSize = Vector3.zero;
        protected Vector3 targetPosition = Vector3.zero;

        public float PrevWidth;

        private float _maximumAlphaValue = 1;
        private float _minimumAlphaValue;

        public string NewText;

        public PointsAnimation(TextMesh mesh, float duration) : this(mesh, duration, null)
        {
        }

        public PointsAnimation(TextMesh mesh, float duration, Transform target)
        {
            Mesh = mesh;
            // Captured at construction, so every step built in PrepareMesh starts from the scale
            // the mesh had then, not from its scale when the step begins.
            vDefaultFontSize = Mesh.transform.localScale;
            Duration = duration;
            TimeLeft = Duration;
            NewText = string.Empty;

            if (target != null)
            {
                Target = target;
                CalculateMeshWidth();
                PrevWidth = MeshWidth;
            }
        }
        public abstract bool UpdateAnimation(float dt);

        /// <summary>
        /// Both alpha limits are clamped to the range 0..1 when set.
        /// </summary>
        public float MaxAlphaValue
        {
            get { return _maximumAlphaValue; }
            set { _maximumAlphaValue = Mathf.Clamp01(value); }
        }

        public float MinAlphaValue
        {
            get { return _minimumAlphaValue; }
            set { _minimumAlphaValue = Mathf.Clamp01(value); }
        }

        protected string Text
        {
            get { return Mesh.text; }
            // Setting the text re-measures widths, which calls Reset, which puts TimeLeft back to
            // Duration.
            set
            {
                if (Mesh != null)
                {
                    Mesh.text = value;
                    CalculateMeshWidth();
                }
            }
        }

        public virtual void Reset()
        {
            TimeLeft = Duration;
            if (Target != null)
            {
                targetPosition = Target.transform.localPosition;
            }
        }      

        /// <summary>
        /// Renderer bounds are axis-aligned in world space. So the Hud's rotation is cleared and
        /// the mesh is given the target's scale before measuring, and both are restored afterwards.
        /// The widths are the bounds' x extents in the Hud's local space.
        /// </summary>
        protected void CalculateMeshWidth()
        {
            var hudRot = SingletonBehaviour<Hud>.Instance.transform.rotation;

            SingletonBehaviour<Hud>.Instance.transform.rotation = Quaternion.identity;

            var meshScale = Mesh.transform.localScale;
            Mesh.transform.localScale = Target.transform.localScale;

            TargetWidth = SingletonBehaviour<Hud>.Instance.transform.worldToLocalMatrix.MultiplyVector(Target.transform.renderer.bounds.size).x;
            MeshWidth = SingletonBehaviour<Hud>.Instance.transform.worldToLocalMatrix.MultiplyVector(Mesh.renderer.bounds.size).x;

            Mesh.transform.localScale = meshScale;
            SingletonBehaviour<Hud>.Instance.transform.rotation = hudRot;

            // Reset also restarts the timer and refreshes targetPosition.
            Reset();

        }
    }
    [Serializable]
    public class PointsUpAnimation : PointsAnimation
    {
        public float Speed = 0.15f;
        public PointsUpAnimation(TextMesh mesh, float duration) : base(mesh, duration)
        {
        }

        public override bool UpdateAnimation(float dt)
        {

            TimeLeft -= dt;

            Color color = Mesh.renderer.sharedMaterial.color;

            if (TimeLeft > 0)
            {
                // timeRatio goes from 0 to 1 as time runs out. With Duration 2 and TimeLeft 0.5 it
                // is 0.75: the scale becomes 1.75 times the default and, at MaxAlphaValue 0.5,
                // alpha becomes 0.375.
                float timeRatio = 1 - (TimeLeft/Duration);

                // The move is applied per frame and grows with timeRatio, so the rise speeds up
                // and its total distance depends on the frame count.
                Mesh.transform.position += Mesh.transform.up*timeRatio*Speed;

                Mesh.transform.localScale = vDefaultFontSize + vDefaultFontSize*timeRatio;

                color.a = timeRatio*MaxAlphaValue;
                // Writing through material gives this renderer its own material instance, so other
                // meshes sharing the material keep their colour.
                Mesh.renderer.material.color = color;

                return true;
            }

            // On finish, alpha is left at its maximum for the steps that follow.
            color.a = MaxAlphaValue;
            Mesh.renderer.material.color = color;

            return false;

        }
    }

    /// <summary>
    /// Moves and scales the mesh from wherever earlier steps left it to the target's local position
    /// and scale.
    /// </summary>
    public class PointsToTarget : PointsAnimation
    {
        public PointsToTarget(TextMesh mesh, float duration, Transform target) : base(mesh, duration, target)
        {
        }
        private Vector3 startPosition = Vector3.zero;
        private Vector3 startScale = Vector3.zero;       
        private bool _begin;
        public override void Reset()
        {
            base.Reset();
        }

        public override bool UpdateAnimation(float dt)
        {

            TimeLeft -= dt;
            // The start values are captured on the first update, after earlier steps have moved
            // the mesh.
            if (!_begin)
            {
                if (NewText != string.Empty)
                {
                    // The Text setter calls Reset, so TimeLeft returns to Duration and this
                    // frame's dt does not count.
                    Text = NewText;
                }
                _begin = true;
                startPosition = Mesh.transform.localPosition;
                startScale = Mesh.transform.localScale;

            }

            if (TimeLeft > 0)
            {
                float timeRatio = 1 - (TimeLeft/Duration);

                // Compares the localPosition of two transforms directly, so they line up only when
                // both share a parent. Within 0.1 units, the mesh snaps to the target.
                if ((Mesh.transform.localPosition - targetPosition).magnitude > 0.1f)
                {
                    Mesh.transform.localPosition = Vector3.Lerp(startPosition, targetPosition, timeRatio);
                }
                else
                {
                    Mesh.transform.localPosition = targetPosition;
                }

                Mesh.transform.localScale = Vector3.Lerp(startScale, Target.localScale, timeRatio);

                return true;
            }

            // Cleared on finish so that a later replay captures fresh start values.
            _begin = false;

            return false;

        }
    }
    /// <summary>
    /// Holds the mesh unchanged until its duration runs out.
    /// </summary>
    public class PointsFreeze : PointsAnimation
    {
        public PointsFreeze(TextMesh mesh, float duration) : base(mesh, duration)
        {
        }

        public override bool UpdateAnimation(float dt)
        {
            TimeLeft -= dt;

            if (TimeLeft > 0)
            {
                return true;
            }

            return false;
        }
    }
    public class PointsFadeOut : PointsAnimation
    {
        public PointsFadeOut(TextMesh mesh, float duration) : base(mesh, duration)
        {
        }

        public override bool UpdateAnimation(float dt)
        {
            TimeLeft -= dt;

            Color color = Mesh.renderer.sharedMaterial.color;

            if (TimeLeft > 0)
            {
                // Alpha falls linearly from MaxAlphaValue toward 0, e.g. 0.25 s left of 1 s at a
                // maximum of 0.5 gives 0.125.
                float timeRatio = TimeLeft/Duration;
                color.a = timeRatio*MaxAlphaValue;
                Mesh.renderer.material.color = color;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Sets the text on its first update and reports done on the second, so it lasts two frames
    /// whatever its duration. Reset arms it again.
    /// </summary>
    public class PointsTextChange : PointsAnimation
    {
        private bool _isUpdated;
        private string _text;
        public PointsTextChange(TextMesh mesh, float duration, string text = "") : base(mesh, duration)
        {
            _text = text;
        }

        public override bool UpdateAnimation(float dt)
        {
            if (!_isUpdated)
            {
                Mesh.text = _text;
                _isUpdated = true;
                return true;
            }
            return false;
        }

        public void SetText(string text)
        {
            _text = text;
        }

        public override void Reset()
        {
            base.Reset();
            _isUpdated = false;
        }
    }


    public delegate void AnimationDelegate(TextMesh mesh, float duration, float timeLeft);

    public static GameObject _activePoints;
    public GameObject ScoreTextMesh;
    public PointsUpAnimation pintsUp;
    public float PointsUpTime = 2f;
    public float FloatingPointsUpTime = 2f;
    public float FloatSpeed = 0.1f;
    public PointsToTarget toTarget;
    public PointsFadeOut fadeOut;
    public PointsFreeze freeze;
    public PointsTextChange textChange;
    public float PointsToTargetTime = 2f;
    public float PointsFadeOutTime = 1f;
    public float PointsFreezeTime = 0.2f;
    public float TextFreezeTime = 1f;
    public float timer;
    /// <summary>
    /// Setting this to true restarts the chain on the next LateUpdate: every step is reset, and the
    /// position and scale stored by PrepareMesh are restored.
    /// </summary>
    public bool Enabled;
    public List<PointsAnimation> Animation;
    public int AnimationIndex;
    public Vector3 OrginalPosition = Vector3.zero;
    public Vector3 OrginalScale = Vector3.zero;
    public float zDistance = 10f;
    public float PointsUpSpeed = 0.5f;
    public float TextUpSpeed = 0.25f;
    public bool IsStarted;
    private int _points;
    private string _pointsInfo;
    public float width = 0.0f;
    public float targetWidth = 0.0f;
    public AnimationPreset Preset;
    public float ScoreWidth;
    /// <summary>
    /// Cleared only by the TextStatic preset, which leaves the text on screen after its last step.
    /// </summary>
    private bool _destroyOnEnd = true;
    public Color Color
    {
        set
        {
        }
    }
    void Awake()
    {
        // Created here and filled by PrepareMesh. Until an OnStart call the list is empty and
        // IsStarted is false, so LateUpdate does nothing.
        Animation = new List<PointsAnimation>();
    }
    // Use this for initialization
    void Start()
    {

    }

    void LateUpdate()
    {
        if (Enabled)
        {
            foreach (PointsAnimation animation in Animation)
            {
                animation.Reset();
            }
            transform.localPosition = OrginalPosition;
            transform.localScale = OrginalScale;
            AnimationIndex = 0;
            Enabled = false;
        }
        // One step runs per frame. When a step finishes the index moves on, and the next step
        // begins on the following frame, including right after a restart.
        if (Animation.Count > AnimationIndex)
        {
            bool result = Animation[AnimationIndex].UpdateAnimation(Time.deltaTime);

            if (result == false)
            {
                AnimationIndex++;
            }
        }
        else if (IsStarted && _destroyOnEnd)
        {
            // Destroys the GameObject once every step has finished.
            OnDestroy();
        }
    }

    public void OnStart(string text, bool freeze = false)
    {

        // false gives TextDynamic and true gives TextStatic. Both rise and hold, but only
        // TextDynamic is destroyed at the end.
        if (!freeze)
        {
            Preset = AnimationPreset.TextDynamic;
        }
        else
        {
            Preset = AnimationPreset.TextStatic;
        }

        GetComponent<TextMesh>().text = text;
        PrepareMesh();
    }
    public void OnStart(string text, AnimationPreset preset)
    {
        GetComponent<TextMesh>().text = text;
        Preset = preset;
        PrepareMesh();
    }

    public void OnStart(int points)
    {
        _points = points;
        // Shows the points as "+N", e.g. 25 becomes "+25", and the text only floats upward.
        GetComponent<TextMesh>().text = "+" + _points;
        Preset = AnimationPreset.FloatingPoints;
        PrepareMesh();
    }

    public void OnStart(int points, string info)
    {
        _points = points;
        // A null info is also not equal to string.Empty, so it takes this branch and shows an
        // empty first line.
        if (info != string.Empty)
        {
            _pointsInfo = info;

            GetComponent<TextMesh>().text = _pointsInfo + "\n+" + _points;

            Preset = AnimationPreset.PointsInfo;
        }
        else
        {
            GetComponent<TextMesh>().text = "+" + _points;

            Preset = AnimationPreset.Points;
        }
        PrepareMesh();
    }

    /// <summary>
    /// Each call shifts the mesh by another zDistance and appends more steps to the list, which is
    /// never cleared here.
    /// </summary>
    void PrepareMesh()
    {
        transform.localPosition -= new Vector3(0, 0, zDistance);
        OrginalPosition = transform.localPosition;
        OrginalScale = transform.localScale;

        switch (Preset)
        {
            case AnimationPreset.Points:
                {
                    // Four steps are built, but only toTarget and fadeOut are queued, so these
                    // points fly straight to ScoreTextMesh and fade.
                    pintsUp = new PointsUpAnimation(GetComponent<TextMesh>(), PointsUpTime);
                    // Building toTarget measures against ScoreTextMesh through the Hud singleton,
                    // so both must exist at this point.
                    toTarget = new PointsToTarget(GetComponent<TextMesh>(), PointsToTargetTime, ScoreTextMesh.transform);
                    fadeOut = new PointsFadeOut(GetComponent<TextMesh>(), PointsFadeOutTime);
                    freeze = new PointsFreeze(GetComponent<TextMesh>(), PointsFreezeTime);

                    pintsUp.MaxAlphaValue = 0.5f;
                    fadeOut.MaxAlphaValue = 0.5f;

                    pintsUp.Speed = PointsUpSpeed;
                    Animation.Add(toTarget);
                    Animation.Add(fadeOut);
                    break;

                }
            case AnimationPreset.FloatingPoints:
                {
                    pintsUp = new PointsUpAnimation(GetComponent<TextMesh>(), FloatingPointsUpTime);
                    pintsUp.MaxAlphaValue = 0.6f;
                    pintsUp.Speed = FloatSpeed;
                    Animation.Add(pintsUp);
                    break;
                }
            case AnimationPreset.PointsInfo:
                {
                    pintsUp = new PointsUpAnimation(GetComponent<TextMesh>(), PointsUpTime);
                    toTarget = new PointsToTarget(GetComponent<TextMesh>(), PointsToTargetTime, ScoreTextMesh.transform);
                    // When the fly begins, the text drops the info line and keeps only "+N".
                    toTarget.NewText = "+" + _points;

                    fadeOut = new PointsFadeOut(GetComponent<TextMesh>(), PointsFadeOutTime);
                    freeze = new PointsFreeze(GetComponent<TextMesh>(), PointsFreezeTime);

                    pintsUp.MaxAlphaValue = 0.5f;
                    fadeOut.MaxAlphaValue = 0.5f;

                    pintsUp.Speed = PointsUpSpeed;

                    // The order is rise, hold, fly to the score text, then fade out.
                    Animation.Add(pintsUp);
                    Animation.Add(freeze);
                    Animation.Add(toTarget);
                    Animation.Add(fadeOut);
                    break;

                }
            case AnimationPreset.TextDynamic:
                {
                    pintsUp = new PointsUpAnimation(GetComponent<TextMesh>(), PointsUpTime);
                    freeze = new PointsFreeze(GetComponent<TextMesh>(), TextFreezeTime);
                    // Only the rise and hold steps are queued, after which the GameObject is
                    // destroyed.
                    fadeOut = new PointsFadeOut(GetComponent<TextMesh>(), PointsFadeOutTime);

                    Animation.Add(pintsUp);
                    Animation.Add(freeze);

                    pintsUp.Speed = TextUpSpeed;

                    break;
                }
            case AnimationPreset.TextStatic:
                {
                    pintsUp = new PointsUpAnimation(GetComponent<TextMesh>(), PointsUpTime);
                    freeze = new PointsFreeze(GetComponent<TextMesh>(), TextFreezeTime);

                    Animation.Add(pintsUp);
                    Animation.Add(freeze);
                    _destroyOnEnd = false;

                    pintsUp.Speed = TextUpSpeed;
                    break;
                }
        }

        AnimationIndex = 0;
        // IsStarted gates destruction, so an instance that was never started is not removed by
        // LateUpdate.
        IsStarted = true;

    }

    public void OnDestroy()
    {
        Destroy(gameObject);
    }

    public void AddPoints()
    {
    }

    void OnDrawGizmos()
    {
    }

}
