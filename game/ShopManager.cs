/*
 * Singleton holding inspector references to the shop's item controllers. Its methods have empty
 * bodies, so it serves only as a place to reach those controllers.
 */
using UnityEngine;

public class ShopManager : SingletonBehaviour<ShopManager>
{

    // Use this for initialization


    void Start()
    {


    }
    public ItemController AquaGear;
    public ItemController JetPack;
    public ItemController Immortal;
    public ItemController BonusLevel;
    public ItemController Multiplier;
    public ItemController Energy;
    public ItemController Coinpack1;
    public ItemController CoinPack2;
    public ItemController CoinPack3;
    public ItemController CoinPack4;


    // Update is called once per frame
    void Update()
    {


    }

    public void UpdateManager()
    {

    }

}
