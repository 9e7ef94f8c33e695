/*
 * Controls a menu of MenuElement panels and its four shared sounds. Awake copies the inspector
 * AudioSources into static fields, so static methods such as SwitchElement, playSound and the
 * volume setters can reach them without an instance. Start indexes the scene's MenuElements by
 * object name, then shows either the panel named by startElement or rootElement. SwitchElement
 * hides the active panel; only when the hide finishes does it show the next panel, and only when
 * that show finishes does the next panel become ActiveElement.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Menu/Manager & m m")]
public class MenuManager : SingletonBehaviour<MenuManager>
{
    public static MenuButton MarkedButton { get; set; }
    public static MenuElement ActiveElement { get; set; }

    public static AudioSource Click = null;
	public static AudioSource Back = null;
	public static AudioSource BackGround = null;
	public static AudioSource Block = null;
	
	public AudioSource initClick = null;
	public AudioSource initBack = null;
	public AudioSource initBlock = null;
	public AudioSource initBackGround = null;
	
	private Dictionary<string, MenuElement> allElements = null;
    public MenuElement rootElement = null;
	public GameObject DynamiTexts;
	public bool Debug_ResetPlayerData = false;

	public static string startElement = null;
	/// <summary>
	/// Destroys the previous message object, if any, so only one message is on screen. It then
	/// clones the DynamiTexts prefab at this manager's position and starts its Points component
	/// with the text.
	/// </summary>
	public static void SetText(string text)
	{
		if(points != null)
            Destroy(points);
		points = GetPointsObject(Instance.transform.position);
		points.renderer.enabled = true;
		points.GetComponent<Points>().OnStart(text, false);
	}

	private static GameObject points;
	/// <summary>
	/// The clone is reparented to the prefab's parent and its local z is reset to the prefab's, so
	/// it sits at the prefab's depth whatever position was passed.
	/// </summary>
	public static GameObject GetPointsObject(Vector3 position)
	{
		GameObject pointsPrefab = Instance.DynamiTexts;
		GameObject text = (GameObject)Instantiate(pointsPrefab, position, pointsPrefab.transform.rotation);
		text.transform.parent = pointsPrefab.transform.parent;
		
		Vector3 localPosition = text.transform.localPosition;
		localPosition.z = pointsPrefab.transform.localPosition.z;
		text.transform.localPosition = localPosition;
		
		return text;
	}

    void Awake()
    {
		Click = initClick;
		Back = initBack;
		BackGround = initBackGround;
		Block = initBlock;
    }

    void Start()
    {
        Util.CheckIfUniqueObject(typeof(MenuManager));
        FindAllElements();
        ShowStartElement();

		MarkedButton = null;
    }

	void Update () {
	}
	
	/// <summary>
	/// A pending startElement takes priority and is cleared after use, so it applies to one scene
	/// start only. Its previous is set to rootElement, so going back returns to the root. The name
	/// must match a MenuElement object's name, or the dictionary lookup throws. With neither
	/// startElement nor rootElement set, nothing is shown.
	/// </summary>
	private void ShowStartElement()
    {
        if (startElement == null)
        {
            if (rootElement != null)
            {
                rootElement.menuShowHide.Show();
                ActiveElement = rootElement;
            }
        }
        else
        {
            allElements[startElement].menuShowHide.Show();
            ActiveElement = allElements[startElement];
            startElement = null;
            ActiveElement.previous = rootElement;
        }
    }

    /// <summary>
    /// Objects that share a name are not an error: the last one found replaces the earlier ones.
    /// </summary>
    private void FindAllElements()
    {
        MenuElement[] elements = FindObjectsOfType(typeof(MenuElement)) as MenuElement[];
        allElements = new Dictionary<string, MenuElement>();

        foreach (var elem in elements)
        {
            if (!allElements.ContainsKey(elem.name))
            {
                allElements.Add(elem.name, elem);
            }
            else
            {
                allElements[elem.name] = elem;
            }
        }
    }

	/// <summary>
	/// Input is locked for 0.75 seconds while the panels animate. Only EST_NEXT records the current
	/// panel as next.previous. Any other type plays the back sound and leaves previous unchanged.
	/// </summary>
	public static void SwitchElement(MenuElement next, ESoundType type = ESoundType.EST_NEXT)
    {
		TalvemexInputManager.LockAllItemForTime(0.75f);

        if (type == ESoundType.EST_NEXT) next.previous = ActiveElement;
        // ActiveElement changes only after the show completes, so during the transition it still
        // names the old panel.
        ActiveElement.menuShowHide.Hide(() => next.menuShowHide.Show(() => ActiveElement = next));
		
		if(type == ESoundType.EST_NEXT){
			Click.Play();
			Back.Stop();
			Block.Stop();
		}
		else{
			Back.Play();
			Click.Stop();
			Block.Stop();
		}
    }
	
	/// <summary>
	/// Each case starts one sound and stops the other two; BackGround is not touched here.
	/// </summary>
	public static void playSound(ESoundType type = ESoundType.EST_NEXT){
		switch(type){
			case ESoundType.EST_NEXT:
				Click.Play();
				Back.Stop();
				Block.Stop();
				break;
			case ESoundType.EST_BACK:
				Back.Play();
				Click.Stop();
				Block.Stop();
				break;
			case ESoundType.EST_BLOCK:
				Block.Play();
				Click.Stop();
				Back.Stop();
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Click, Back and Block share one effects volume; BackGround has its own setter.
	/// </summary>
	public static void setSFXVolume(float volume){
		Click.volume = volume;
		Back.volume = volume;
		Block.volume = volume;
	}
	
	public static void setBGSVolume(float volume){
		BackGround.volume = volume;
	}
}
