using UnityEngine;

/// <summary>
/// Dictionary mapping standard machine names to rewards (used in the collections manager, and the scratch/blackjack chest for showing machine-specific rewards).
/// </summary>
[System.Serializable]
public class DictionaryMachineRewards : UnitySerializableDictionary<MachineNames, GameObject> {}
