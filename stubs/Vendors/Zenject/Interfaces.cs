// Stand-in for Zenject's small interfaces: lifecycle (IInitializable, ITickable, ILateTickable), installers, factories, pools.
namespace Zenject
{
    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public interface ILateTickable
    {
        void LateTick();
    }

    public interface IInstaller
    {
        void InstallBindings();
    }

    public interface IFactory
    {
    }

    public interface IFactory<TValue> : IFactory
    {
        TValue Create();
    }

    // Zenject's own poolable callbacks; src only names the type (as a using alias).
    public interface IPoolable
    {
    }

    public interface IMemoryPool
    {
        int NumTotal { get; }
        int NumActive { get; }
        int NumInactive { get; }
        void Clear();
        void Resize(int desiredPoolSize);
    }

    public interface IDespawnableMemoryPool<TValue> : IMemoryPool
    {
        void Despawn(TValue item);
    }

    public interface IMemoryPool<TValue> : IDespawnableMemoryPool<TValue>
    {
        TValue Spawn();
    }
}
