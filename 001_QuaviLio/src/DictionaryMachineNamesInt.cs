/*
 * Gives a serializable dictionary from MachineNames keys to integer values.
 */
using System;
using UnityEngine;

[Serializable]
public class DictionaryMachineNamesInt : UnitySerializableDictionary<MachineNames, int> { }
