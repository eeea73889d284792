// Stand-in for Unity's UI package (UnityEngine.UI) and its events, written from what src/ calls: a
// command field that takes the frame's typed text while it has focus, and a plain text.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent<T>
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> call) => listeners.Add(call);
        public void Invoke(T value) => listeners.ForEach(l => l(value));
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class InputField : MonoBehaviour
    {
        string value = "";
        bool selecting;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>(), onSubmit = new UnityEvent<string>();
        public bool isFocused { get; private set; }
        public string text
        {
            get => value;
            set {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Focus comes from the next frame on, so the Return that selects the field does not submit it.
        /// </summary>
        public void Select() => selecting = true;

        void LateUpdate()
        {
            if (isFocused) {
                if (Input.inputString.Length > 0) text += Input.inputString;
                if (Input.GetKeyDown(KeyCode.Return)) {
                    isFocused = false;
                    onSubmit.Invoke(text);
                }
            }
            else if (selecting) isFocused = true;
            selecting = false;
        }
    }
}
