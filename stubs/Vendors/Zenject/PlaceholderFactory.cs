// Stand-in for Zenject.PlaceholderFactory<T>: a factory whose Create makes a value as its BindFactory binding says.
using System;

namespace Zenject
{
    internal interface IFactorySetup
    {
        void Setup(Func<object> create);
    }

    public class PlaceholderFactory<TValue> : IFactory<TValue>, IFactorySetup
    {
        [Inject]
        private DiContainer _factoryContainer = null;

        private Func<object> _create;

        void IFactorySetup.Setup(Func<object> create) => _create = create;

        // Without a BindFactory binding a concrete TValue is instantiated through the container.
        public virtual TValue Create() => (TValue)(_create != null ? _create() : _factoryContainer.Instantiate(typeof(TValue)));
    }
}
