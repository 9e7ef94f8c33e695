/*
 * Keeps the camera behind a target, easing each frame toward a point offset above and behind it. A
 * separate height and distance are used while the world manager reports the bonus level. After
 * easing, y is pinned to that height and z jumps to the wanted z, so only x is actually smoothed.
 * CameraShake is a coroutine that swings the local x along a sine wave and shrinks the swing after
 * each full cycle.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class SmoothFollow : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private Transform target;
    [SerializeField]
    private Vector3 targetLookAtOffset;
    [SerializeField]
    private Vector3 bumperRayOffset;
	[SerializeField]
	private float distance = 3.0f;
    [SerializeField]
    private float height = 1.0f;
    [SerializeField]
    private float fallDownDistance = 3.5f;
    [SerializeField]
    private float fallDownHeight = 0.13f;
    [SerializeField]
    private float damping = 5.0f;
    private float decreasePercentage = 0.5f;
    private float shakeSpeed = 55f;
    private float numberOfShakes = 3;

    #endregion Variables

    #region Awake / Start / Update / FixedUpdate / LateUpdate

    private void Awake()
    {
    }

    // Use this for initialization
    private void Start ()
	{
		// Snaps to the normal offset at start so the first frames don't lerp in from the scene
		// position; TransformPoint works in target space, so the offset turns with the target.
		transform.position = target.TransformPoint(0, height, -distance);
    }

    private void LateUpdate()
    {
        Vector3 wantedPosition = Vector3.zero;

        if (! SingletonBehaviour<WorldManager>.Instance.BonusLevelEnabled)
        {
            wantedPosition = target.TransformPoint(0, height, -distance);
        }
        else
        {
            wantedPosition = target.TransformPoint(0, fallDownHeight, -fallDownDistance);
        }

        // Each frame covers deltaTime*damping of the remaining gap, e.g. 0.016*5 = 8% at 60 fps;
        // Lerp clamps a factor above 1, which gives a snap.
        transform.position = Vector3.Lerp(transform.position, wantedPosition, Time.deltaTime * damping);

        // Overrides the eased y and z: y becomes the absolute height value rather than one
        // relative to the target, and z takes the wanted z directly.
        if(! SingletonBehaviour<WorldManager>.Instance.BonusLevelEnabled)
			transform.position = new Vector3(transform.position.x, height, wantedPosition.z);
        else
            transform.position = new Vector3(transform.position.x, fallDownHeight, wantedPosition.z);
    }

    #endregion Awake / Start / Update / FixedUpdate / LateUpdate

    #region Coroutine

    /// <summary>
    /// Started with StartCoroutine. One shake is a full sine period of timer, 2π/55 ≈ 0.114 s at
    /// shakeSpeed 55, and each shake multiplies the amplitude by decreasePercentage, e.g. 1, 0.5,
    /// 0.25 over three shakes.
    /// </summary>
    public System.Collections.IEnumerator CameraShake(float shakeDistance)
    {
        float hitTime = Time.time;
        Vector3 originalPosition = transform.localPosition;

        float shakeCounter = numberOfShakes;

        while (shakeCounter > 0)
        {
            float timer = (Time.time - hitTime) * shakeSpeed;
            transform.localPosition = new Vector3(originalPosition.x + Mathf.Sin(timer) * shakeDistance, transform.localPosition.y, transform.localPosition.z);
            if (timer > (Mathf.PI * 2))
            {
                hitTime = Time.time;
                shakeDistance *= decreasePercentage;
                shakeCounter--;
            }
            yield return 0;
        }
        // Restores all three components captured at start, including y and z, which the loop left
        // untouched.
        transform.localPosition = originalPosition;
    }

    #endregion Coroutine
}
