/*
 * End-of-race summary. Once the animation stops and delay runs out, it counts the race coins up on
 * screen and adds PointsforCoin points for each coin. When the count reaches UserData.raceCoins,
 * it adds that bonus to racePoints, keeps globalPoints as the best score, saves and posts the
 * score. dataToSave makes this happen once.
 */
using UnityEngine;

public class SummaryScreenMgr : MonoBehaviour
{
    public TextMesh PointsLabel;
    public TextMesh CoinsLabel;
    public bool IsAnimationPlaying = false;

    private float coinsShown = 0;
    public int PointsforCoin = 1000;
    public float changingSpeed = 5;
	
	private bool dataToSave = true;

    void Start()
    {
        UserData.Load();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        PointsLabel.text = UserData.racePoints.ToString();
        coinsShown = 0;
        CoinsLabel.text = "0";
		Debug.Log("MenuCoins" + UserData.raceCoins);
    }
	
	
	public float delay = 0.5f;
	
	
	
	void Update()
	{
		IsAnimationPlaying = animation.isPlaying;
		
		if(!animation.isPlaying && dataToSave){
			delay -= Time.deltaTime;
			if(delay > 0.0f)
				return;
			
			// Lerping toward coinsShown + 10 adds 10 × deltaTime × changingSpeed each frame; at 60
			// fps and speed 5 that is about 0.83 coins a frame, or 50 a second.
			coinsShown = Mathf.Lerp(coinsShown, coinsShown + 10.0f, Time.deltaTime*changingSpeed);
				
			// The clamp keeps the count from passing raceCoins, so the equality test below is
			// reached.
			coinsShown = Mathf.Min(coinsShown, UserData.raceCoins);
			CoinsLabel.text = ((int)coinsShown).ToString();
			PointsLabel.text = (UserData.racePoints + (int)coinsShown * PointsforCoin).ToString();
			
			if((int)coinsShown == UserData.raceCoins){
				dataToSave = false;
				
				UserData.racePoints += (int)coinsShown * PointsforCoin;
				UserData.globalPoints = Mathf.Max(UserData.globalPoints, UserData.racePoints);
				
				UserData.Save();

                FacebookMgr.PostScore();
			}
		}
	}
}
