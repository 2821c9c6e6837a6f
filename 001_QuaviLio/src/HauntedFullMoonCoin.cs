/*
 * Declares a Coin subtype that adds nothing to Coin's behaviour.
 */
using UnityEngine;

public class HauntedFullMoonCoin : Coin
{

}
