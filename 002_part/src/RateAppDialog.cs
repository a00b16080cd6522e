/*
 * Star-rating dialog. Each star button reports its 1-based position through OnStar, while the
 * close button logs a cancel, raises OnClose and closes. Init stores the source, which is sent
 * with the open and close events when the PivDataPipeline experiment is on.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

// Dialog gathers star feedback from user and then passes info on to their feedback dialog.
public class RateAppDialog : DialogView
{
    public tk2dUIItem[] StarButton;
    
    public tk2dUIItem CloseButton;

    public event Action<Int32> OnStar;

    public event Action OnClose;
    
    public string Source;
    
    public tk2dTextMesh TextContent;

    void Start()
    {
        this.CloseButton.OnClick += CloseButton_OnClick;
        
        for (int i = 0; i < StarButton.Length; i++)
        {
            var b = StarButton[i];
            // A fresh local is taken on each pass so that each lambda captures its own value. The
            // first button reports 1, not the final loop count.
            int index = i+1;

            b.OnClick += () =>
            {
                // With no OnStar subscriber a star click does nothing and the dialog stays open.
                if (OnStar != null)
                {
                    // The dialog closes first and then reports the rating, so subscribers run
                    // after Close has been called.
                    Close();
                    OnStar(index);
                }
            };
            
        }
        
        // Commit applies the new text to the tk2d mesh.
        TextContent.text = GameStringsUtil.GetString("RateAppDialogText");
        TextContent.Commit();
    }

    public void Init(string source)
    {
        this.Source = source;

        if (UserManager.Instance.GetExperiment("PivDataPipeline") > 0)
        {
            Dictionary<string, object> data = new Dictionary<string, object>{
                {"domain", Source},
                {"kingdom", "rateApp"},
                {"phylum", "open"}
            };

            PivStatManager.Instance.LogEvent("gameplay", "dialog",
                data);
        }
    }

    private void CloseButton_OnClick()
    {
        // The cancel event is always logged. The pipeline event below is logged only under the
        // experiment.
        StatsManager.Instance.LogEvent("rateDialogCancel", StatsManager.Instance.BuildPlayerStateStats());

        if (UserManager.Instance.GetExperiment("PivDataPipeline") > 0)
        {
            Dictionary<string, object> data = new Dictionary<string, object>{
                {"domain", Source},
                {"kingdom", "rateApp"},
                {"phylum", "close"}
            };

            PivStatManager.Instance.LogEvent("gameplay", "dialog",
                data);
        }

        if (OnClose != null)
        {
            OnClose();
        }
        
        Close();
    }
}
