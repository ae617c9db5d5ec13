/*
 * Shows or hides this menu by toggling its whole game object; Start, Update and the buy click
 * handler have empty bodies.
 */
using UnityEngine;
using SimpleJSON;

public class TongKimShopMenu : MonoBehaviour
{
    void Start()    
    {
        
    }

    void Update()
    {
    }

    public void EnableMenu()
    {
        gameObject.SetActive(true);
    }

    public void DisableMenu()
    {
        gameObject.SetActive(false);
    }

    public void OnClickBuyItem(GameObject itemObj)
    {

    }

}
