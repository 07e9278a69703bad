// Stand-in for UnityEngine.Events (UnityEvent with runtime listeners), UnityEngine.EventSystems
// (EventSystem.current, pointer handlers; the host says whether a touch is over UI),
// UnityEngine.SceneManagement (scenes are builders the host registers) and UnityEngine.UI
// (Text, Image, RawImage, Button, Slider, ScrollRect, CanvasScaler, Canvas): plain state holders,
// no drawing. A Button click is Button.Press() (from the host); a Slider fires onValueChanged when
// its value changes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> m_calls = new List<Delegate>();


        protected void Call(params object[] args)
        {
            foreach (Delegate d in m_calls.ToArray())
            {
                d.DynamicInvoke(args);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_calls.Remove(call); }
        public void Invoke() { Call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
        public void Invoke(T0 a) { Call(a); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { m_calls.Add(call); }
        public void Invoke(T0 a, T1 b) { Call(a, b); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public PointerEventData(EventSystem system) { }
    }

    public class EventSystem : Behaviour
    {
        /// <summary>Host: the pointer ids now over a UI element (-1 is the mouse).</summary>
        public static readonly HashSet<int> PointersOverUI = new HashSet<int>();

        public static EventSystem current
        {
            get
            {
                foreach (GameObject go in Engine.AllObjects(true))
                {
                    EventSystem e = go.GetComponent<EventSystem>();
                    if (e != null && e.enabled) return e;
                }
                return null;
            }
        }

        public bool IsPointerOverGameObject(int pointerId) { return PointersOverUI.Contains(pointerId); }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scenes are builders registered by the host, in build order.</summary>
    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();

        /// <summary>Host: a scene the game can load by name or index; the builder makes its objects.</summary>
        public static void Register(string name, Action build)
        {
            s_scenes.RemoveAll(s => s.Key == name);
            s_scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static void LoadScene(int index)
        {
            if (index < 0 || index >= s_scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Engine.UnloadScene();
            Engine.Building++;
            Engine.SceneBuilding = true;
            try
            {
                s_scenes[index].Value();
            }
            finally
            {
                Engine.Building--;
                Engine.SceneBuilding = false;
            }
            Engine.BringNewRoots();
        }

        /// <summary>Loads over the next frames: progress reaches 0.9, and the switch happens once allowed.</summary>
        public static AsyncOperation LoadSceneAsync(string name)
        {
            int index = Index(name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation op = new AsyncOperation { allowSceneActivation = true };
            int startFrame = Time.frameCount, allowedFrame = -1;
            bool loaded = false;
            op.m_progress = () => loaded ? 1 : Math.Min(0.9f, (Time.frameCount - startFrame) * 0.1f);
            op.m_isDone = () =>
            {
                if (allowedFrame < 0 && op.allowSceneActivation)
                {
                    allowedFrame = Time.frameCount;
                }
                // The switch comes a frame after activation is allowed, as Unity's does.
                if (!loaded && allowedFrame >= 0 && Time.frameCount > allowedFrame && Time.frameCount - startFrame >= 9)
                {
                    loaded = true;
                    LoadScene(index);
                    op.Complete();
                }
                return loaded;
            };
            Engine.Poll(() => op.isDone);
            return op;
        }

        static int Index(string name) { return s_scenes.FindIndex(s => s.Key == name); }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>Screen point to the rect's local space: the canvas spans the screen, centred.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector2 size = rect != null ? rect.sizeDelta : new Vector2(Screen.width, Screen.height);
            localPoint = new Vector2((screenPoint.x / Screen.width - 0.5f) * size.x, (screenPoint.y / Screen.height - 0.5f) * size.y);
            return true;
        }
    }

    /// <summary>Marks a UI root (the host's `show` prints what is under one).</summary>
    public sealed class Canvas : Behaviour
    {
    }

}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1;

        /// <summary>The rect takes the sprite's size in pixels.</summary>
        public override void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;

        public override void SetNativeSize()
        {
            if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public bool IsInteractable() { return interactable && isActiveAndEnabled; }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>Host: a tap on the button; it does nothing unless it is active and interactable.</summary>
        public bool Press()
        {
            if (!IsInteractable())
            {
                return false;
            }
            onClick.Invoke();
            return true;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(720, 1280);
    }

}
