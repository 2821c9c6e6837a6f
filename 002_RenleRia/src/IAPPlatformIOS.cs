/*
 * Restores iOS transactions only when no transaction is active. restore_transactions starts the
 * restore at once if m_active_transaction is null; otherwise a coroutine polls every frame and
 * starts it once that field clears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IAPPlatformIOS : IAPPlatformImpl<TransactionInfoIOS>{
	
	public IAPPlatformIOS ()
	{
	}
	
	public override void init ()
	{
	}
	
	public override void restore_transactions ()
	{
		if(m_active_transaction == null){
			begin_restore_transactions();
		} else {
			CoroutineManager.Instance.start_coroutine (this, "wait_for_transaction_to_finish",wait_for_transaction_to_finish ());
		}
	}
	
	/// <summary>
	/// The loop has no timeout, so it keeps polling for as long as the transaction stays active.
	/// </summary>
	private IEnumerator wait_for_transaction_to_finish(){
		
		while (true) {
			if (m_active_transaction == null) {
				begin_restore_transactions ();
				yield break;
			} else {
				yield return new WaitForEndOfFrame ();
			}
		}
		
	}
	
	private void begin_restore_transactions ()
	{
	}
	
	protected override void make_purchase_internal (TransactionInfoIOS info)
	{
	}
}
