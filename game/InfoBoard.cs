/*
 * Shows the player's coin and point totals on three text meshes, plus one robot's shop state.
 * Start loads UserData, paints the totals once and subscribes InfoChanged to UserData.OnDataChange
 * so later changes repaint them; OnDestroy removes that subscription. Awake calls
 * UserData.ResetEvent, which runs before this object's Start subscribes.
 */
using UnityEngine;

public class InfoBoard : SingletonBehaviour<InfoBoard> {

    public TextMesh CoinsText;
    public TextMesh ShopCoinsText;
    public TextMesh PoinstText;
    public TextMesh RoboInfoText;
    public TextMesh RoboInfoCost;
	public Renderer Background;
	
	private void Awake()
	{
		UserData.ResetEvent();
	}

	void Start () {
		UserData.Load();
		InfoChanged();
		UserData.OnDataChange += this.InfoChanged;
	}
	
	void Update () {
	
	}
	
	private void OnDestroy()
	{
		UserData.OnDataChange -= this.InfoChanged;
	}

	/// <summary>
	/// Owned and achievement-locked robots hide Background and leave the cost blank. Only a buyable
	/// robot shows "Price:" with the price on a second line and enables Background.
	/// </summary>
	public void SetRobotInfo(bool unlocked, int price, bool isAchivment = false)
	{
		RoboInfoCost.text = string.Empty;
		
		if(unlocked == true) { Background.enabled = false; RoboInfoText.text = "Owned"; }
		else if(isAchivment)
		{
			RoboInfoText.text = "Locked";
			Background.enabled = false;
		}
		else { RoboInfoCost.text = "Price:\n" + price.ToString(); RoboInfoText.text = "Buy"; Background.enabled = true; }
	}

	public void InfoChanged()
	{
		CoinsText.text = UserData.coins.ToString();
		PoinstText.text = UserData.globalPoints.ToString();
		ShopCoinsText.text = UserData.coins.ToString();
	}
}
