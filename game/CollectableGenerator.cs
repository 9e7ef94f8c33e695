/*
 * Lays out a bonus-level coin trail under a single "preset" group. Coins are spaced evenly along z
 * over height minus one spacing. Along the way, x and y wander in random turns that stay inside
 * three lanes horizontally and the range 0 to 2 vertically. The position is a static field, so
 * each call continues from where the previous call (on any instance) left off.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CollectableGenerator : MonoBehaviour 
{ 	
    
    public GameObject CoinPrefab;
	public GameObject TrackPrefab;
	
	public int NumberOfLines = 3;
	
	public bool UpdateInEditor = false;
	
	public bool FlipUpForward = false;
	public float distanceBetween = 1.0f;
	public float distanceBetweenLines = 1.85f;
	public bool isCurved;
	public float curveHeight = 1;
	public int startOffset = 0;

	public float height = 19.6f; 
	public float width = 5.0f;

    public float xFactor= 0.4f;
    public float yFactor = 0.4f;

	/// <summary>
	/// Shared by every instance and never reset here, so a generated trail starts from the last
	/// coin of the previous trail.
	/// </summary>
	static Vector3 position = Vector3.zero;
	
	void Start ()
    {
	}
	
	void Update ()
    {
	}


    /// <summary>
    /// Creates an empty child of the generator carrying a CollectableGroup with the given line and
    /// position. The coins are parented to it.
    /// </summary>
    private GameObject CreateCollectableGroup(int lineId, CollectableGroup.GroupPosition trackPosition)
    {
		GameObject gameObject = new GameObject();
		
		CollectableGroup collectableGroup = gameObject.AddComponent<CollectableGroup>();
		
		collectableGroup.LineId = lineId;
		collectableGroup.trackPosition = trackPosition;
		gameObject.transform.parent = this.transform;
		gameObject.name = "preset";
		
		return gameObject;
	}
	

    private int GetNumberOfObjects()
    {
        // Truncates to whole steps. With the defaults, (19.6 - 1) / 1 = 18.6 becomes 18.
        return (int)((height - distanceBetween) / distanceBetween);
    }

    private float GetRealItemDistance()
    {
        int numberOfItems = GetNumberOfObjects();
        // Spreads the leftover length over the gaps. For example, (18.6 % 1) = 0.6, and 0.6 / 18 ≈
        // 0.033, giving a spacing of about 1.033.
        float extraSpace = ((height - distanceBetween) % distanceBetween);
        return distanceBetween + (extraSpace / numberOfItems);
    }


    //BONUS LEVEL
    public void GenerateBonusLevel()
    {
        //Create coins

        float realItemDistance = GetRealItemDistance();
        int numberOfItems = GetNumberOfObjects();

        GameObject newObject;


        // Countdowns in items until the next horizontal and vertical turns.
        int nextXMoveDistance = WorldManager.Random.Next(5, 10);
        int nextYMoveDistance;

        do
        {
            nextYMoveDistance = WorldManager.Random.Next(10, 20);
        } while (nextYMoveDistance < nextXMoveDistance+1 && nextYMoveDistance > nextXMoveDistance-1);
        



        float xMoveDirection=0.0f;
        float yMoveDirection=0.0f;

        GameObject group = CreateCollectableGroup(0, CollectableGroup.GroupPosition.Enter);

        int xwalkCounter = 0;
        int ywalkCounter = 0;

        float i = 0;
        float z = 0;

        // Runs numberOfItems + 1 times, placing 19 coins with the defaults. The last coin's z is
        // 18 × 1.033 ≈ 18.6.
        while (i <= numberOfItems)
        {
            // No new turn starts in the last two items, so a turn is never cut short.
            if (nextXMoveDistance == 0 && i < numberOfItems-1)
            {
                nextXMoveDistance = WorldManager.Random.Next(5, 10);
                xMoveDirection = GetXDirection(position.x);
                xwalkCounter = 0;
            }
            if (nextYMoveDistance == 0 && i < numberOfItems-1)
            {
                
                do
                {
                    nextYMoveDistance = WorldManager.Random.Next(10, 20);
                } while (nextYMoveDistance < nextXMoveDistance + 1 && nextYMoveDistance > nextXMoveDistance - 1);

                yMoveDirection = GetYDirection(position.y);
                ywalkCounter = 0;
            }


            position.y += yMoveDirection;
            position.x += xMoveDirection;



            // A direction lasts for two coins before dropping to zero. Two half-lane steps
            // therefore make one full lane change (2 × 0.925 = 1.85), and two 0.5 steps make a y
            // change of 1.
            if (xwalkCounter == 1)
            {
                xMoveDirection = 0;
            }
            xwalkCounter++;

            if (ywalkCounter == 1)
            {
                yMoveDirection = 0;
            }
            ywalkCounter++;







            position.z = z;

            newObject = Instantiate(CoinPrefab, this.transform.position + position, this.transform.rotation) as GameObject;
            newObject.transform.parent = group.transform;
            

            nextXMoveDistance--;
            nextYMoveDistance--;
            i++;
            z += realItemDistance;
        }


    }

    /// <summary>
    /// Returns a half-lane step. It points toward the centre at the outer lanes and is random in
    /// between, so x starting from zero stays within ±distanceBetweenLines.
    /// </summary>
    float GetXDirection(float position)
    {
        float direction = 0;
        if (position >= distanceBetweenLines)
        {
            direction -= (distanceBetweenLines / 2);
        }
        else if (position <= -distanceBetweenLines)
        {
            direction += (distanceBetweenLines / 2);
        }
        else
        {
            // decide between on left or right icluding first line
            float random = WorldManager.Random.Next(0, 100);
            if (random < 50)
                direction -= (distanceBetweenLines / 2);
            else
                direction += (distanceBetweenLines / 2);
        }
        return direction;
    }

    /// <summary>
    /// Returns 0.5 or -0.5 toward the range 0 to 2, choosing at random in between. With the
    /// two-coin walk, y moves between 0, 1 and 2.
    /// </summary>
    float GetYDirection(float position)
    {
        float direction = 0;
        if (position >= 2f)
        {
            direction = -0.5f;
        }
        else if (position <= 0)
        {
            direction = 0.5f;
        }
        else
        {
            float random = WorldManager.Random.Next(0, 100);
            if (random < 50)
                direction = -0.5f;
            else
                direction = 0.5f;
        }
        return direction;
    }
}
