using UnityEngine;

public class CoinFriction : Friction
{
	private void Awake()
	{
	}

	protected override void set_physic_material(PhysicMaterial physic_material)
	{
		// make sure to set the new friction level on every existing coin
		foreach (ItemCollectable item in MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField)
		{
			// Only basic coins change friction; other collectables keep their own material.
			if (item.SystemId == "Coin" && item.GroupId == "Basic")
			{
				Coin coin = item as Coin;
				if (coin != null)
				{
					coin.set_collider_physic_material(physic_material);
				}
			}
		}
	}
}
