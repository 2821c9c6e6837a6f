/*
 * Describes a signed change to one resource type, kept in serialized fields and saved or loaded as
 * two entries derived from a base key. Each arithmetic operator builds a new instance that keeps
 * the left operand's type and uses only the right operand's amount.
 */
using UnityEngine;

[System.Serializable]
public class PlayerResourceChangeData
{
    [SerializeField]
    private PlayerResourceType m_player_resource_type;
    public PlayerResourceType PlayerResourceType { get { return m_player_resource_type; } private set { m_player_resource_type = value; } }
    
    [SerializeField]
    private int m_amount;
    public int Amount { get { return m_amount; } private set { m_amount = value; } }

    /// <summary>
    /// Reads both values from save; if the keys are missing, the type becomes Invalid and Amount
    /// stays 0.
    /// </summary>
    public PlayerResourceChangeData(string save_key) {
        load(save_key);
    }
    
    public PlayerResourceChangeData(PlayerResourceType resource_type, int change_amount) {
        this.PlayerResourceType = resource_type;
        this.Amount = change_amount;
    }

    /// <summary>
    /// Neither operand is changed, and the right side's type is not checked, so adding a change of
    /// another type still only adds the amounts.
    /// </summary>
    public static PlayerResourceChangeData operator +(PlayerResourceChangeData left_side, int right_side) {
        return new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount + right_side);
    }
    
    public static PlayerResourceChangeData operator +(PlayerResourceChangeData left_side, PlayerResourceChangeData right_side) {
        return new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount + right_side.Amount);
    }
    
    public static PlayerResourceChangeData operator -(PlayerResourceChangeData left_side, int right_side) {
        return new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount - right_side);
    }
    
    public static PlayerResourceChangeData operator -(PlayerResourceChangeData left_side, PlayerResourceChangeData right_side) {
        return new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount - right_side.Amount);
    }
    
    public static PlayerResourceChangeData operator *(PlayerResourceChangeData left_side, int right_side) {
        return new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount * right_side);
    }
    
    public static PlayerResourceChangeData operator *(PlayerResourceChangeData left_side, PlayerResourceChangeData right_side) {
        return new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount * right_side.Amount);
    }
    
    /// <summary>
    /// Integer division truncates toward zero: 7 / 2 gives 3 and -7 / 2 gives -3. A zero divisor
    /// throws DivideByZeroException.
    /// </summary>
    public static PlayerResourceChangeData operator /(PlayerResourceChangeData left_side, int right_side) {
        return new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount / right_side);
    }
    
    public static PlayerResourceChangeData operator /(PlayerResourceChangeData left_side, PlayerResourceChangeData right_side) {
        return new PlayerResourceChangeData(left_side.PlayerResourceType, left_side.Amount / right_side.Amount);
    }

    public void save(string save_key) {
        SaveSystemHelper.set_enum<PlayerResourceType>(get_type_save_key(save_key), PlayerResourceType);
        SaveSystemHelper.set_int(get_change_amount_save_key(save_key), Amount);
    }

    public void load(string save_key) {
        this.PlayerResourceType = SaveSystemHelper.get_enum<PlayerResourceType>(get_type_save_key(save_key), PlayerResourceType.Invalid);
        // The current Amount is the fallback, so a missing key leaves the amount unchanged.
        this.Amount = SaveSystemHelper.get_int(get_change_amount_save_key(save_key), Amount);
    }

    public void copy(PlayerResourceChangeData other) {
        this.PlayerResourceType = other.PlayerResourceType;
        this.Amount = other.Amount;
    }

    /// <summary>
    /// A base key of Reward yields Reward::Type here and Reward::Amount below.
    /// </summary>
    public string get_type_save_key(string save_key) {
        return save_key + "::Type";
    }

    public string get_change_amount_save_key(string save_key) {
        return save_key + "::Amount";
    }
}
