/*
 * Builds in code the dialog objects and the machine UI that prefabs and the scene would otherwise
 * supply. Register stores one factory per dialog, keyed by Folder plus the dialog's name. Each
 * factory adds the dialog component to a new object and fills its fields with named children made
 * by Child. BuildUI assembles the UI root in the same way. Child and Node only create and parent
 * objects, so the hierarchy follows the order of the calls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// What the dialog prefabs hold: per prefab path, the code that builds the dialog's component
    /// with its buttons, texts and sprites wired, as the prefab would.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// The prefix of every key registered below; Program passes this same constant with the
        /// bare dialog name when it queues a dialog, so both must change together.
        /// </summary>
        public const string Folder = "DialogPrefabs/";

        public static void Register()
        {
            Resources.Register(Folder + "RateAppDialog", () =>
            {
                RateAppDialog dialog = new GameObject("RateAppDialog").AddComponent<RateAppDialog>();
                // The array length must match the loop's five; Program clicks StarButton[stars -
                // 1] with stars checked to 1–5, so a shorter array would throw for five stars.
                dialog.StarButton = new tk2dUIItem[5];
                for (int i = 0; i < 5; i++)
                {
                    // Child names run from 1 while i runs from 0, so i = 0 yields "Star1" and i =
                    // 4 yields "Star5".
                    dialog.StarButton[i] = Child<tk2dUIItem>(dialog, "Star" + (i + 1));
                }
                dialog.CloseButton = Child<tk2dUIItem>(dialog, "CloseButton");
                dialog.TextContent = Child<tk2dTextMesh>(dialog, "TextContent");
                return dialog;
            });

            Resources.Register(Folder + "RateAppRequest", () =>
            {
                RateAppRequest dialog = new GameObject("RateAppRequest").AddComponent<RateAppRequest>();
                dialog.OKButton = Child<tk2dUIItem>(dialog, "OKButton");
                dialog.CloseButton = Child<tk2dUIItem>(dialog, "CloseButton");
                dialog.TextContent1 = Child<tk2dTextMesh>(dialog, "TextContent1");
                dialog.TextContent2 = Child<tk2dTextMesh>(dialog, "TextContent2");
                return dialog;
            });

            Resources.Register(Folder + "RateAppFeedback", () =>
            {
                RateAppFeedback dialog = new GameObject("RateAppFeedback").AddComponent<RateAppFeedback>();
                dialog.OKButton = Child<tk2dUIItem>(dialog, "OKButton");
                dialog.CloseButton = Child<tk2dUIItem>(dialog, "CloseButton");
                dialog.TextContent = Child<tk2dTextMesh>(dialog, "TextContent");
                return dialog;
            });

            // The second version's first step; its forks are Step2C (five stars) and Step2B.
            Resources.Register(Folder + "RateAppDialog_Step1", () =>
            {
                // Both lists start empty and get one entry per pass, so StarButtons[i] and
                // StarImages[i] always belong to the same star object.
                RateAppDialogV2 dialog = new GameObject("RateAppDialog_Step1").AddComponent<RateAppDialogV2>();
                dialog.StarButtons = new List<tk2dUIItem>();
                dialog.StarImages = new List<tk2dSprite>();
                for (int i = 0; i < 5; i++)
                {
                    tk2dUIItem star = Child<tk2dUIItem>(dialog, "Star" + (i + 1));
                    // The sprite sits on the star's own object rather than a child, so the button
                    // and its image share one GameObject.
                    tk2dSprite image = star.gameObject.AddComponent<tk2dSprite>();
                    image.SpriteNames = new List<string> { "ui_button_chrome_green", "rateapp_star", "rateapp_star_fun" };
                    dialog.StarButtons.Add(star);
                    dialog.StarImages.Add(image);
                }
                dialog.SubmitButton = Child<tk2dUIItem>(dialog, "SubmitButton");
                dialog.SubmitButton.gameObject.AddComponent<BoxCollider>();
                // The sliced sprite is stored so its current sprite name can be read back;
                // Program's PrintStars prints it with the star sprites.
                dialog.SubmitButtonImage = dialog.SubmitButton.gameObject.AddComponent<tk2dSlicedSprite>();
                dialog.CloseButton = Child<tk2dUIItem>(dialog, "CloseButton");
                dialog.CancelButton = Child<tk2dUIItem>(dialog, "CancelButton");
                return dialog;
            });

            Resources.Register(Folder + "RateAppDialog_Step2C", () =>
            {
                RateAppDialogV2FiveStar dialog = new GameObject("RateAppDialog_Step2C").AddComponent<RateAppDialogV2FiveStar>();
                // Program casts the dialog shown after accepting five stars to this type and
                // clicks AcceptButton, so the type and field must match.
                dialog.AcceptButton = Child<tk2dUIItem>(dialog, "AcceptButton");
                dialog.DeclineButton = Child<tk2dUIItem>(dialog, "DeclineButton");
                return dialog;
            });

            Resources.Register(Folder + "RateAppDialog_Step2B", () =>
            {
                RateAppDialogV2LowStar dialog = new GameObject("RateAppDialog_Step2B").AddComponent<RateAppDialogV2LowStar>();
                dialog.SendEmailButton = Child<tk2dUIItem>(dialog, "SendEmailButton");
                dialog.DeclineButton = Child<tk2dUIItem>(dialog, "DeclineButton");
                return dialog;
            });

            // Opened by the machine view while a machine's respins play.
            Resources.Register(Folder + "RespinCounterDialog", () =>
            {
                RespinCounterDialog dialog = new GameObject("RespinCounterDialog").AddComponent<RespinCounterDialog>();
                // The child is named "RespinCount", but the component goes into RewardTextMiddle,
                // which Program reads to print the respin counter.
                dialog.RewardTextMiddle = Child<tk2dTextMesh>(dialog, "RespinCount");
                // There is no prefab inspector to hold these animation values, so they are
                // assigned here instead.
                dialog.AnimateInPositionY = 4f;
                dialog.AnimateOutPositionY = 10f;
                dialog.AnimationInZoomDuration = 0.3f;
                dialog.AnimationOutZoomDuration = 0.3f;
                return dialog;
            });

            Resources.Register(Folder + "GenericDialog", () =>
            {
                GenericDialog dialog = new GameObject("GenericDialog").AddComponent<GenericDialog>();
                dialog.Title = Child<tk2dTextMesh>(dialog, "Title");
                dialog.Body = Child<tk2dTextMesh>(dialog, "Body");
                dialog.OKButton = Child<tk2dUIItem>(dialog, "OKButton");
                dialog.CloseButton = Child<tk2dUIItem>(dialog, "CloseButton");
                return dialog;
            });
        }

        /// <summary>
        /// The screen's UI root with its machine UI, as the scene holds it.
        /// </summary>
        public static UILogic BuildUI()
        {
            UILogic ui = new GameObject("UI").AddComponent<UILogic>();
            ui.ModalBG = Node(ui, "ModalBG");
            SlotMachineUI bar = Child<SlotMachineUI>(ui, "SlotMachineUI");
            // The same SlotMachineUI object is both stored on the root and filled in below, so
            // later edits through bar reach ui.CurrentSlotMachineUI.
            ui.CurrentSlotMachineUI = bar;
            bar.CreditsDisplay = Child<tk2dTextMesh>(bar, "Credits");
            bar.BetDisplay = Child<tk2dTextMesh>(bar, "Bet");
            bar.WinDisplay = Child<tk2dTextMesh>(bar, "Win");
            bar.BottomUIOverride = Child<SlotMachineBottomUI>(bar, "BottomUI");
            bar.BottomUIOverride.SpinButton = Child<tk2dUIItem>(bar.BottomUIOverride, "SpinButton");
            // SpinLabel's parent is SpinButton rather than the bottom UI, so the label sits one
            // level deeper than its siblings.
            bar.BottomUIOverride.SpinLabel = Child<tk2dTextMesh>(bar.BottomUIOverride.SpinButton, "SpinLabel");
            // This Credits object lives under BottomUI, separate from the bar's own Credits child,
            // so two text meshes share the name at different depths.
            bar.BottomUIOverride.CreditsDisplay = Child<tk2dTextMesh>(bar.BottomUIOverride, "Credits");
            return ui;
        }

        public static T Child<T>(Component parent, string name) where T : Component
        {
            // Every call makes a fresh object, so calling twice with the same name leaves two
            // siblings with that name rather than reusing the first.
            return Node(parent, name).AddComponent<T>();
        }

        /// <summary>
        /// An empty child object (a holder, a placeholder sprite, a state shown or hidden).
        /// </summary>
        public static GameObject Node(Component parent, string name)
        {
            GameObject child = new GameObject(name);
            // Parenting before returning means callers can chain AddComponent while the child
            // already sits in the hierarchy that GetComponentsInChildren searches.
            child.transform.parent = parent.transform;
            return child;
        }
    }
}
