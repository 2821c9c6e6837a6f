/*
 * Forwards trigger entries from enabled colliders to on_collider_event subscribers;
 * OriginalMachine.init attaches its gutter listener here.
 */
using System;
using UnityEngine;

public class Pan_Carnie : MonoBehaviour {
    public event Action<Collider> on_collider_event;
    
    protected void OnTriggerEnter(Collider collider) {
        if (!collider.enabled) {
            return;
        }
        
        // Gutter Pan collided with coin
        if (on_collider_event != null) {
            on_collider_event(collider);
        }
    }
}
