// Stand-in for Zenject's kernel: a context's lifecycle (NonLazy, Initialize, Tick/LateTick each frame, Dispose).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    // Lives on the context's GameObject, so the engine's frame calls Update and LateUpdate; destroying it tears down.
    internal sealed class ContextKernel : MonoBehaviour
    {
        private List<ITickable> _tickables = new List<ITickable>();
        private List<ILateTickable> _lateTickables = new List<ILateTickable>();
        private List<IDisposable> _disposables;
        private bool _ticking;

        // Makes the NonLazy bindings, then everything bound as a lifecycle interface, then calls Initialize in binding order.
        internal void Boot(DiContainer container)
        {
            container.ResolveNonLazy();
            List<IInitializable> initializables = container.ResolveAllLocal<IInitializable>();
            _tickables = container.ResolveAllLocal<ITickable>().OrderBy(t => container.TickOrder(t.GetType())).ToList();
            _lateTickables = container.ResolveAllLocal<ILateTickable>();
            _disposables = container.ResolveAllLocal<IDisposable>();
            foreach (IInitializable initializable in initializables)
            {
                try
                {
                    initializable.Initialize();
                }
                catch (Exception e)
                {
                    throw new ZenjectException($"Error while initializing {initializable.GetType().Name}: {e.Message}", e);
                }
            }
            _ticking = true;
        }

        // Disposes in reverse binding order; a failing Dispose is logged and the rest still run.
        internal void TearDown()
        {
            _ticking = false;
            List<IDisposable> disposables = _disposables;
            _disposables = null;
            for (int i = (disposables?.Count ?? 0) - 1; i >= 0; i--)
            {
                try
                {
                    disposables[i].Dispose();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void Update()
        {
            for (int i = 0; _ticking && i < _tickables.Count; i++)
            {
                Run(_tickables[i].Tick);
            }
        }

        private void LateUpdate()
        {
            for (int i = 0; _ticking && i < _lateTickables.Count; i++)
            {
                Run(_lateTickables[i].LateTick);
            }
        }

        private void OnDestroy() => TearDown();

        private static void Run(Action tick)
        {
            try
            {
                tick();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
