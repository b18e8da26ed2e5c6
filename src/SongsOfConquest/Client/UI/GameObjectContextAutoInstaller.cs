/*
 * On Awake, hands every MonoInstaller found on this object or its children to the
 * GameObjectContext, then runs it.
 */
using UnityEngine;
using Zenject;

namespace SongsOfConquest.Client.UI
{
    [RequireComponent(typeof(GameObjectContext))]
    public class GameObjectContextAutoInstaller : MonoBehaviour
    {
        void Awake()
        {
            var context = GetComponent<GameObjectContext>();
            context.Installers = GetComponentsInChildren<MonoInstaller>();
            context.Run();
        }
    }
}
