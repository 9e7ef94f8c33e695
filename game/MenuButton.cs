/*
 * Base for menu buttons that light an activeMesh while marked. Unless remainMarked is set, Mark
 * goes through MenuManager.MarkedButton, so marking one button unmarks the one marked before it.
 */
using UnityEngine;

public abstract class MenuButton : Touchable
{
    #region Public Variables
    public bool remainMarked = false;
    public Material activeMaterial;
    public bool mark = true;
    public MeshRenderer activeMesh;
    public Material normalMaterial;
    #endregion

    [HideInInspector]
    public bool Marked { get; set; }

    void Start()
    {
        if (activeMesh != null)
        {
            activeMesh.renderer.enabled = false;
        }

        // Subclasses do their setup in Init, which runs after the active mesh has been hidden.
        Init();
    }
    protected virtual void Init()
    {

    }

    public void Mark()
    {
        // With mark false, Mark does nothing and leaves MenuManager.MarkedButton unchanged.
        if (!mark) return;

        if (!remainMarked)
        {
            if (MenuManager.MarkedButton != null) MenuManager.MarkedButton.Unmark();

            MenuManager.MarkedButton = this;
        }

        if (activeMesh != null)
        {
            activeMesh.renderer.enabled = true;
        }

        Marked = true;
    }

    public void Unmark()
    {


        if (activeMesh != null)
        {
            activeMesh.renderer.enabled = false;
        }


        Marked = false;
    }
}
