using UnityEngine;

//each item that the player can affect in gameplay
//isn't a singleton so that you can simultaneously have a story teritory and a overworld landmark
public class GameplayItem : MonoBehaviour
{
    #region Class Variables
    [SerializeField]
    public string m_id = string.Empty;
    #endregion

    #region Unity Overrides
    /// <summary>
    /// Editor-only check; in player builds the conditional call is removed entirely.
    /// </summary>
    private void Awake()
    {
        validity_checks();
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    protected virtual void validity_checks()
    {
        // An empty id makes get_name return an empty string.
        if (m_id == string.Empty) Debug.LogError(gameObject.name + ": m_id not set", this);
    }
    #endregion

    public string get_name()
    {
        return m_id;
    }
}
