/*
 * Pooled world-space label for a playing Wwise event; EventController spawns one per post while
 * debugging is on and despawns it when the event ends. Reinitialize names and places the label at
 * the emitter, or at the audio listener when the emitter sits at the origin. OnDespawned hides it
 * and moves it behind its siblings.
 */
using SongsOfConquest.Client.Audio;
using SongsOfConquest.Client.UI;
using UnityEngine;
using Zenject;

namespace Fennelia.Sound
{
  public class WwiseEventControllerDebugBehaviour : MonoBehaviour
  {
    public class Pool : MonoMemoryPool<IEventController, WwiseEventControllerDebugBehaviour>
    {
      [Inject]
      private IAudioListenerController _audioListenerController;

      protected override void Reinitialize(IEventController controller, WwiseEventControllerDebugBehaviour debugBehaviour)
      {
        debugBehaviour.gameObject.SetActive(true);
        debugBehaviour.name = "Event Controller DEBUG BEHAVIOR - " + controller.Key;
        // Moving to the first sibling keeps active labels ahead of the pooled ones, which
        // OnDespawned moves to the end.
        debugBehaviour.transform.SetAsFirstSibling();
        // Pooled emitters are reset to Vector3.zero, so an emitter at the origin is treated as
        // non-positional: the label goes to the listener and also shows the emitter's name.
        if (controller.GameObject.transform.position == Vector3.zero)
        {
          debugBehaviour.transform.position = _audioListenerController.ListenerTransform.Position;
          debugBehaviour.SetName($"<hl>{controller.Key}</hl> ({controller.GameObject.name})");
        }
        else
        {
          debugBehaviour.transform.position = controller.GameObject.transform.position;
          debugBehaviour.SetName($"<hl>{controller.Key}</hl>");
        }
      }

      protected override void OnDespawned(WwiseEventControllerDebugBehaviour debugBehaviour)
      {
        debugBehaviour.gameObject.SetActive(false);
        debugBehaviour.name = "Event Controller DEBUG BEHAVIOR - Pooled";
        debugBehaviour.transform.SetAsLastSibling();
      }
    }

    [SerializeField]
    private UITextMesh _debugText;

    public void SetName(string eventControllerName)
    {
      _debugText.Text = eventControllerName;
    }
  }
}
