/*
 * One static instance, set at its Awake, backs every static call. At Awake it collects its child
 * dialogs, inactive ones included, and wakes each. ShowDialog takes the first dialog of the type,
 * stores its arguments and shows it, which hides every other dialog.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the scene's dialogs, inactive ones included, found under it and woken at its Awake.
/// </summary>
public class DialogManager : MonoBehaviour
{
    private static DialogManager _instance;
    private DialogBase[] _dialogs;

    public static T GetDialog<T>() where T : DialogBase
    {
        return _instance._dialogs.OfType<T>().FirstOrDefault();
    }

    public static void ShowDialog<T>(object[] args) where T : DialogBase
    {
        var dialog = GetDialog<T>();
        dialog.args = args;
        dialog.Show();
    }

    public static void HideAllBut(DialogBase dialog)
    {
        foreach (var d in _instance._dialogs.Where(d => d != dialog))
        {
            d.Hide();
        }
    }

    private void Awake()
    {
        _instance = this;
        _dialogs = GetComponentsInChildren<DialogBase>(true);
        foreach (var d in _dialogs)
        {
            d.Wake();
        }
    }
}
