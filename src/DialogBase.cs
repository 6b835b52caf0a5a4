using UnityEngine;

/// <summary>
/// A dialog under the DialogManager. OnAwake runs once, when the manager finds it or at its first
/// activation. Showing activates it, registers its event handlers and runs OnShow; hiding runs
/// OnHide, unregisters them and deactivates it.
/// </summary>
public abstract class DialogBase : MonoBehaviour
{
    /// <summary>
    /// What ShowDialog was given.
    /// </summary>
    public object[] args { get; set; }

    public bool isShowing { get; private set; }

    private bool _isAwake;

    /// <summary>
    /// Hides the other dialogs first.
    /// </summary>
    public void Show()
    {
        DialogManager.HideAllBut(this);
        ShowOnTop();
    }

    public void ShowOnTop()
    {
        gameObject.SetActive(true);
        isShowing = true;
        OnRegisterEventHandlers();
        OnShow();
    }

    public void Hide()
    {
        if (!isShowing)
        {
            return;
        }
        isShowing = false;
        OnHide();
        OnUnRegisterEventHandlers();
        gameObject.SetActive(false);
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnHide()
    {
    }

    protected virtual void OnRegisterEventHandlers()
    {
    }

    protected virtual void OnUnRegisterEventHandlers()
    {
    }

    internal void Wake()
    {
        if (_isAwake)
        {
            return;
        }
        _isAwake = true;
        OnAwake();
    }

    private void Awake()
    {
        Wake();
    }
}
