using System;
using UnityEngine;

/// <summary>
/// This holds basic information about our machines for when we don't have the game instance created.
/// </summary>
[Serializable]
public class MachineInfoData //wrapper class for info about individual machines... maintains no state other than readable data
{
  [SerializeField]
  private string m_machine_id = string.Empty;
  public string MachineID { get { return m_machine_id; } }
}

/// <summary>
/// Exists only while its scene is loaded; Awake registers it as the singleton instance.
/// </summary>
public class MachineInfo : MonoBehaviourSingleton<MachineInfo> //used to find info about machines when no game instance is created... uses scene state (exists only when scene is loaded)
{
  [SerializeField]
  private MachineInfoData[] m_machine_info_data_objects;

  private const string LAST_ACTIVE_MACHINE_SAVE_KEY = "LastActiveMachine"; //used to look up last active machine

  public string LastMachinePlayed
  {
    get
    {
      // Falls back to the first configured machine when nothing is saved, so the array needs at
      // least one entry or this getter throws.
      string last_active_machine_id = SaveSystemHelper.get_string(LAST_ACTIVE_MACHINE_SAVE_KEY, MachineInfoData[0].MachineID);//use the first object in the array if no last active machine is found
      return last_active_machine_id;
    }
    // Persists the id as given; it is not checked against the configured machines.
    set { SaveSystemHelper.set_string(LAST_ACTIVE_MACHINE_SAVE_KEY, value); }
  }

  public MachineInfoData[] MachineInfoData
  {
    get { return m_machine_info_data_objects; }
  }

  private void Awake()
  {
    Instance = this;
  }

}
