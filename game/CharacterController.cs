/*
 * Turns touch input into player moves. Each swipe direction calls the matching PlayerMove method,
 * and a double tap adds the Immortality power-up. Both are ignored while the player is resetting,
 * dead or has control disabled.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterManager))]
public class CharacterController : SingletonBehaviour<CharacterController>
{
    private PlayerMove Movment;

    void Awake()
    {
        // Moves go to the PlayerMove on this GameObject, while the guards below read the
        // PlayerMove singleton.
        Movment = GetComponent<PlayerMove>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnSwipe(TouchManager.SwipeDirection direction)
    {
        if ((SingletonBehaviour<PlayerMove>.Instance.IsReseting ||
            SingletonBehaviour<PlayerMove>.Instance.IsDead ||
            !SingletonBehaviour<PlayerMove>.Instance.ControllEnabled))
            return;

        // Each direction is checked separately, and a swipe matches at most one of them.
        if (direction == TouchManager.SwipeDirection.Left)
        {
            Movment.GoLeft();
        }

        if (direction == TouchManager.SwipeDirection.Right)
        {
            Movment.GoRight();
        }

        if (direction == TouchManager.SwipeDirection.Up)
        {
            Movment.Jump();
        }

        if (direction == TouchManager.SwipeDirection.Down)
        {
            Movment.Down();
        }
    }

    public
    void OnDoubleTap()
    {
        if ((SingletonBehaviour<PlayerMove>.Instance.IsReseting ||
         SingletonBehaviour<PlayerMove>.Instance.IsDead ||
             !SingletonBehaviour<PlayerMove>.Instance.ControllEnabled))
            return;

        SingletonBehaviour<CharacterManager>.Instance.AddPowerUp(CollectableManager.PowerUpType.Immortality);
    }
}
