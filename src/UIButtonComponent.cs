/*
 * When clicked, enables, disables or toggles the target behaviour according to action (Disable by
 * default), and does nothing without a target.
 */
using UnityEngine;

public class UIButtonComponent : MonoBehaviour
{
    public enum Action
    {
        Enable,
        Disable,
        Toggle,
    }

    public MonoBehaviour target;
    public Action action = Action.Disable;

    void Awake()
    {
        Debug.Log("Needed!");
    }

    void OnClick()
    {
        if (target != null)
        {
            if (action == Action.Disable)
            {
                target.enabled = false;
            }
            else if (action == Action.Enable)
            {
                target.enabled = true;
            }
            else
            {
                target.enabled = !target.enabled;
            }
        }
    }
}
