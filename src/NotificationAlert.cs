/*
 * Shows a count badge: zero hides the whole object, positive values show the number in the label,
 * and negative values show only the sprite.
 */
using System;
using UnityEngine;

public class NotificationAlert : MonoBehaviour
{
    public VLNotificationType Type;
    public GameObject label;
    public GameObject sprite;

    public void SetNotif(int value)
    {
        gameObject.SetActive(value != 0);
        label.SetActive(value >= 1);
        sprite.SetActive(value <= -1);
        if (value >= 1)
        {
            label.GetComponent<UILabel>().text = value.ToString("0");
        }
    }
}
