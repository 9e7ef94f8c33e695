/*
 * Fills the achievement board from AchievementLibrary, pairing each library entry in dictionary
 * order with the Achivments slot at the same index. Each slot gets the description, a done mark
 * and a material chosen by whether the achievement is global. Global achievements also show their
 * progress as a percentage.
 */
using UnityEngine;

public class MenuAchivments : SingletonBehaviour<MenuAchivments>
{
    public Transform[] Achivments;
    public Material Localmaterial;
    public Material GlobalMaterial;
    
    public TextMesh CountInfo;
    void Start()
    {
        setAchivments();
    }
    public void setAchivments()
    {
        int i = 0;
        AchievementLibrary.Load();
        // Slots are matched by enumeration position, so Achivments must hold at least as many
        // entries as the library.
        foreach (Achievement achiv in AchievementLibrary.dict.Values)
        {
            Achivments[i].FindChild("InfoText").GetComponentInChildren<TextMesh>().text = achiv.Description;
            if (achiv.Done)
            {
                Achivments[i].FindChild("AchivmentMark").renderer.enabled = true;
            }
            else
            {
                Achivments[i].FindChild("AchivmentMark").renderer.enabled = false;
            }
            if (achiv.Global)
            {
                if (Achivments[i].FindChild("CountText") != null)
                {
                    CountInfo = Achivments[i].FindChild("CountText").GetComponent<TextMesh>();
                }
                if (CountInfo != null)
                {
                    Debug.Log("Achiv: " + achiv.Value + " " + achiv.MaxValue + " "+(int)((float)achiv.Value / achiv.MaxValue * 100));
                    // Example: Value 30 of MaxValue 40 gives 75%, and values past the maximum are
                    // capped at 100%.
                    CountInfo.text = (Mathf.Clamp((int)((float)achiv.Value / achiv.MaxValue * 100), 0, 100)) + "%";
                    Debug.Log(CountInfo.text);
                    // Clearing CountInfo stops a later global slot that has no CountText child
                    // from writing into this slot's text.
                    CountInfo = null;
                }

                Achivments[i].renderer.material = GlobalMaterial;
            }
            else
            {
                Achivments[i].renderer.material = Localmaterial;
            }
            i++;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateInfo(int index)
    {



    }
}
