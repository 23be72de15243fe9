using UnityEngine;

/// <summary>
/// A panel of the menu, shown on request.
/// </summary>
public class MenuPanel : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }
}
