/*
 * A Zenject installer for a sky object that follows the camera. InstallBindings creates a fresh
 * SkySettings. It binds this GameObject, the settings and the parallax settings for injection into
 * SkyBehavior only, then registers SkyBehavior's interfaces as a non-lazy singleton so Zenject
 * creates it eagerly and calls its Initialize and LateTick. The settings property exposes that
 * same SkySettings instance, so changes to its offset reach SkyBehavior.
 */
using Fennelia.Cartography.Sky;
using SongsOfConquest.Client;
using UnityEngine;
using Zenject;

namespace SongsOfConquest.TMP
{
    public class SkyInstaller : MonoInstaller<SkyInstaller>
    {
        [SerializeField]
        private ParallaxSettings _parallaxSettings;
        private SkySettings _settings;

        public SkySettings settings => _settings;

        public override void InstallBindings()
        {
            _settings = new SkySettings();
            Container
                .Bind<GameObject>().FromInstance(gameObject).AsSingle()
                    .WhenInjectedInto<SkyBehavior>();
            Container
                .Bind<SkySettings>().FromInstance(_settings).AsSingle()
                    .WhenInjectedInto<SkyBehavior>();
            Container
                .Bind<ParallaxSettings>().FromInstance(_parallaxSettings).AsSingle()
                .WhenInjectedInto<SkyBehavior>();
            Container
                .BindInterfacesTo<SkyBehavior>().AsSingle().NonLazy();
        }


        public class SkySettings
        {
            public Vector3 offset = Vector3.zero;
        }

        [System.Serializable]
        public class ParallaxSettings 
        {
            public float modifier;
        }

        /// <summary>
        /// Initialize gives the first MeshRenderer in the object's children the sky renderer's
        /// material.
        /// </summary>
        private class SkyBehavior : IInitializable, ILateTickable
        {
            private readonly GameObject _gameObject;
            private readonly ISkyRenderer _skyRenderer;
            private readonly SkySettings _settings;
            private readonly ICameraController _cameraController;
            private readonly ParallaxSettings _parallaxSettings;
            private Vector3 _defaultOffset;
            [Inject]
            public SkyBehavior(GameObject gameObject, ISkyRenderer skyRenderer, SkySettings settings, ICameraController cameraController, ParallaxSettings parallaxSettings)
            {
                _gameObject = gameObject;
                _skyRenderer = skyRenderer;
                _settings = settings;
                _cameraController = cameraController;
                _parallaxSettings = parallaxSettings;
            }

            public void Initialize()
            {
                _gameObject.GetComponentInChildren<MeshRenderer>().material = _skyRenderer.material;
            }

            /// <summary>
            /// Runs in Zenject's late tick, after regular ticks, so it uses this frame's camera
            /// position.
            /// </summary>
            public void LateTick()
            {
                // Places the sky 10 units short of the camera's far value plus the configured
                // offset, then shifts x by the camera's x times the modifier. With far 1000, zero
                // offset, camera x 50 and modifier 0.1, the local position is (5, 0, 990).
                var offset = Vector3.forward * (_cameraController.Camera.far - 10) + _settings.offset;
                offset.x += _cameraController.Camera.MonoTransform.position.x * _parallaxSettings.modifier;
                _gameObject.transform.localPosition = offset;
            }
        }
    }
}
