/*
 * Button that equips one tier of an upgrade item. Its material shows whether UserData marks that
 * tier as used; it is set in Awake and again whenever the button becomes visible.
 */
using UnityEngine;

public class UpgradeUse : MenuButton {
	public GameObject model;
	public Material UnactiveMaterial;
	public EItemUpgrade itemLevel;
	public EItemType itemType;
	public UpgradeUse[] otherTierButton;
	
	public void Awake()
	{
		UserData.Load();
		
		if(UserData.IsItemUsed(itemType, (int)itemLevel)){
			gameObject.renderer.material = activeMaterial;
		}
		else{
			gameObject.renderer.material = UnactiveMaterial;
		}
		
		UpdateModel();
	}

	public void UpdateModel()
	{
		
	}

    public void OnBecameVisible()
    {
		if(UserData.IsItemUsed(itemType, (int)itemLevel)){
			gameObject.renderer.material = activeMaterial;
		}
		else{
			gameObject.renderer.material = UnactiveMaterial;
		}
    }
	
	/// <summary>
	/// Only owned tiers react. Touching the tier in use sets the item's used tier to 0. Touching
	/// another tier equips it and switches the buttons in otherTierButton to their inactive
	/// material. Either way the change is saved and the click sound plays.
	/// </summary>
	public override void OnTouch()
	{		
		if(UserData.IsItemOwned(itemType, (int)itemLevel)){
			if(UserData.IsItemUsed(itemType, (int)itemLevel)){
				UserData.UseItem(itemType, 0);
				gameObject.renderer.material = UnactiveMaterial;
			}
			else{
				UserData.UseItem(itemType, (int)itemLevel);
				gameObject.renderer.material = activeMaterial;
				
				foreach(UpgradeUse other in otherTierButton){
					other.gameObject.renderer.material = other.UnactiveMaterial;
				}
			}

			UserData.Save();
			UpdateModel();
		
			MenuManager.playSound(ESoundType.EST_NEXT);
		}
	}
}
