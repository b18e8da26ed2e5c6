// Stand-in for Zenject's installers: InstallerBase, Installer<T>, Installer<TParam,T>, MonoInstaller(<T>), ScriptableObjectInstaller(<T>).
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// The installer bases receive the container through an injected property. The static Install
    /// helpers build the derived installer through the container, matching the one parameter by its
    /// type, then call InstallBindings.
    /// </summary>
    public abstract class InstallerBase : IInstaller
    {
        [Inject]
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();
    }

    public abstract class Installer<TDerived> : InstallerBase where TDerived : Installer<TDerived>
    {
        public static void Install(DiContainer container) => container.Instantiate<TDerived>().InstallBindings();
    }

    // The parameter is injected into the installer's [Inject] members (or constructor) by its type.
    public abstract class Installer<TParam1, TDerived> : InstallerBase where TDerived : Installer<TParam1, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1)
        {
            var args = new List<(System.Type Type, object Value)> { (typeof(TParam1), p1) };
            ((TDerived)container.Build(typeof(TDerived), args)).InstallBindings();
        }
    }

    public abstract class MonoInstaller : MonoBehaviour, IInstaller
    {
        [Inject]
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();
    }

    public abstract class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
    }

    public abstract class ScriptableObjectInstaller : ScriptableObject, IInstaller
    {
        [Inject]
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();
    }

    public abstract class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller
        where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }
}
