// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and TextMesh Pro: the members that the game uses,
// holding their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            internal List<Action> listeners = new List<Action>();
            public void AddListener(Action call) { listeners.Add(call); }
            public void RemoveListener(Action call) { listeners.Remove(call); }
            public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        internal override void OnCloned() { base.OnCloned(); onClick = new ButtonClickedEvent { listeners = new List<Action>(onClick.listeners) }; }
    }

    public class Text : Behaviour { public string text = ""; }
    public class ScrollRect : Behaviour { public float verticalNormalizedPosition = 1f; }
    public class Slider : Behaviour { public float value; }
}

namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : Behaviour { }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
        public UnityEngine.Color color = UnityEngine.Color.white;
    }

    public class TMP_InputField : UnityEngine.Behaviour { public string text = ""; }
}
