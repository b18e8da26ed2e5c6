/*
 * Loads a configured list of Wwise sound banks when constructed and unloads the same list on
 * Dispose. An optional waiter is given one task, which completes once every bank load has
 * finished. The installer binds the bank list as Settings for SoundBankSceneLoader and binds the
 * loader non-lazily, so the banks start loading while the container is being built.
 */
using System;
using System.Collections.Generic;
using Fennelia.Utilities;
using SongsOfConquest;
using SongsOfConquest.Client;
using UnityEngine;
using Zenject;

namespace Fennelia.Sound
{
    public class SoundBankProjectLoader : SoundBankSceneLoader
    {
        /// <summary>
        /// Behaves like the base class; only here is the waiter marked optional for injection.
        /// </summary>
        public SoundBankProjectLoader(Settings settings, IWwiseSoundBankLoader loader,
            [InjectOptional] ISceneLoadingWaiter loadingWaiter) : base(settings, loader, loadingWaiter)
        {
        }
    }

    public class SoundBankSceneLoader : IDisposable
    {
        public class Settings
        {
            public List<SoundBankType> BanksToLoad;
        }


        private Settings _settings;
        private readonly IWwiseSoundBankLoader _loader;

        // Scene Loading Waiter is optional, it is intended to be used in conjunction with the SceneLoadingHandler, so the game waits to launch until all sound banks are loaded.
        private readonly ISceneLoadingWaiter _loadingWaiter;

        public SoundBankSceneLoader(Settings settings, IWwiseSoundBankLoader loader,
            ISceneLoadingWaiter loadingWaiter)
        {
            _settings = settings;
            _loader = loader;
            _loadingWaiter = loadingWaiter;

            // Loading starts inside the constructor, so the banks are requested as soon as the
            // instance exists.
            LoadBanks();
        }

        public void LoadBanks()
        {
            var loadingTask = new Async();
            if (_loadingWaiter != null)
            {
                // The waiter receives the combined task before any load starts.
                _loadingWaiter.WaitFor(loadingTask, "Loading Sound Banks");
            }

            var tasks = new List<Async>();
            for (var i = 0; i < _settings.BanksToLoad.Count; i++)
            {
                tasks.Add(_loader.LoadBankAsync(_settings.BanksToLoad[i]));
            }

            // With no banks configured, WaitMultiple completes the task at once.
            Async.WaitMultiple(tasks, () => { loadingTask.Complete(); });
        }

        public void Dispose()
        {
            for (var i = 0; i < _settings.BanksToLoad.Count; i++)
            {
                _loader.UnloadBank(_settings.BanksToLoad[i]);
            }
        }
    }

    public class SoundBankSceneLoaderInstaller : MonoInstaller<SoundBankSceneLoaderInstaller>
    {
        [SerializeField] private List<SoundBankType> _banksToLoad = new();
        public override void InstallBindings()
        {
            var settings = new SoundBankSceneLoader.Settings
            {
                BanksToLoad = _banksToLoad,
            };

            Container
                .Bind<SoundBankSceneLoader.Settings>()
                .FromInstance(settings)
                .AsSingle()
                .WhenInjectedInto<SoundBankSceneLoader>();

            // BindInterfacesAndSelfTo also exposes IDisposable, so the container calls Dispose and
            // unloads the banks when it is torn down.
            Container
                .BindInterfacesAndSelfTo<SoundBankSceneLoader>()
                .AsSingle()
                .NonLazy();
        }
    }
}
