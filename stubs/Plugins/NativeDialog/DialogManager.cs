// Stand-in for the Unity native dialog plugin's DialogManager: keeps the dialogs the game opens; a test (or the example) presses their buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DialogManager : MonoBehaviour
{
    public class Dialog
    {
        public int Id;
        public string Title;
        public string Message;
        public string DecideLabel;
        public string CancelLabel;
        public string CloseLabel;
        public bool IsSelect;
        internal Action<bool> Callback;
    }

    private static DialogManager _Instance;
    private readonly List<Dialog> _Dialogs = new List<Dialog>();
    private int _NextId = 1;
    private string _DecideLabel = "Yes";
    private string _CancelLabel = "No";
    private string _CloseLabel = "Close";

    static DialogManager() { EngineLoop.Resetting += () => _Instance = null; }

    public static DialogManager Instance
    {
        get
        {
            if (_Instance == null) _Instance = new GameObject("DialogManager").AddComponent<DialogManager>();
            return _Instance;
        }
    }

    /// <summary>The dialogs shown and not yet answered or dismissed.</summary>
    public IList<Dialog> OpenDialogs { get { return _Dialogs.AsReadOnly(); } }

    void Awake() { DontDestroyOnLoad(gameObject); }

    public void SetLabel(string decide, string cancel, string close)
    {
        _DecideLabel = decide;
        _CancelLabel = cancel;
        _CloseLabel = close;
    }

    public int ShowSelectDialog(string title, string msg, Action<bool> del) { return Show(title, msg, del, true); }

    public int ShowSubmitDialog(string title, string msg, Action<bool> del) { return Show(title, msg, del, false); }

    public void DissmissDialog(int id) { _Dialogs.RemoveAll(d => d.Id == id); }

    /// <summary>The user presses a button: decide (true) or cancel (false); a submit dialog's close button answers true.</summary>
    public void Press(int id, bool result)
    {
        Dialog dialog = _Dialogs.FirstOrDefault(d => d.Id == id);
        if (dialog == null) return;
        _Dialogs.Remove(dialog);
        dialog.Callback?.Invoke(dialog.IsSelect ? result : true);
    }

    int Show(string title, string msg, Action<bool> del, bool select)
    {
        var dialog = new Dialog { Id = _NextId++, Title = title, Message = msg, DecideLabel = _DecideLabel, CancelLabel = _CancelLabel, CloseLabel = _CloseLabel, IsSelect = select, Callback = del };
        _Dialogs.Add(dialog);
        Debug.Log("DialogManager: " + title + ": " + msg);
        return dialog.Id;
    }
}
