/*
 * Plays a panel's animation forwards to show it and backwards to hide it, then runs the registered
 * callbacks. Awake caches the named AnimationState and its length from animationOwner, which falls
 * back to this object's Animation. Unless mainPanel is set, showing locks and hiding unlocks every
 * MenuButton under the InfoBoard's "Buttons" child. The overloads that take an Action start a
 * coroutine, which waits until the animation stops before calling that Action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[AddComponentMenu("Menu/Show and Hide & m s")]
public class MenuShowHide : MonoBehaviour
{
    public string animationName;
    [HideInInspector]
    public Animation animationOwner;
    [HideInInspector]
    public bool Shown = false;
	public bool mainPanel = false;
    private AnimationState animationState;
    private float animationTime;

    /// <summary>
    /// Every value in these dictionaries runs at the end of each Show or Hide, after Shown has been
    /// updated.
    /// </summary>
    public Dictionary<string, System.Action> onShowActions = new Dictionary<string, Action>();
	public Dictionary<string, System.Action> onHideActions = new Dictionary<string, Action>();
	
	private void DoOnShowActions()
	{
		foreach(var p in onShowActions){
			p.Value();
		}
	}
	
	private void DoOnHideActions()
	{
		foreach(var p in onHideActions){
			p.Value();
		}
	}
	
    void Awake()
    {
        if (animationOwner == null && gameObject.animation != null)
            animationOwner = gameObject.animation;

        animationState = animationOwner[animationName];
        // If no state matches the name, animationTime stays 0.
        if (animationState == null)
        {
            return;
        }
        animationTime = animationState.length;
    }

    public void Show()
    {
        if (animationOwner.GetClip(animationName) != null)
        {
            animationState.speed = 1;
            animationState.time = 0;
            animationOwner.Play(animationName);
        }
		
		if(!mainPanel){
			MenuButton[] buttons = SingletonBehaviour<InfoBoard>.Instance.transform.FindChild("Buttons").GetComponentsInChildren<MenuButton>();
			foreach(MenuButton button in buttons)
			{
				button.Locked = true;
			}
		}
		

        Shown = true;
		DoOnShowActions();
    }

	public void Hide()
    {
        if (animationOwner.GetClip(animationName) != null)
        {
            // Hiding plays the same clip in reverse, at speed -1 from its last frame.
            animationState.speed = -1;
            animationState.time = animationTime;
            animationOwner.Play(animationName);
        }
		
		if(!mainPanel){
			MenuButton[] buttons = SingletonBehaviour<InfoBoard>.Instance.transform.FindChild("Buttons").GetComponentsInChildren<MenuButton>();
			foreach(MenuButton button in buttons)
			{
				button.Locked = false;
			}
		}

        Shown = false;
		DoOnHideActions();
    }

    public IEnumerator HideCoroutine(Action OnComplete)
    {
		Hide();
        // Polls once per frame. If the clip is missing, IsPlaying is false at once and OnComplete
        // runs without waiting a frame.
        while (animationOwner.IsPlaying(animationName))
        {
            yield return null;
        }
        OnComplete();

    }

    public IEnumerator ShowCoroutine(Action OnComplete)
    {
        Show();
        while (animationOwner.IsPlaying(animationName))
        {
            yield return null;
        }
        OnComplete();
    }

    public void Hide(Action OnComplete)
    {
        StartCoroutine(HideCoroutine(OnComplete));
    }

    public void Show(Action OnComplete)
    {
        StartCoroutine(ShowCoroutine(OnComplete));
		Debug.Log("Show");
    }
}
