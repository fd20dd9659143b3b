// Stand-in for Unity's UI components: text, image and a button whose click runs its listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveAllListeners() => listeners.Clear();
            public void Invoke() => Array.ForEach(listeners.ToArray(), l => l());
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
