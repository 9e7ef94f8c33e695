/*
 * Makes a pickup react to trigger contacts. On a hit it hides the pickup, turns off its collider,
 * shows its particle effect and starts any attached wave. The particle effect goes through a
 * static setter that stops whichever effect the last pickup played. Separately, MoveToTarget
 * switches the pickup to its HUD look, and each Update then eases its position, rotation and scale
 * toward the stored targets until they snap into place.
 */
using UnityEngine;

public class Collectable : MonoBehaviour
{
	public Transform displayObject;
    /// <summary>
    /// Captured in Awake. Update eases displayObject back to this rotation while moving to the HUD
    /// target.
    /// </summary>
    private Quaternion displayObjectOrginalRotation = Quaternion.identity;
	
	public Transform hudDisplayObject;
	
	public ParticleSystem ParticleEffect;
	public GameObject Wave;
	
	/// <summary>
	/// Shared by all instances: it holds the effect that was played last.
	/// </summary>
	private static ParticleSystem _Particle;
	
	public static ParticleSystem Particle  //Little hack to stop old particle when the new one is about to pop
	{
		// Stops and hides the previous effect before showing the new one. The new value must be
		// non-null because its renderer is accessed.
		set {
			if(_Particle != null)
			{
				_Particle.Stop();
				_Particle.renderer.enabled = false;
			}
			
			_Particle = value;
			_Particle.renderer.enabled = true;
			_Particle.Play();
		}
	}
	
	public Animation animation;
	[HideInInspector]
	public AnimationState idleAnimation;
	
	public bool DontHideObject;
	
	/// <summary>
	/// Set by MoveToTarget and read by Update; the flag is cleared once every value has settled.
	/// </summary>
	Vector3 _targetLocalScale = Vector3.zero;
	Vector3 _targetLocalPosition = Vector3.zero;
	bool _moveToTargetEnabled = false;
	public float ToTargetSpeed = 4;
	
	void Awake()
	{
        if (displayObject != null)
        {
            displayObjectOrginalRotation = displayObject.transform.localRotation;
        }

		if(animation)
		{
			idleAnimation = animation.animation["idle"];
			// Slows the idle clip to 0.15 of normal speed.
			if(idleAnimation)
				idleAnimation.speed = 0.15f;
		}
		
		if(ParticleEffect != null)
		{	
			// Together with the deactivation in Start, this keeps the effect hidden until the
			// pickup is collected.
			ParticleEffect.playOnAwake = false;
		}
       
	}
	
	void Start()
	{
		if(ParticleEffect != null)
		{
			ParticleEffect.gameObject.SetActiveRecursively(false);
		}
	}
	
	void Update()
	{
		if(_moveToTargetEnabled)
		{
			// Each frame covers a fraction deltaTime*ToTargetSpeed of the remaining gap. For
			// example, at 60 fps and speed 4 that is about 6.7%. Since this never lands exactly on
			// the target, the thresholds below snap the values.
			transform.localPosition = Vector3.Lerp(transform.localPosition, _targetLocalPosition, Time.deltaTime * ToTargetSpeed);
			transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.identity, Time.deltaTime * ToTargetSpeed);
			transform.localScale = Vector3.Lerp(transform.localScale, _targetLocalScale, Time.deltaTime * ToTargetSpeed);
            displayObject.localRotation = Quaternion.Slerp(displayObject.localRotation, displayObjectOrginalRotation, Time.deltaTime * ToTargetSpeed);
			
			if((transform.localPosition - _targetLocalPosition).magnitude < 0.001f)
			{ 
				transform.localPosition = _targetLocalPosition;
			}
			
			if((transform.localScale - _targetLocalScale).magnitude < 0.01f)
			{ 
				transform.localScale = _targetLocalScale;
			}
			
			if(Quaternion.Angle(transform.localRotation, Quaternion.identity) < 0.5f)
			{
                transform.localRotation = Quaternion.identity;
			}

            if (Quaternion.Angle(displayObject.localRotation, displayObjectOrginalRotation) < 0.5f)
            {
                displayObject.localRotation = displayObjectOrginalRotation;
            }
            else if (Quaternion.Angle(displayObject.localRotation, displayObjectOrginalRotation) < 10)
            {
                displayObject.renderer.enabled = false; 
				hudDisplayObject.renderer.enabled = true; 
            }
			
			if(transform.localPosition == Vector3.zero && transform.localScale == _targetLocalScale && transform.localRotation == Quaternion.identity && displayObject.localRotation == displayObjectOrginalRotation)
			{
				_moveToTargetEnabled = false;
			}
	   }
	
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Contacts from an object named "wave" are ignored unless this object is named
		// "Item(Clone)". Contacts from "bullets" are always ignored.
		if(other.name == "wave" && this.name != "Item(Clone)") //Hack
		{
			return;
		}
		
		if(other.name == "bullets")
		{
			return;
		}
	
		if(displayObject != null)
		{
			if(!DontHideObject)
				displayObject.gameObject.active = false; 
		}
		
		if(this.renderer != null)
		{
			this.renderer.enabled = false;
		}
		
		// With the collider off, later contacts no longer reach this handler.
		this.collider.enabled = false;
		
		if(ParticleEffect != null)
		{
			ParticleEffect.gameObject.SetActiveRecursively(true);
			// Routed through the static setter so the earlier effect stops. The field is then
			// cleared so a second trigger cannot replay it.
			Particle = ParticleEffect;
			ParticleEffect = null;
		}		

        if (Wave != null)
        {
            // The wave is unparented, moved to x = 0 and y = 0 with its z kept, then started.
            // Clearing the reference afterwards makes this happen at most once.
            Wave.transform.parent = null;
            Wave.transform.position = new Vector3(0, 0, Wave.transform.position.z);
            Wave.GetComponent<WaveController>().OnStartWave();

            ScoreScript.Instance.AchivmentOnPowerupCollect();
			
            Wave = null;
        }
    }
	
	/// <summary>
	/// Arms the easing in Update and switches the visuals to the HUD right away.
	/// </summary>
	public void MoveToTarget(Vector3 localPosition, Vector3 localScale)
	{
		_moveToTargetEnabled = true;
		_targetLocalScale = localScale;
		_targetLocalPosition = localPosition;
		
		SetToHud();
	}
	
	public void SetToHud()
	{
		if(animation && animation.isPlaying)
		{
			animation.Stop();	
		}
		// Uses the HUD material from Hud.Instance and shows hudDisplayObject in place of
		// displayObject.
		displayObject.gameObject.renderer.material = Hud.Instance.HudFrontMaterial;
		displayObject.renderer.enabled = false; 
		hudDisplayObject.renderer.enabled = true; 
	}
}
