/*
 * Reloads the current scene when a collider on a car with CarDynamics, or on one of its children,
 * enters this trigger; Reset adds a trigger BoxCollider when none exists.
 */
using UnityEngine;


public class InstantDeathCollider : MonoBehaviour {
    private void OnTriggerEnter( Collider col ) {
        if(col.GetComponentInParent<CarDynamics>() != null){
            Application.LoadLevel(Application.loadedLevel);
        }    
    }

    private void Reset() {
        if (GetComponent<Collider>() == null)
        {
            gameObject.AddComponent<BoxCollider>();
            GetComponent<Collider>().isTrigger = true;
        }
    }
}
