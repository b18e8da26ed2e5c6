/*
 * Tests the camera brain wrapper under Cinemachine, covering lookup registration, viewport and
 * ground conversions, fades, blend cuts and the move-to-position handles. It also covers the local
 * file serializer's compressed and plain saves, object serializer round trips, the generic
 * autobinding pool and factory, and neutral army settings lookup. The Wait helpers pump host
 * frames until a UniTask finishes, since async work only advances as frames run. The Rmb types are
 * a small poolable family built only for the pool and factory test.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Bitwave.Platform;
using Cinemachine;
using Client.Settings;
using Cysharp.Threading.Tasks;
using Fennelia.ZenjectExtensions;
using Host;
using SongsOfConquest;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Common;
using SongsOfConquest.Common.Ai;
using SongsOfConquest.Common.Map;
using SongsOfConquest.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Active records whether the pool last activated or deactivated an item.
    /// </summary>
    public interface IRmbItem : Fennelia.ZenjectExtensions.IPoolable { bool Active { get; } }

    public class RmbSword : IRmbItem
    {
        public bool Active { get; private set; }
        public void Activate() => Active = true;
        public void Deactivate() => Active = false;
        public void Dispose() { }
    }

    /// <summary>
    /// A subclass, so the test can check that the pool keeps each concrete type apart from its
    /// base.
    /// </summary>
    public class RmbShield : RmbSword { }

    /// <summary>
    /// Abstract, so it cannot be made, and taking one must throw.
    /// </summary>
    public abstract class RmbUnpooled : RmbSword { }

    public class CameraSaveTests : BootTest
    {
        /// <summary>
        /// Loops on RunFrames while the task is pending, so a task that never finishes keeps it
        /// looping. GetResult rethrows a faulted task's exception, which is how the corrupt-file
        /// case below sees PlatformErrorException.
        /// </summary>
        private static T Wait<T>(GameHost host, UniTask<T> task)
        {
            while (task.Status == UniTaskStatus.Pending) host.RunFrames(1);
            return task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Maps a result-less task to an int task so the one frame-pumping loop serves both.
        /// </summary>
        private static void Wait(GameHost host, UniTask task) => Wait(host, task.ContinueWith(() => 0));

        private static CinemachineVirtualCamera Shot(string name, Vector3 position, Quaternion rotation, int priority)
        {
            var shot = new GameObject(name).AddComponent<CinemachineVirtualCamera>();
            shot.transform.position = position;
            shot.transform.rotation = rotation;
            shot.Priority = priority;
            return shot;
        }

        [Fact]
        public void Camera_RegistersConvertsFindsGroundFadesAndCutsTheBlendThroughTheSignals()
        {
            using (var host = new GameHost())
            {
                // Under an inactive holder, the prefab's components do not wake until the
                // container instantiates and injects the copy.
                var holder = new GameObject("Prefabs");
                holder.SetActive(false);
                var prefab = new GameObject("Brain", typeof(Camera), typeof(CinemachineBrain), typeof(CinemachineCameraBrainWrapper));
                prefab.transform.SetParent(holder.transform);
                var fade = new GameObject("Fade", typeof(Canvas), typeof(Image));
                fade.transform.SetParent(prefab.transform);
                // Both private fields are set on the prefab's wrapper, so each instance made from
                // it starts wired.
                foreach (var (field, value) in new[] { ("_canvas", (object)fade.GetComponent<Canvas>()), ("_fadeToBlackImage", fade.GetComponent<Image>()) })
                    typeof(CinemachineCameraBrainWrapper).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(prefab.GetComponent<CinemachineCameraBrainWrapper>(), value);
                var wrapper = host.Container.InstantiatePrefabForComponent<CinemachineCameraBrainWrapper>(prefab);
                var signals = host.Resolve<ICameraSignals>();
                var handler = host.Resolve<ICameraSignalsInternal>();
                var moves = new List<Vector3>();
                // The handler's callbacks are wired by hand: fades go to the wrapper, and moves
                // are only recorded.
                handler.OnFadeToBlack = (direction, duration, id) => wrapper.StartFade(direction, duration);
                handler.OnMoveToPosition = (position, forced) => moves.Add(position);
                var lookup = host.Resolve<ICameraLookup>();
                Assert.Same(wrapper, lookup.GetBrainCamera());
                Assert.Same(wrapper.GetBrainBehavior(), lookup.GetBrain());
                // The fade canvas starts hidden.
                Assert.False(wrapper.GetComponentInChildren<Canvas>(true).gameObject.activeSelf);

                // Looks straight down from height 10 and becomes the active shot after a frame.
                var down = Shot("Down", new Vector3(0, 10, 0), Quaternion.Euler(90, 0, 0), 10);
                host.RunFrames(1);
                Assert.Same(down, lookup.ActiveVirtualCamera);
                Assert.Equal(new Vector3(0, 10, 0), wrapper.Position);
                // (0, 1, 0), straight below the camera, projects to the viewport centre.
                Assert.True(Vector2.Distance(new Vector2(0.5f, 0.5f), wrapper.WorldToViewportPoint(new Vector3(0, 1, 0))) < 1e-4f);
                // (960, 540) maps to (0.5, 0.5), so the screen here is 1920×1080.
                Assert.Equal(new Vector2(0.5f, 0.5f), wrapper.ScreenToViewPortPoint(new Vector3(960, 540)));
                var hits = wrapper.ScreenToWorldPoints(new Vector3(960, 540));
                // One hit per ground plane the wrapper checks, and each lies within 1e-4 of (0, 1,
                // 0).
                Assert.Equal(8, hits.Length);
                Assert.All(hits, hit => Assert.True(Vector3.Distance(new Vector3(0, 1, 0), hit) < 1e-4f));
                var ground = wrapper.GetRect();
                Assert.True(Mathf.Abs(ground.center.x) < 1e-3f && Mathf.Abs(ground.center.y) < 1e-3f);
                // 2·10·tan(π/6) ≈ 11.547, the span of a 60° vertical view at distance 10.
                Assert.Equal(2 * 10 * (float)Math.Tan(Math.PI / 6), ground.height, 3);

                // Fade out over one second, then back in; the canvas hides once clear.
                signals.FadeToBlack(FadeDirection.Out, 1f, "Main");
                // After the fade the image is fully opaque.
                host.RunFrames(61);
                var image = wrapper.GetComponentInChildren<Image>(true);
                Assert.Equal(1f, image.color.a);
                signals.FadeToBlack(FadeDirection.In, 0.5f, "Main");
                host.RunFrames(31);
                Assert.Equal(0f, image.color.a);
                // Once the fade back reaches zero alpha, the image object is hidden again.
                Assert.False(image.gameObject.activeSelf);

                // A higher shot blends over the default two seconds; cut to one second half-way, it lands 0.75s later.
                var side = Shot("Side", new Vector3(20, 10, 0), Quaternion.identity, 20);
                // Priority 20 beats the Down shot's 10, so Cinemachine starts blending to Side.
                host.RunFrames(30);
                wrapper.UpdateTransitionDuration(1f);
                host.RunFrames(46);
                Assert.Equal(side.transform.position, wrapper.Position);
                // Looking level, the centre ray never meets the ground planes: each hit is zero.
                Assert.All(wrapper.ScreenToWorldPoints(new Vector3(960, 540)), hit => Assert.Equal(Vector3.zero, hit));
                side.Priority = 0;
                host.RunFrames(1);
                // The lowered priority starts a blend back, and stopping it snaps the brain to
                // Down on the next frame instead of partway.
                wrapper.StopCinemachineBlending();
                host.RunFrames(1);
                Assert.Equal(down.transform.position, wrapper.Position);

                // Moves share one handle until the position is reached; the next move gets a fresh one.
                var first = signals.MoveToPosition(new Vector3(1, 0, 1), false);
                // The second call, made while the first is pending, returns the same handle.
                Assert.Same(first, signals.MoveToPosition(new Vector3(2, 0, 2), true));
                handler.SignalPositionReached();
                // The extra signal after completion has no further effect.
                handler.SignalPositionReached();
                Assert.True(first.IsCompleted);
                // A move after completion gets a fresh, pending handle.
                Assert.False(signals.MoveToPosition(new Vector3(3, 0, 3), false).IsCompleted);
                // Each of the three calls was forwarded to the handler, including the one that
                // shared a handle.
                Assert.Equal(3, moves.Count);
            }
        }

        /// <summary>
        /// The private [SerializeField] field checks that the object serializer writes private
        /// serialized fields, which a public-only serializer would lose.
        /// </summary>
        public class Banner
        {
            public string Name;
            [SerializeField] private int _stripes;

            public Banner With(int stripes)
            {
                _stripes = stripes;
                return this;
            }

            public int Stripes() => _stripes;
        }

        [Fact]
        public void Saves_WriteCompressedAndPlainFilesReadThemBackAndReportACorruptOne()
        {
            using (var host = new GameHost())
            {
                var files = host.Resolve<ILocalFileSerializer>();
                var objects = host.Resolve<IObjectSerializer>();
                var army = new List<Vector2Int> { new Vector2Int(1, 2), new Vector2Int(3, 4) };
                // The serialized army is saved compressed with "turn 3" as metadata. The next line
                // saves a plain string uncompressed.
                Wait(host, files.Save(objects.Serialize(army), "Saves", "one", "sav", "turn 3"));
                Wait(host, files.SaveUncompressed("plain", "Saves", "two", "sav"));
                var found = new List<FileSystemPath>();
                // Both .sav files are found under Saves.
                Wait(host, files.List("Saves", found, "sav"));
                Assert.Equal(2, found.Count);

                var raw = Wait(host, files.LoadRaw("Saves", "one", "sav"));
                Assert.Equal("turn 3", raw.Metadata);
                Assert.Equal(army, objects.Deserialize<List<Vector2Int>>(raw.File));
                Assert.Equal("plain", Wait(host, files.LoadRaw("Saves", "two", "sav")).File);
                // A missing file loads as null instead of throwing.
                Assert.Null(Wait(host, files.Load<string>("Saves", "none", "sav")));
                // Private serialized fields come back, alone and in a list.
                var banner = objects.Deserialize<Banner>(objects.Serialize(new Banner { Name = "Azure" }.With(5)));
                // Name and the private stripe count both come back.
                Assert.Equal(("Azure", 5), (banner.Name, banner.Stripes()));
                var banners = objects.Deserialize<List<Banner>>(objects.Serialize(new List<Banner> { new Banner().With(2), new Banner().With(7) }));
                Assert.Equal(new[] { 2, 7 }, banners.ConvertAll(b => b.Stripes()));
                var array = objects.Deserialize<Banner[]>(objects.Serialize(new[] { new Banner().With(3), new Banner().With(4) }));
                Assert.Equal(new[] { 3, 4 }, Array.ConvertAll(array, b => b.Stripes()));
                // An unknown type name reads as nothing.
                Assert.Null(objects.Deserialize<object>("{\"Type\":\"Nowhere.Thing\",\"Value\":\"1\"}"));

                var path = System.IO.Path.Combine(Application.persistentDataPath, "Saves", "one.sav");
                // 0x1f is the first GZip magic byte, so the compressed save is packed on disk.
                Assert.Equal(0x1f, System.IO.File.ReadAllBytes(path)[0]); // GZip-packed
                System.IO.File.WriteAllText(path, "{not json");
                // Overwriting the file with text that is not GZip makes the load fail with the
                // platform error the test expects.
                var error = Assert.Throws<PlatformErrorException>(() => Wait(host, files.LoadRaw("Saves", "one", "sav")));
                Assert.True(error.Error.Is(FileSystemErrorCode.UnauthorizedAccessException));
            }
        }

        [Fact]
        public void Pools_TakeAndRecycleEachTypeAndTheFactoryMakesSubtypes()
        {
            using (var host = new GameHost())
            {
                // Registers the pool for the IRmbItem family in this host's container.
                GenericAutobindingPoolInstaller<IRmbItem>.Install(host.Container, false);
                var pool = host.Resolve<IGenericAutobindingPool<IRmbItem>>();
                var sword = pool.Take<RmbSword>();
                var shield = pool.Take(typeof(RmbShield));
                var spare = pool.Take<RmbShield>();
                Assert.True(sword.Active && shield.Active);
                // Both shields are recycled, which deactivates them; the sword is untouched.
                Assert.Equal(2, pool.RecycleAll(typeof(RmbShield)));
                Assert.False(shield.Active);
                // Taking a shield again reuses one of the two recycled instances.
                Assert.Contains(pool.Take(typeof(RmbShield)), new IRmbItem[] { shield, spare });
                // The sword and the reused shield are the two still active.
                Assert.Equal(2, pool.RecycleAll());
                // The abstract subtype cannot be created, so Take throws.
                Assert.Throws<SystemException>(() => pool.Take<RmbUnpooled>());

                // The factory makes any concrete member of the family by generic argument or by
                // Type.
                var factory = host.Container.Instantiate<GenericFactory<IRmbItem, IRmbItem>>();
                Assert.IsType<RmbShield>(factory.Create<RmbShield>());
                Assert.IsType<RmbSword>(factory.Create(typeof(RmbSword)));
                // A type outside the family is refused with a warning.
                Assert.Null(factory.Create(typeof(object)));
            }
        }

        [Fact]
        public void NeutralArmySettings_GivesEachSlotAndFallsBackToTheFirst()
        {
            using (var host = new GameHost())
            {
                var settings = host.Resolve<INeutralArmySettings>();
                // Two slots: slot 0 at x = 1, and slot 1 at x = 2 with Flip set.
                JsonUtility.FromJsonOverwrite("{\"_settings\":[{\"Offset\":{\"x\":1,\"y\":0}},{\"Offset\":{\"x\":2,\"y\":0},\"Flip\":true}]}", settings);
                Assert.True(settings.GetSettings(1).Flip);
                Assert.Equal(1f, settings.GetSettings(0).Offset.x);
                // Index 7 is past the end and -1 is below it; both fall back to slot 0, at x = 1.
                Assert.Equal(1f, settings.GetSettings(7).Offset.x);
                Assert.Equal(1f, settings.GetSettings(-1).Offset.x);
            }
        }
    }
}
