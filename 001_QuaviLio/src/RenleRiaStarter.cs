/*
 * Sets RenleRia.Manager.AppId only when the cross-promotion ID parses as an integer, then adds the
 * manager component.
 */
using UnityEngine;

public class RenleRiaStarter : MonoBehaviour
{

    private void Awake()
    {
        int appId = -1;
        if(int.TryParse(AppIDs.InternalCrossPromotionID, out appId))
        {
            RenleRia.Manager.AppId = appId;
        }
        gameObject.AddComponent<RenleRiaManagerComponent>();
    }
}
