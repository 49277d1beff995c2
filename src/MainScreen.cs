using UnityEngine;

/// <summary>
/// The main menu.
/// </summary>
public class MainScreen : MonoBehaviour
{
    public GameObject signAlertPopup;

    public void ShowSignAlertPopup()
    {
        signAlertPopup.SetActive(true);
    }
}
