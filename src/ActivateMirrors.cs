/*
 * Each DisableMirrors press toggles both mirror objects; since active starts false, the first
 * press hides them.
 */
using UnityEngine;

public class ActivateMirrors : MonoBehaviour {

    public GameObject lf;
    public GameObject rt;
    private bool active;


	void Start () {
	
	}
	
	void Update () {
        if (CFInput.GetButtonDown("DisableMirrors"))
        {
            lf.SetActive(active);
            rt.SetActive(active);
            active = !active;
        }
	}
}
