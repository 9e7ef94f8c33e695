/*
 * Drives the in-game heads-up display as a scene singleton whose static methods other code calls
 * through Hud.Instance. Awake positions the camera-relative elements, measures the life bar mesh
 * at full size and hides the power-up icons. Start then builds the heart row from
 * CharacterManager.Instance.Life. Each frame Update writes the elapsed level time; score, coins,
 * life bar, hearts and power-up icons change only when callers report events. Hearts are kept as a
 * list plus a next-slot position that move together, power-up icons as an ordered list that
 * UpdatePositions restacks after each add or remove, and taps go through HudInput, which hands
 * them to PauseMenu while paused.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class Hud : SingletonBehaviour<Hud> {
	
	/// <summary>
	/// Set by HideHud and cleared by ShowHud.
	/// </summary>
	public static bool IsHidden;
	/// <summary>
	/// Gates the pause button in HudInput; when false, the tap is still reported as handled but
	/// does nothing.
	/// </summary>
	public static bool IsInputEnabled = true;
	
	/// <summary>
	/// Incremented by AddCoin; unlike Score, Awake does not zero it.
	/// </summary>
	public static int Coins;
	/// <summary>
	/// Zeroed in Awake and capped at 9999999 by UpdateScore.
	/// </summary>
	public static int Score;
	/// <summary>
	/// Holds the "Tap to continue" object from ShowEndScreen so that HideEndScreen can destroy it.
	/// </summary>
	private static GameObject TapInfo;
	
	/// <summary>
	/// Template cloned by GetPointsObject; each clone takes this object's parent and local depth.
	/// </summary>
	public GameObject PointsPrefab;
	
	public GameObject ScoreMesh;
	public TextMesh CoinsMesh;
	public GameObject Timer;
	
	public GameObject LifeBar;
	
	public Transform HeartInitialPosition;
	
	public Material HudFrontMaterial;
	
	#region HUD POWERUP ELEMENTS
	
	public Transform PowerUpInitialPosition;
	
	public GameObject HudImmortal;
	public TextMesh ImmortalTimer;
	
	public GameObject HudBonusLevel;
	public TextMesh BonusLevelTimer;
	
	public GameObject HudMultiplier;
	public TextMesh MultiplierTimer;
	
	#endregion
	
	TextMesh TimerText;
	
	/// <summary>
	/// Measured once in Awake while the bar is still full, so every later ratio scales from the
	/// full size.
	/// </summary>
	float LifeBarUVWidth;
	/// <summary>
	/// The x part is the width of the edge from vertex 0 to vertex 1; the y part is the width from
	/// vertex 0 to vertex 3.
	/// </summary>
	Vector2 LifeBarWidth = Vector2.zero;
	
	public Font smallHudFont;
	public Font regularHudFont;
	public Font largeHudFont;
	
	public Font smallPointsFont;
	public Font regularPointsFont;
	public Font largePointsFont;
	
	Font defaultPointsFont;
	
	public Font countDownFont;
	public Font hugeCountDownFont;
	
	public GUIText[] PointsStyledTexts;
	public GUIText[] CountDownStyledTexts;
	
	private CharacterController _playerController;
	
	private bool PlayerDead;
	
	
	/// <summary>
	/// Hearts in the order they were added; RemoveHeart always takes the last one.
	/// </summary>
	private List<Transform> HeartsCollection;
	private int heartsNumber;
	/// <summary>
	/// Active power-up icons in activation order; an icon's index decides its slot in
	/// UpdatePositions.
	/// </summary>
	private List<GameObject> PowerUpOrder;
	
	/// <summary>
	/// Local slot for the next heart; it moves by heartsOffset on each add and moves back on each
	/// remove.
	/// </summary>
	private Vector3 lastHeartPosition = Vector3.zero;
	/// <summary>
	/// Rebuilt from zero on every UpdatePositions call, so after the loop it holds the next free
	/// slot.
	/// </summary>
	private Vector3 lastPowerUpPosition = Vector3.zero;
	
	public float heartsOffset = 1f;
	public float powerUpOffset = 0.2f;
	
	/// <summary>
	/// Factor applied to every point in UpdateScore.
	/// </summary>
	public int StaticMultiplier = 10;
	
	public enum PowerUp {
		StaminaRecovery = 0,
		Untouchable = 1,
		PowerBoost = 2,
		BlockerBoost = 3,
		Attack = 4,
		Pivot = 5
	}
	
	public enum ScoreType {
		PowerUp,
		HitEnemy,
		WinJam,
		Pivot
	}
	
	public float staminaRatio = 1.0f;
	
	public float fx0 = 0.0f;
	public float fx1 = 0.0f;
	public float fx2 = 0.0f;
	public float fx3 = 0.0f;
	
	public float fy0 = 0.0f;
	public float fy1 = 0.0f;
	public float fy2 = 0.0f;
	public float fy3 = 0.0f;
	
	public bool switchChange = false;

	
	#region STATIC METHODS
	
	void Awake ()
	{
		Hud.UpdateHud ();
		
		Score = 0;
		TimerText=Timer.GetComponent<TextMesh>();
		
		// The widths must be read before the first SetToRatio call; measuring after a shrink would
		// make every later ratio scale from a smaller base.
		LifeBarUVWidth = Hud.GetUVWidth(LifeBar.transform);
		LifeBarWidth = GetMeshWidth(LifeBar.transform);
		
		HeartsCollection = new List<Transform>();
		
		
		// A ratio of 1 draws the bar at its full measured width.
		Hud.SetToRatio(Hud.Instance.LifeBar.transform, 1, LifeBarWidth, LifeBarUVWidth);
		Hud.Instance.HudBonusLevel.SetActiveRecursively(false);
		Hud.Instance.HudMultiplier.SetActiveRecursively(false);
		Hud.Instance.HudImmortal.SetActiveRecursively(false);
		
		PowerUpOrder = new List<GameObject>();
	}
	
	void Start()
	{
		_playerController=GameObject.Find("Player").GetComponent<CharacterController>();
		// This check only catches a Player object that has no CharacterController.
		if( _playerController==null ) {
			Debug.LogError ("Player Prefab not set in InputManager");
		}
		
		// Clears any hearts and rebuilds the row to match the current life count.
		ResetHeartBar();
	}
	
	void SetFontSize()
	{
		GUIText[] comps  = gameObject.GetComponentsInChildren<GUIText>(); 
		
		if(Screen.width <= 480)
		{
			foreach(GUIText text in comps){
				text.font = smallHudFont;
			}
			
			if(PointsStyledTexts.Length>0)
				foreach( GUIText text in PointsStyledTexts)
					text.font = smallPointsFont;
			
			if(CountDownStyledTexts.Length>0)
				foreach( GUIText text in CountDownStyledTexts)
					text.font = countDownFont;
		}	
		else if(Screen.width >= 1024)
		{
			foreach(GUIText text in comps){
				text.font = largeHudFont;
			}
			
			if(PointsStyledTexts.Length>0)
				foreach( GUIText text in PointsStyledTexts)
					text.font = largePointsFont;
			
			if(CountDownStyledTexts.Length>0)
				foreach( GUIText text in CountDownStyledTexts)
					text.font = hugeCountDownFont;
		}
	}
	
	void Update()
	{
		// Minutes wrap at 60, so 125.7 s shows "2:05" and 3725 s also shows "2:05".
		TimeSpan t = TimeSpan.FromSeconds(Time.timeSinceLevelLoad);
		TimerText.text = string.Format("{0:D1}:{1:D2}", t.Minutes, t.Seconds);
	}
	
	public static void HideHud()
	{
		// Controls tagged PauseMenu stay enabled so the pause menu remains visible; ShowHud
		// re-enables everything without that check.
		GUITexture[] guiTextures = Hud.Instance.gameObject.GetComponentsInChildren<GUITexture>();
		foreach (GUITexture gui in guiTextures) {
			if(gui.tag != "PauseMenu")
				gui.enabled = false;
		}
		
		GUIText[] guiTexts = Hud.Instance.gameObject.GetComponentsInChildren<GUIText>();
		foreach (GUIText gui in guiTexts) {
			if(gui.tag != "PauseMenu")
				gui.enabled = false;
		}
		
		MeshRenderer[] meshRenderers = Hud.Instance.gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mr in meshRenderers) {
			if(mr.tag != "PauseMenu")
				mr.enabled = false;
		}
		
		IsHidden = true;
	}
	
	
	public static void ShowHud()  
	{
		GUITexture[] guiTextures = Hud.Instance.gameObject.GetComponentsInChildren<GUITexture>();
		foreach (GUITexture gui in guiTextures) {
			gui.enabled = true;
		}
		
		GUIText[] guiTexts = Hud.Instance.gameObject.GetComponentsInChildren<GUIText>();
		foreach (GUIText gui in guiTexts) {
			gui.enabled = true;
		}
		
		MeshRenderer[] meshRenderers = Hud.Instance.gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mr in meshRenderers) {
			mr.enabled = true;
		}
		
		IsHidden = false;
	}
	
	public static void UpdatePlayerStats(bool isDead, int life,int maxLife)
	{
		// For example, 3 of 5 gives 0.6; a maxLife of 0 gives Infinity, or NaN when life is also
		// 0.
		float ratio = (float)life/maxLife;
		
		Hud.SetToRatio(Hud.Instance.LifeBar.transform, ratio, Hud.Instance.LifeBarWidth,Hud.Instance.LifeBarUVWidth);
		
		Hud.Instance.PlayerDead = isDead;
	}
	
	
	
	public static bool HudInput(GameObject touchedObject, TouchPhase phase)
	{
		bool isInputHandled = true;
		
		// While paused, every tap goes to PauseMenu.PauseInput.
		if(PauseMenu.IsPause)
		{
			isInputHandled = PauseMenu.PauseInput(touchedObject,phase);
		}else
		{
			switch(touchedObject.name)
			{
			case "Opt1":
				if(phase == TouchPhase.Began  && IsInputEnabled)
				{}
				break;
				
			case "HUDPause":
				if(phase == TouchPhase.Began  && IsInputEnabled)
				{
					// The HUD is hidden first; OnShow then sets timeScale to 0, and the menu's
					// slide-out later calls ShowHud.
					Hud.HideHud();
					PauseMenu.OnShow();
				}
				break;
			// Any other object name reports the tap as not handled.
			default:
				isInputHandled = false;
				break;
			}
		}
		return isInputHandled;
	}
	
	
	
	
	public static void ScreenTouched(int n)
	{
		if(n>0)
		{
		}
	}
	
	void OnDrawGizmos()
	{
		
	}
	
	public static void SetToRatio(Transform bar, float ratio, Vector2 originalWidth, float uvOriginalWidth)
	{
		// The bar is cropped, not squashed: vertex x positions and UV x values are moved by the
		// same ratio.
		MeshFilter mf = (MeshFilter)bar.GetComponent(typeof(MeshFilter));
		var vertex = mf.mesh.vertices;
		
		// With no stored width, vertices 1 and 3 are pulled toward vertex 0: with v0.x = 0, v1.x =
		// -4 and ratio 0.5, v1.x becomes -2.
		if(originalWidth == Vector2.zero){
			vertex[1].x = vertex[0].x - (ratio * (vertex[0].x - vertex[1].x));
			vertex[3].x = vertex[0].x - (ratio * (vertex[0].x - vertex[3].x));
			mf.mesh.vertices = vertex;
		}else{
			
			// When switchChange is set on the instance, the ratio is ignored and vertices 1 and 3
			// are placed fx0 from vertex 0.
			if(Hud.instance && Hud.Instance.switchChange)
			{
				vertex[1].x = vertex[0].x + Hud.Instance.fx0;
				vertex[3].x = vertex[0].x + Hud.Instance.fx0;
			}
			else
			{
				// Vertices 1 and 3 stay fixed and vertices 0 and 2 move, so repeated calls do not
				// accumulate: with v1.x = -2, width 4 and ratio 0.75, v0.x becomes 1.
				vertex[0].x = vertex[1].x + (ratio * originalWidth.x);
				vertex[2].x = vertex[3].x + (ratio * originalWidth.y);
			}
			
			mf.mesh.vertices = vertex;
		}
		
		// Keeps the mesh bounds in line with the moved vertices.
		mf.mesh.RecalculateBounds();
		
		Vector2[] UV = mf.mesh.uv;
		
		// With UV0.x = 1, a UV width of 1 and ratio 0.6, both values become 0.4, so only 60% of
		// the texture shows.
		UV[1].x = UV[0].x - uvOriginalWidth * ratio;
		UV[3].x = UV[0].x - uvOriginalWidth * ratio;
		
		mf.mesh.uv = UV;
		
		Debug.Log(bar.gameObject.name+"AFTER: v0:"+vertex[0].x +": v1:"+vertex[1].x+": v2:"+vertex[2].x+": v3:"+vertex[3].x);
		Debug.Log(bar.gameObject.name+"UVS AFTER: v0:"+UV[0].x +": v1:"+UV[1].x+": v2:"+UV[2].x+": v3:"+UV[3].x);
		Debug.Log("UVMESHWIDTH:"+uvOriginalWidth);
	}
	
	public static Vector2 GetMeshWidth(Transform bar){
		MeshFilter mf = (MeshFilter)bar.GetComponent(typeof(MeshFilter));
		var vertex = mf.mesh.vertices;
		Vector2 width = Vector2.zero;
		
		// Returns positive widths whichever side vertex 1 lies on; for example, v0 = 2, v1 = -2
		// and v3 = -2 give (4, 4).
		if(vertex[1].x > vertex[0].x){
			width.x = vertex[1].x - vertex[0].x;
			width.y = vertex[3].x - vertex[0].x;
		}else{
			width.x =  vertex[0].x - vertex[1].x;
			width.y =  vertex[0].x - vertex[3].x;
		}
		
		return width;
	}
	
	public static float GetUVWidth(Transform bar){
		MeshFilter mf = (MeshFilter)bar.GetComponent(typeof(MeshFilter));
		var uv = mf.mesh.uv;
		
		// Positive when vertex 0's u coordinate lies to the right of vertex 1's; for example, 1 -
		// 0 gives 1.
		return uv[0].x - uv[1].x;
	}
	
	public static void UpdateHud()
	{
		HudElementController[] elements = Hud.Instance.GetComponentsInChildren<HudElementController>();
		// The root is moved and parented to the main camera before the children re-align; the Hud
		// object must carry a HudPositionController.
		Hud.Instance.GetComponent<HudPositionController>().SetControllerPosition();
		
		foreach(HudElementController element in elements){
			element.UpdateElement();
		}
	}
	
	#endregion
	
	#region DYNAMIC METHODS
	
	public static void SetText(string text)
	{
		
		// The object is spawned at the HUD origin and made visible before Points starts it.
		GameObject pointText = GetPointsObject(Hud.Instance.transform.position);
		
		pointText.renderer.enabled = true;
		
		pointText.GetComponent<Points>().OnStart(text,false);
		
		
	}
	
	public static void AddCoin()
	{
		Coins++;
		Hud.Instance.CoinsMesh.text = Coins.ToString();
	}
	
	public static void AddPoints()
	{
		// ScoreScript is notified, then one point goes through the usual multipliers.
		SingletonBehaviour<ScoreScript>.Instance.AchivmentOnPoints();
		
		UpdateScore (1);
	}
	
	public static void AddPoints(ScoreType type, Vector3 position)
	{
		// Only HitEnemy changes the score; the other types do nothing.
		switch(type)
		{
		case ScoreType.HitEnemy:
			
			UpdateScore(1);
			break;
		case ScoreType.WinJam:
			break;
		case ScoreType.PowerUp:
			break;
		}
		
		
	}
	
	
	public static GameObject GetPointsObject(Vector3 position)
	{
		GameObject text = Instantiate(Hud.Instance.PointsPrefab, position, Hud.Instance.PointsPrefab.transform.rotation) as GameObject;
		
		// Reparenting keeps the world position given; only the local z is then set to the
		// prefab's, so every popup sits at the same HUD depth.
		text.transform.parent = Hud.Instance.PointsPrefab.transform.parent;
		
		Vector3 myPosition = text.transform.localPosition;
		myPosition.z = Hud.Instance.PointsPrefab.transform.localPosition.z;
		
		text.transform.localPosition = myPosition;
		
		return text;
	}
	
	
	public static void UpdateScore(int points)
	{
		// For example, 1 point with PointMultiplier 2 and StaticMultiplier 10 adds 20.
		Score += points * GameManager.Instance.PointMultiplier * Hud.Instance.StaticMultiplier;
		// The cap keeps the text to at most seven digits.
		Score = Mathf.Min(Score, 9999999);
		
		Hud.Instance.ScoreMesh.GetComponent<TextMesh> ().text = Score.ToString();
	}
	
	//Race Functions
	public static void UpdateRaceScore(string score)
	{
	}
	
	public static void ShowEndScreen()
	{
		// Placed two units along the HUD's up direction, above where SetText popups appear.
		TapInfo = GetPointsObject(Hud.Instance.transform.position + (Hud.Instance.transform.up * 2));
		
		TapInfo.renderer.enabled = true;
		
		TapInfo.GetComponent<Points>().OnStart("Tap to continue",true);
	}
	
	public static void HideEndScreen()
	{
		Destroy(TapInfo);
	}
	
	public static void AddHeart(Transform heart, bool inPlace = false){
		
		// Once the row holds Life hearts, the incoming heart object is destroyed instead of being
		// added.
		if(Hud.Instance.HeartsCollection.Count >= CharacterManager.Instance.Life){
			Destroy(heart.transform.gameObject);
			return;
		}
		
		heart.parent = Hud.Instance.HeartInitialPosition.parent;
		
		Debug.Log("HEART ADDED:" + CharacterManager.Instance.Life);
		
		// A collected heart flies to its slot, while in-place hearts snap there at once; either
		// way the slot pointer advances now, so the next heart takes the next slot.
		if(!inPlace){
			heart.GetComponent<Collectable>().MoveToTarget(Hud.Instance.lastHeartPosition, Hud.Instance.HeartInitialPosition.localScale);
		}else{
			heart.localPosition =  Hud.Instance.lastHeartPosition;
			heart.localRotation = Quaternion.identity;
			heart.localScale = Hud.Instance.HeartInitialPosition.localScale;
			
			heart.GetComponent<Collectable>().SetToHud();
		}
		
		// With heartsOffset 1, hearts fill local x = 0, 1, 2 in the parent of
		// HeartInitialPosition, which supplies only the parent and the scale.
		Hud.Instance.lastHeartPosition +=  Vector3.right * Hud.Instance.heartsOffset;
		
		Hud.Instance.HeartsCollection.Add(heart);
	}
	
	public static void RemoveHeart(){
		
		if(Hud.Instance.HeartsCollection.Count > 0){
			
			Debug.Log("HEART REMOVED:" + CharacterManager.Instance.Life);
			
			GameObject heart = Hud.Instance.HeartsCollection[Hud.Instance.HeartsCollection.Count-1].gameObject;
			Hud.Instance.HeartsCollection.RemoveAt(Hud.Instance.HeartsCollection.Count-1);
			
			Hud.Instance.lastHeartPosition -=  Vector3.right * Hud.Instance.heartsOffset;
			
			// A heart already destroyed elsewhere compares equal to null, so only its list entry
			// and slot are dropped.
			if(heart != null){
				Destroy(heart);
			}
		}
		
		
	}
	
	public static void ResetHeartBar(){
		
		RemoveHeartBar();
		
		// Fills hearts up to Life, the cap AddHeart keeps to.
		while(CharacterManager.Instance.Life > Hud.Instance.HeartsCollection.Count){
			// Each heart is a fresh copy of the life power-up prefab, snapped into its slot.
			GameObject heartObject = Instantiate(SingletonBehaviour<WorldManager>.Instance.PowerUpManager.PrefabPowerUpLife) as GameObject;
			AddHeart(heartObject.transform, true);
		}
	}
	
	public static void RemoveHeartBar(){
		// Ends because each RemoveHeart call removes one entry while the count is above zero.
		while (Hud.Instance.HeartsCollection.Count >0){
			RemoveHeart();
		}
	}
	
	#region CONTROLLER VIEWS
	
	public static void AddPowerUp(CollectableManager.PowerUpType powerUp, float time){
		
		switch(powerUp){
		case CollectableManager.PowerUpType.BonusLevel:
			Hud.Instance.HudBonusLevel.SetActiveRecursively(true);
			// UpdatePositions then reassigns every listed icon's position, so the final slot comes
			// from list order.
			Hud.Instance.HudBonusLevel.transform.localPosition = Hud.Instance.PowerUpInitialPosition.localPosition + Hud.Instance.lastPowerUpPosition;
			SetTimer(powerUp, time);
			// Adding the same type twice lists its icon twice; List.Remove in RemovePowerUp drops
			// only the first entry.
			Hud.Instance.PowerUpOrder.Add(Hud.Instance.HudBonusLevel);
			break;
		case CollectableManager.PowerUpType.DoublePoints:
			Hud.Instance.HudMultiplier.SetActiveRecursively(true);
			Hud.Instance.HudMultiplier.transform.localPosition = Hud.Instance.PowerUpInitialPosition.localPosition + Hud.Instance.lastPowerUpPosition;
			SetTimer(powerUp, time);
			Hud.Instance.PowerUpOrder.Add(Hud.Instance.HudMultiplier);
			break;
		case CollectableManager.PowerUpType.Immortality:
			Hud.Instance.HudImmortal.SetActiveRecursively(true);
			Hud.Instance.HudImmortal.transform.localPosition = Hud.Instance.PowerUpInitialPosition.localPosition + Hud.Instance.lastPowerUpPosition;
			SetTimer(powerUp, time);
			Hud.Instance.PowerUpOrder.Add(Hud.Instance.HudImmortal);
			break;
		}
		
		UpdatePositions();
	}
	
	public static void SetTimer(CollectableManager.PowerUpType powerUp, float time){
		
		TimeSpan t = TimeSpan.FromSeconds(time); 
		// For example, 75.4 s shows "1:15"; types without a timer are ignored.
		string timeLeft = string.Format("{0:D1}:{1:D2}", t.Minutes, t.Seconds);
		
		switch(powerUp){
		case CollectableManager.PowerUpType.BonusLevel:
			Hud.Instance.BonusLevelTimer.text =timeLeft; 
			break;
		case CollectableManager.PowerUpType.DoublePoints:
			Hud.Instance.MultiplierTimer.text =timeLeft; 
			break;
		case CollectableManager.PowerUpType.Immortality:
			Hud.Instance.ImmortalTimer.text =timeLeft; 
			break;
		}
	}
	
	public static void RemovePowerUp(CollectableManager.PowerUpType powerUp){
		
		switch(powerUp){
		case CollectableManager.PowerUpType.BonusLevel:
			Hud.Instance.HudBonusLevel.SetActiveRecursively(false);
			Hud.Instance.PowerUpOrder.Remove(Hud.Instance.HudBonusLevel);
			break;
		case CollectableManager.PowerUpType.DoublePoints:
			Hud.Instance.HudMultiplier.SetActiveRecursively(false);
			Hud.Instance.PowerUpOrder.Remove(Hud.Instance.HudMultiplier);
			break;
		case CollectableManager.PowerUpType.Immortality:
			Hud.Instance.HudImmortal.SetActiveRecursively(false);
			Hud.Instance.PowerUpOrder.Remove(Hud.Instance.HudImmortal);
			break;
		}
		
		UpdatePositions();
	}
	
	static void UpdatePositions(){
		
		Hud.Instance.lastPowerUpPosition = Vector3.zero;
		
		foreach(GameObject powerUp in Hud.Instance.PowerUpOrder){
			
			powerUp.transform.localPosition = Hud.Instance.lastPowerUpPosition;
			
			// With powerUpOffset 0.2, icons stack at local z = 0, -0.2, -0.4.
			Hud.Instance.lastPowerUpPosition -= Vector3.forward * Hud.Instance.powerUpOffset;
			
		}
	}
	#endregion
	
	#endregion
}
