// Stand-in for the Unity engine (UnityEngine): the touch screen and the display, as the host program's typed
// commands use them. A tap sends a pointer down, up and click to the named object, as the event system does for
// a touch; show lists the active objects with the text of their Text components. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class HostInput
    {
        /// <summary>
        /// The live object at a path: root name first ("/" optional), then child names. Inactive ones too; where
        /// several children share a name, the shown one is taken (as the eye picks it on the screen).
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Trim().TrimStart('/').Split('/');
            foreach (GameObject root in SceneRegistry.AllLive().Where(g => g.m_Transform.m_Parent == null && g.name == parts[0]))
            {
                Transform t = root.m_Transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    var named = t.m_Children.Where(c => c.name == parts[i]).ToList();
                    t = named.FirstOrDefault(c => c.gameObject.activeSelf) ?? named.FirstOrDefault();
                }
                if (t != null) return t.gameObject;
            }
            return null;
        }

        /// <summary>Under a disabled canvas nothing is drawn or touched.</summary>
        static bool Hidden(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && !c.enabled) return true;
            }
            return false;
        }

        static bool BlocksRaycasts(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.blocksRaycasts) return false;
            }
            return true;
        }

        /// <summary>Touches the object at the path and lets go a frame later. Returns what went wrong, or null.</summary>
        public static string Tap(string path)
        {
            GameObject go = Find(path);
            if (go == null) return "no object " + path;
            if (!go.activeInHierarchy) return "not active: " + path;
            if (!BlocksRaycasts(go) || Hidden(go)) return "not touchable: " + path;
            Vector3 pos = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            EventSystem.PointerTarget = go;
            Physics.PointerCollider = go.GetComponent<Collider>();
            var data = new PointerEventData(EventSystem.current) { position = pos, pressPosition = pos, button = PointerEventData.InputButton.Left, eligibleForClick = true, clickCount = 1 };
            data.pointerPressRaycast = data.pointerCurrentRaycast = new RaycastResult { gameObject = go, screenPosition = pos };
            Input.SetMouse(true, pos);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            data.pointerPress = pressed ?? clickHandler;
            data.rawPointerPress = go;
            EngineLoop.Frame();
            Input.SetMouse(false, pos);
            if (data.pointerPress != null) ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (clickHandler != null && clickHandler == data.pointerPress) ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
            EventSystem.PointerTarget = null;
            Physics.PointerCollider = null;
            EngineLoop.Frame();
            return null;
        }

        /// <summary>The active objects under a path (every root when empty), one a line, with their texts.</summary>
        public static string Show(string path)
        {
            var sb = new StringBuilder();
            IEnumerable<GameObject> roots;
            if (string.IsNullOrWhiteSpace(path)) roots = SceneRegistry.AllLive().Where(g => g.m_Transform.m_Parent == null);
            else { GameObject go = Find(path); roots = go == null ? new GameObject[0] : new[] { go }; if (go == null) sb.AppendLine("no object " + path); }
            foreach (GameObject root in roots) Write(sb, root, 0);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, GameObject go, int depth)
        {
            if (!go.activeInHierarchy) return;
            Canvas canvas = go.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) return;
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.m_Components)
            {
                if (c is Text t && t.enabled && t.text.Length > 0) sb.Append(" \"").Append(t.text.Replace("\n", "\\n")).Append('"');
                else if (c is InputField f) sb.Append(" [input \"").Append(f.text).Append("\"]");
                else if (c is Toggle tg) sb.Append(tg.isOn ? " [on]" : " [off]");
                else if (c is Selectable s && !s.IsInteractable()) sb.Append(" [disabled]");
                else if (c is AudioSource au && au.isPlaying) sb.Append(" <").Append(au.clip.name).Append(au.outputAudioMixerGroup != null ? ", " + au.outputAudioMixerGroup.Level() : "").Append('>');
                else if (c is Animator a && a.CurrentStateName().Length > 0) sb.Append(" {").Append(a.CurrentStateName()).Append('}');
            }
            sb.AppendLine();
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Write(sb, child.m_GameObject, depth + 1);
        }
    }
}
