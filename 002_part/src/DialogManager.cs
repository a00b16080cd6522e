using System.Collections.Generic;
using UnityEngine;

namespace Assets.SlotMachineLogic
{
    /// <summary>
    /// Makes dialogs from their prefabs and shows one at a time: a dialog asked for while another is
    /// open waits until that one closes.
    /// </summary>
    public class DialogManager
    {
        private readonly Queue<DialogView> waiting = new Queue<DialogView>();

        public DialogView Current { get; private set; }

        /// <summary>
        /// Instantiates the prefab folder + name and returns its T component. It opens at once when
        /// no dialog is open or when showImmediately is set, else it waits in the queue.
        /// </summary>
        public T CreateAndQueueDialog<T>(string name, bool showImmediately, string folder) where T : DialogView
        {
            GameObject prefab = Resources.Load(folder + name) as GameObject;
            GameObject instance = Object.Instantiate(prefab);
            instance.name = name;
            T dialog = instance.GetComponent<T>();
            dialog.Manager = this;

            if (this.Current == null || showImmediately)
            {
                this.Show(dialog);
            }
            else
            {
                instance.SetActive(false);
                this.waiting.Enqueue(dialog);
            }

            return dialog;
        }

        /// <summary>
        /// Called by DialogView.Close.
        /// </summary>
        public void DialogClosed(DialogView dialog)
        {
            if (this.Current != dialog)
            {
                return;
            }

            this.Current = null;
            if (this.waiting.Count > 0)
            {
                this.Show(this.waiting.Dequeue());
            }
        }

        private void Show(DialogView dialog)
        {
            this.Current = dialog;
            dialog.Open();
        }
    }
}
