/*
 * Menu button that holds model objects and an EAnimsType setting; touching it does nothing.
 */
using UnityEngine;

public class ModelSelector : MenuButton {

    public GameObject[] models;
	public EAnimsType changeDirectory;

    public override void OnTouch()
    {
	}
}
