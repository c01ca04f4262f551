/*
 * Makes the assigned MLeft camera render once every frame from Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class CamRender : MonoBehaviour
{
    public Camera MLeft;

    void Start()
    {

    }

    void Update()
    {
        MLeft.Render();
    }
}
