/*
 * Holds domain-check settings; its Awake only sets the static validity flag to true.
 */
using UnityEngine;
using UnityEngine.UI;

public class SiteLock : MonoBehaviour
{
    public string[] validDomains;
    public string redirectURL;
    public Text text;

    public static bool isSiteValid = true;
    
	void Awake ()
    {
        isSiteValid = true;
	}
}
