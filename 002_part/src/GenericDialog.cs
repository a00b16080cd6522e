using System;
using UnityEngine;

/// <summary>
/// A title, a message and an OK button, as UILogic.ShowGenericDialog shows them.
/// </summary>
public class GenericDialog : DialogView
{
    public tk2dTextMesh Title;
    public tk2dTextMesh Body;
    public tk2dUIItem OKButton;
    public tk2dUIItem CloseButton;

    private Action OnClose { get; set; }

    void Start()
    {
        this.OKButton.OnClick += this.Close;
        this.CloseButton.OnClick += this.Close;
    }

    public void Init(string title, string body, Action onClose, bool showCloseButton)
    {
        this.Title.text = title;
        this.Body.text = body;
        this.OnClose = onClose;
        this.CloseButton.gameObject.SetActive(showCloseButton);
    }

    /// <summary>
    /// The callback runs once, after the dialog is gone.
    /// </summary>
    public override void Close()
    {
        this.OKButton.OnClick -= this.Close;
        this.CloseButton.OnClick -= this.Close;

        base.Close();

        Action onClose = this.OnClose;
        this.OnClose = null;
        if (onClose != null)
        {
            onClose();
        }
    }
}
