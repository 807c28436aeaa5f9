// Stand-in for the Unity engine: the UI and TextMesh Pro components that src/ uses. Nothing is
// drawn; a host clicks a button with onClick.Invoke().
using System;

namespace UnityEngine.UI
{
  public class Button : MonoBehaviour
  {
    public bool interactable { get; set; } = true;
    public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

    public class ButtonClickedEvent
    {
      private Action _listeners;

      public void AddListener(Action call) => _listeners += call;

      public void RemoveAllListeners() => _listeners = null;

      public void Invoke() => _listeners?.Invoke();
    }
  }

  public class Image : MonoBehaviour
  {
  }
}

namespace TMPro
{
  public class TextMeshProUGUI : UnityEngine.MonoBehaviour
  {
    public string text { get; set; }
  }
}
