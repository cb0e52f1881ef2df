/*
 * Compares the identifier set in the inspector with the running app's; on a mismatch it destroys
 * the scripts object and quits.
 */
using UnityEngine;

public class SecurityManager : MonoBehaviour
{
    public GameObject scriptsGameObject;

    //enter at inspector
    public string appIdentifier; //package id

    private void Start()
    {
        if (appIdentifier != Application.identifier)
        {
            Destroy(scriptsGameObject);
            Application.Quit();
        }
    }
}
