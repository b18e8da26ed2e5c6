/*
 * Drives the special-effects manager inside a booted host. Each test builds hidden effect prefabs
 * in code and registers each one under a fresh blueprint id in the effects manifest. It then
 * applies them to test troops, points or transforms, steps frames, and checks where copies are
 * placed, when damage and completion events fire, and when copies are destroyed. Private
 * serialized fields are written by reflection and by JSON overwrite, so no asset files are needed.
 * A recorder feedback inside each prefab wakes only in spawned copies, so its static list holds
 * the live copies in spawn order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using MoreMountains.Feedbacks;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Client.View.Effects;
using UnityEngine;
using Xunit;
using Node = SongsOfConquest.Client.View.Effects.AbstractSpecialEffectBehaviour.CharacterEffectNode;

namespace Game.Tests
{
    public class EffectTests : BootTest
    {
        // Blueprints stay in the loaded manifest for the whole test run, so each takes an id of its own.
        private static ushort _lastId = 100;

        /// <summary>
        /// A feedback that counts its plays and stops; every live copy is listed.
        /// </summary>
        public class Recorder : MMFeedback
        {
            /// <summary>
            /// Awake runs only in copies that are active in the scene, not in prefabs under the
            /// inactive holder, so the list fills in spawn order and the tests index it by
            /// position.
            /// </summary>
            public static readonly List<Recorder> All = new List<Recorder>();
            public int Plays, Stops;
            public Vector3 At;

            private void Awake() => All.Add(this);

            /// <summary>
            /// Counts each play and keeps the last position passed in, which the swap and teleport
            /// test compares against where the troops arrived.
            /// </summary>
            protected override void CustomPlayFeedback(Vector3 position, float feedbacksIntensity = 1) => (Plays, At) = (Plays + 1, position);

            protected override void CustomStopFeedback(Vector3 position, float feedbacksIntensity = 1) => Stops++;
        }

        /// <summary>
        /// A troop with an id, a head node one up and a chest node half up; its other nodes are its root.
        /// </summary>
        private sealed class Troop : ISpecialEffectTarget
        {
            public readonly UnityTransform Body;
            public readonly Transform Head, Chest;

            public Troop(int id, Vector3 position)
            {
                TargetId = id;
                Body = new GameObject("Troop " + id).AddComponent<UnityTransform>();
                Body.Position = position;
                var nodes = Body.gameObject.AddComponent<CharacterNodes>();
                // The node component's fields are private, so reflection sets them; the
                // assignments inside the arguments keep the head and chest transforms for later
                // assertions.
                Set(nodes, "_headNode", Head = Part(Body.transform, "Head", Vector3.up).transform);
                Set(nodes, "_idleChestNode", Chest = Part(Body.transform, "Chest", new Vector3(0, 0.5f, 0)).transform);
                CharacterNodes = nodes;
            }

            public Vector3 WorldPosition => Body.Position;
            public ITransform WorldTransform => Body;
            public ICharacterNodes CharacterNodes { get; }
            public int TargetId { get; }
            public int EffectTeamId { get; set; }
        }

        private sealed class Logs : List<string>, IDisposable
        {
            /// <summary>
            /// Subscribes on construction and unsubscribes in Dispose, so a using block limits
            /// collection to one test. Each entry reads as the log type, a colon and the message.
            /// </summary>
            public Logs() => Application.logMessageReceived += Collect;

            private void Collect(string message, string stackTrace, LogType type) => Add($"{type}: {message}");

            public void Dispose() => Application.logMessageReceived -= Collect;
        }

        private static T Set<T>(T target, string field, object value)
        {
            FieldInfo found;
            // GetField with NonPublic does not return private fields declared on a base class, so
            // the loop climbs the type chain until some type declares the name. If none does, t
            // becomes null and the next GetField call throws.
            for (var t = target.GetType(); (found = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)) == null; t = t.BaseType)
            {
            }
            found.SetValue(target, value);
            return target;
        }

        private static GameObject Part(Transform parent, string name, Vector3 localPosition, params Type[] components)
        {
            var part = new GameObject(name);
            part.transform.SetParent(parent, false);
            part.transform.localPosition = localPosition;
            Array.ForEach(components, c => part.AddComponent(c));
            return part;
        }

        // A hidden effect prefab with the given settings; each named field gets a child of its own holding feedbacks
        // with a recorder.
        private static T Effect<T>(string settings, params string[] feedbacks) where T : AbstractSpecialEffectBehaviour
        {
            var holder = new GameObject("Prefabs");
            // The holder stays inactive so that the prefab and its recorders never wake or run;
            // only instantiated copies become active.
            holder.SetActive(false);
            var effect = Part(holder.transform, typeof(T).Name, Vector3.zero).AddComponent<T>();
            // Both lists start empty, and the tests that need flippers or node positioners replace
            // them after this call.
            Set(effect, "_flippables", new AbstractSpecialEffectFlipper[0]);
            Set(effect, "_characterEffectNodePositioners", new CharacterEffectNodePositioner[0]);
            // Writes only the serialized fields named in the JSON and leaves the rest as the
            // component initialised them.
            JsonUtility.FromJsonOverwrite(settings, effect);
            foreach (var field in feedbacks)
            {
                // The child is named after the field, and instantiated children keep their names,
                // so Played can find a copy's recorder by field name.
                Set(effect, field, Part(effect.transform, field, Vector3.zero, typeof(MMFeedbacks), typeof(Recorder)).GetComponent<MMFeedbacks>());
            }
            return effect;
        }

        private static ushort Register(GameHost host, AbstractSpecialEffectBehaviour prefab, EffectTargeting targeting)
        {
            var blueprint = ScriptableObject.CreateInstance<SpecialEffectBlueprint>();
            // The id is pre-incremented, so the first blueprint in a run gets 101 and no two
            // blueprints share an id. Returning the target from Set lets the three writes chain.
            Set(Set(Set(blueprint, "_id", ++_lastId), "_specialEffectPrefab", prefab), "_effectTargeting", targeting);
            ((SpecialEffectsManifest)host.Resolve<ISpecialEffectsManifest>()).AddRange(new List<SpecialEffectBlueprint> { blueprint });
            return _lastId;
        }

        /// <summary>
        /// Destroyed copies compare equal to null under Unity's equality, so they are skipped;
        /// Single demands exactly one live recorder with that name.
        /// </summary>
        private static Recorder Played(string feedbacks) => Recorder.All.Single(r => r != null && r.name == feedbacks);

        /// <summary>
        /// xUnit builds a new instance for each test, so clearing the list here keeps copies from
        /// earlier tests out of it.
        /// </summary>
        public EffectTests() => Recorder.All.Clear();

        [Fact]
        public void Apply_PlaysTheEffectOnEachTargetRaisesDamageAndCompletes()
        {
            using (var host = new GameHost())
            using (var logs = new Logs())
            {
                var effects = host.Resolve<ISpecialEffectsManager>();
                var id = Register(host, Effect<SingleSpecialEffectBehaviour>(
                    "{\"_useDamageTrigger\":true,\"_damageTriggerDelay\":0.2,\"_duration\":0.5,\"_destroyDelay\":1}", "_mmFeedbacks"),
                    EffectTargeting.OneEffectPerTarget);
                var a = new Troop(7, new Vector3(1, 2, 5));
                var b = new Troop(8, new Vector3(4, 2, 5));
                var damaged = new List<int>();
                var completed = new List<ushort>();
                effects.OnSpecialEffectDamage += damaged.Add;
                effects.OnSpecialEffectComplete += completed.Add;

                // One effect per target spawns a copy on a and a copy on b. Together with the
                // point copy, three recorders are live, in that order.
                var onTroops = effects.Apply(id, new List<ISpecialEffectTarget> { a, b }, false);
                var atPoint = effects.Apply(id, new Vector3(3, 3, 3));
                var ends = 0;
                Recorder.All[2].transform.parent.GetComponent<AbstractSpecialEffectBehaviour>().OnComplete += _ => ends++;

                // On a troop the copy sits 0.01 lower in z than the troop, so (1, 2, 5) becomes
                // (1, 2, 4.99). At a bare point it sits exactly there.
                Assert.Equal(new[] { new Vector3(1, 2, 4.99f), new Vector3(4, 2, 4.99f), new Vector3(3, 3, 3) },
                    Recorder.All.Select(r => r.transform.parent.position));
                Assert.All(Recorder.All, r => Assert.Equal(1, r.Plays));
                // The feedback in b's copy is owned by b's own game object.
                Assert.Same(b.Body.gameObject, Recorder.All[1].Owner);
                // Fifteen frames pass the 0.2 damage delay but not the 0.5 duration. By then
                // damage has been raised for ids 7 and 8, in that order, and the troop effect is
                // still running.
                host.RunFrames(15);
                Assert.Equal(new[] { 7, 8 }, damaged);
                Assert.False(onTroops.IsCompleted);
                // Twenty more frames pass the duration, and completion is raised once per copy,
                // three times in all, each time with the effect id.
                host.RunFrames(20);
                Assert.True(onTroops.IsCompleted && atPoint.IsCompleted);
                Assert.Equal(new[] { id, id, id }, completed);
                // Thirty more frames pass the destroy delay of 1, and every copy is gone.
                host.RunFrames(30);
                Assert.All(Recorder.All, r => Assert.True(r == null));
                // Its destruction does not complete it a second time.
                Assert.Equal(1, ends);

                // An unknown id is logged and takes the manifest's second entry; it and ids 0 and 1 play nothing.
                Assert.True(effects.Apply(999, a, true).IsCompleted);
                // Single also shows that no other message was logged during the test.
                Assert.Equal("Error: Effect manifest doesn't contain id 999 will replace with ID 1", logs.Single());
                Assert.True(effects.Apply(1, a, true).IsCompleted);

                var signals = host.Resolve<SpecialAffectSignals>();
                var signalled = new List<(ushort, Vector3)>();
                signals.OnSpecialEffect += (effect, at) => signalled.Add((effect, at));
                // The signals hub passes the id and the position straight to its subscribers.
                signals.Signal(id, Vector3.one);
                Assert.Equal((id, Vector3.one), signalled.Single());
            }
        }

        [Fact]
        public void Lifetimes_LoopingEffectsStayUntilRemovedAndHiddenOnesCompleteAtOnce()
        {
            using (var host = new GameHost())
            {
                var effects = host.Resolve<ISpecialEffectsManager>();
                var prefab = Effect<SingleSpecialEffectBehaviour>("{\"_isLooping\":true,\"_destroyDelay\":1}", "_mmFeedbacks");
                var burning = Register(host, prefab, EffectTargeting.OneEffectPerTarget);
                // One prefab registered under two ids gives two separate effects, so removing one
                // id leaves the other playing.
                var frozen = Register(host, prefab, EffectTargeting.OneEffectPerTarget);
                var a = new Troop(1, new Vector3(1, 0, 0));
                var b = new Troop(2, new Vector3(3, 0, 0));
                var completed = new List<ushort>();
                effects.OnSpecialEffectComplete += completed.Add;

                var burns = effects.Apply(burning, new List<ISpecialEffectTarget> { a, b }, false);
                var freezes = effects.Apply(frozen, a, false);
                // Looping copies do not complete on their own within 300 frames.
                host.RunFrames(300);
                Assert.False(burns.IsCompleted || freezes.IsCompleted);

                effects.RemoveLoopingEffect(burning, b);
                // Copies are listed as a's burn, b's burn, then a's freeze, so removing the burn
                // from b stops only the second copy.
                Assert.Equal(new[] { 0, 1, 0 }, Recorder.All.Select(r => r.Stops));
                effects.RemoveLoopingEffect(burning);
                Assert.True(burns.IsCompleted);
                Assert.False(freezes.IsCompleted);
                // Removing every looping effect from a ends the freeze, whatever its id.
                effects.RemoveAllLoopingEffects(a);
                Assert.True(freezes.IsCompleted);
                // With blood off a gory effect hides itself as it spawns, and completes at once.
                PlayerPrefs.SetInt("enableBlood", 0);
                var gory = Effect<SingleSpecialEffectBehaviour>("{}", "_mmFeedbacks");
                gory.gameObject.AddComponent<BloodToggleBehaviour>();
                var splash = Register(host, gory, EffectTargeting.OneEffectPerTarget);
                Assert.True(effects.Apply(splash, b, false).IsCompleted);
                // Looping effects are reported without their id.
                Assert.Equal(new ushort[] { 0, 0, 0, splash }, completed);
                // Sixty-one frames later, no copy is left.
                host.RunFrames(61);
                Assert.All(Recorder.All, r => Assert.True(r == null));
            }
        }

        [Fact]
        public void SingleEffect_SitsOnItsNodeOrTheTaggedChildAndItsFlippersMirrorIt()
        {
            using (var host = new GameHost())
            {
                var effects = host.Resolve<ISpecialEffectsManager>();
                // Node 0 with parenting on puts the copy under the troop's head with no offset, as
                // the first assertions show.
                var prefab = Effect<SingleSpecialEffectBehaviour>("{\"_characterEffectNode\":0,\"_parentUnderNode\":true,\"_isLooping\":true}", "_mmFeedbacks");
                // The mirror child is offset 0.5 in x and carries every kind of flipper, so one
                // flipped apply exercises position, scale, particle shape and renderer together.
                var mirror = Part(prefab.transform, "Mirror", new Vector3(0.5f, 0, 0), typeof(SpecialEffectFlipperScale), typeof(SpecialEffectFlipperLocalXPosition),
                    typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(SpecialEffectFlipperParticleShape), typeof(SpecialEffectFlipperParticleRenderer));
                var shape = mirror.GetComponent<ParticleSystem>().shape;
                (shape.shapeType, shape.rotation) = (ParticleSystemShapeType.Circle, new Vector3(0, 0, 30));
                Set(mirror.GetComponent<SpecialEffectFlipperParticleShape>(), "_particle", mirror.GetComponent<ParticleSystem>());
                Set(mirror.GetComponent<SpecialEffectFlipperParticleRenderer>(), "_particleSystemRenderer", mirror.GetComponent<ParticleSystemRenderer>());
                Set(prefab, "_flippables", mirror.GetComponents<AbstractSpecialEffectFlipper>());
                // The feet positioner moves its child to the target's feet node, which for a test
                // troop is its root.
                var feet = Part(prefab.transform, "Feet", Vector3.zero).AddComponent<CharacterEffectNodePositioner>();
                feet.CharacterEffectNode = Node.Feet;
                Set(prefab, "_characterEffectNodePositioners", new[] { feet });
                var id = Register(host, prefab, EffectTargeting.OneEffectPerTarget);
                var troop = new Troop(1, new Vector3(2, 0, 0));
                var banner = new GameObject("Banner").AddComponent<UnityTransform>();
                var pole = Part(banner.transform, "Pole", new Vector3(0, 3, 0));
                pole.tag = "EffectNode";

                // The third argument mirrors the copy: true for the troop, false for the banner.
                effects.Apply(id, troop, true);
                effects.Apply(id, new WorldTransformSpecialEffectTarget(banner), false);

                var onTroop = Recorder.All[0].transform.parent;
                var onBanner = Recorder.All[1].transform.parent;
                Assert.Same(troop.Head, onTroop.parent);
                Assert.Equal(Vector3.zero, onTroop.localPosition);
                Assert.Equal(troop.Body.Position, onTroop.Find("Feet").position);
                // Without character nodes the tagged child stands for every node.
                Assert.Same(pole.transform, onBanner.parent);
                Assert.Equal(pole.transform.position, onBanner.Find("Feet").position);
                // For the flipped troop copy x is -1. The mirror moves to -0.5 and scales to (-1,
                // 1, 1), the renderer flips in x, and the shape's 30 turn becomes -30 with its
                // scale mirrored. The unflipped banner copy keeps everything as built.
                foreach (var (effect, x, flip) in new[] { (onTroop, -1f, 1f), (onBanner, 1f, 0f) })
                {
                    var part = effect.Find("Mirror");
                    Assert.Equal((new Vector3(0.5f * x, 0, 0), new Vector3(x, 1, 1)), (part.localPosition, part.localScale));
                    Assert.Equal(new Vector3(flip, 0, 0), part.GetComponent<ParticleSystemRenderer>().flip);
                    var flipped = part.GetComponent<ParticleSystem>().shape;
                    Assert.Equal((new Vector3(0, 0, 30 * x), new Vector3(x, 1, 1)), (flipped.rotation, flipped.scale));
                }
            }
        }

        [Fact]
        public void RangedAndMultiTarget_AnchorOnTheFirstTargetOrPairEachTargetWithItsFeedbacks()
        {
            using (var host = new GameHost())
            using (var logs = new Logs())
            {
                var effects = host.Resolve<ISpecialEffectsManager>();
                const string timing = "\"_duration\":0.2,\"_destroyDelay\":0.5";
                var ranged = Register(host, Effect<RangedSpecialEffectBehaviour>(
                    "{\"_useDamageTrigger\":true,\"_damageTriggerDelay\":0.1," + timing + "}", "_mmFeedbacks"), EffectTargeting.OneEffectPerBattleField);
                // Index 1 in this list marks the second part for parenting under its target; the
                // first part is only moved to its node.
                var multi = Effect<MultiTargetSpecialEffectBehaviour>("{\"_indexToParentUnderTarget\":[1]," + timing + "}");
                // One part per node, in order, so part i pairs with target i: the head part goes
                // with a and the chest part with b.
                var parts = new[] { Node.Head, Node.IdleChestPosition }.Select(node =>
                {
                    var part = Part(multi.transform, node.ToString(), Vector3.zero, typeof(MMFeedbacks), typeof(Recorder)).AddComponent<CharacterEffectNodePositioner>();
                    part.CharacterEffectNode = node;
                    return part;
                }).ToArray();
                Set(multi, "_mmFeedbacks", parts.Select(p => p.GetComponent<MMFeedbacks>()).ToList());
                Set(multi, "_characterEffectNodePositioners", parts);
                var a = new Troop(1, new Vector3(1, 0, 0));
                var b = new Troop(2, new Vector3(2, 0, 0));
                var c = new Troop(3, new Vector3(3, 0, 0));
                var damaged = new List<int>();
                effects.OnSpecialEffectDamage += damaged.Add;

                // One effect per battlefield means a single ranged copy for all three targets,
                // anchored at the first target.
                var volley = effects.Apply(ranged, new List<ISpecialEffectTarget> { a, b, c }, false);
                var pair = effects.Apply(Register(host, multi, EffectTargeting.OneEffectPerBattleField), new List<ISpecialEffectTarget> { a, b }, false);

                // Recorder 0 belongs to the ranged copy, and recorders 1 and 2 to the multi-target
                // parts. The head part is placed at a's head, and the chest part is parented under
                // b's chest.
                Assert.Equal(a.Body.Position, Recorder.All[0].transform.parent.position);
                Assert.Equal(a.Head.position, Recorder.All[1].transform.position);
                Assert.Same(b.Chest, Recorder.All[2].transform.parent);
                Assert.All(Recorder.All, r => Assert.Equal(1, r.Plays));
                host.RunFrames(13);
                // Thirteen frames pass both the 0.1 damage delay and the 0.2 duration. Of the
                // three targets only the last, id 3, has taken damage, and the multi-target effect
                // has raised none.
                Assert.Equal(new[] { 3 }, damaged);
                Assert.True(volley.IsCompleted && pair.IsCompleted);
                host.RunFrames(20);
                Assert.All(Recorder.All, r => Assert.True(r == null));

                effects.Apply(ranged, new List<ISpecialEffectTarget> { a }, false);
                Assert.Equal("Warning: RangedSpecialEffectBehaviour received less than 2 targets. Wont play effect", logs.Single());
                // A copy was still spawned, but its recorder was never played.
                Assert.Equal(0, Recorder.All.Last().Plays);
            }
        }

        [Fact]
        public void ProjectileAndLine_GoFromTheAttackerToTheSecondTargetAndHitIt()
        {
            using (var host = new GameHost())
            {
                var effects = host.Resolve<ISpecialEffectsManager>();
                var shot = Effect<ProjectileSpecialEffectBehaviour>("{\"_duration\":1,\"_destroyDelay\":2}", "_attackerFeedbacks");
                var projectile = Part(shot.transform, "Projectile", Vector3.zero).AddComponent<Projectile>();
                Set(projectile, "_projectile", Part(projectile.transform, "Arrow", Vector3.zero));
                // The impact prefab sits under the inactive holder beside the effect, so only its
                // spawned clone is active and can be found.
                Set(Set(shot, "_projectile", projectile), "_customImpactPrefab", Part(shot.transform.parent, "Impact", Vector3.zero));
                var beam = Effect<LineRendererSpecialEffectBehaviour>("{\"_duration\":0.5,\"_destroyDelay\":1}", "_attackerFeedbacks");
                var line = Set(beam, "_lineRenderer", Part(beam.transform, "Line", Vector3.zero).AddComponent<LineRenderer>());
                var archer = new Troop(1, new Vector3(0, 0, 0));
                var target = new Troop(2, new Vector3(3, 0, 0));
                var above = new Troop(3, new Vector3(0, 4, 0));
                var damaged = new List<int>();
                effects.OnSpecialEffectDamage += damaged.Add;
                var shots = Register(host, shot, EffectTargeting.OneEffectPerBattleField);

                effects.Apply(shots, new List<ISpecialEffectTarget> { archer, target }, false);
                effects.Apply(shots, new List<ISpecialEffectTarget> { archer, above }, false);
                var beams = Register(host, beam, EffectTargeting.OneEffectPerBattleField);
                var beamed = effects.Apply(beams, new List<ISpecialEffectTarget> { archer, target }, false);

                // Recorder 2 belongs to the line copy, because the two shots were spawned first.
                var drawn = Recorder.All[2].transform.parent.GetComponentInChildren<LineRenderer>();
                // The line runs from the attacker's root to the second target's chest.
                Assert.Equal((archer.Body.Position, target.Chest.position), (drawn.GetPosition(0), drawn.GetPosition(1)));
                // Before any frame has run, only the line has raised damage, on target 2; the
                // shots raise theirs later.
                Assert.Equal(new[] { 2 }, damaged);
                host.RunFrames(45);
                // After 45 frames both shots have landed, first on 2 and then on 3, and the line
                // has faded to zero alpha at both ends and completed.
                Assert.Equal(new[] { 2, 2, 3 }, damaged);
                Assert.Equal((0f, 0f), (drawn.startColor.a, drawn.endColor.a));
                Assert.True(beamed.IsCompleted);
                // GameObject.Find ignores inactive objects, so these checks see only live objects:
                // an impact clone at the target's chest, and no arrow left.
                Assert.Equal(target.Chest.position, GameObject.Find("Impact(Clone)").transform.position);
                Assert.Null(GameObject.Find("Arrow"));

                // An attacker without nodes, such as a point on the field, draws from its position.
                effects.Apply(beams, new List<ISpecialEffectTarget> { new WorldPositionSpecialEffectTarget(Vector3.up), target }, false);
                Assert.Equal(Vector3.up, Recorder.All.Last().transform.parent.GetComponentInChildren<LineRenderer>().GetPosition(0));
                Assert.Equal(new[] { 2, 2, 3, 2 }, damaged);
            }
        }

        [Fact]
        public void SwapAndTeleport_MoveTheTroopsWhileTheyAreShrunk()
        {
            using (var host = new GameHost())
            {
                var effects = host.Resolve<ISpecialEffectsManager>();
                const string timing = "{\"_duration\":1,\"_destroyDelay\":2}";
                var swap = Effect<SwapTroopSpecialEffectBehaviour>(timing,
                    "_originTarget1Feedbacks", "_destinationTarget1Feedbacks", "_originTarget2Feedbacks", "_destinationTarget2Feedbacks");
                foreach (var field in new[] { "_projectile1", "_projectile2" })
                {
                    Set(swap, field, Set(Part(swap.transform, field, Vector3.zero).AddComponent<Projectile>(), "_projectile", new GameObject("Orb")));
                }
                var teleport = Effect<TeleportTroopSpecialEffectBehaviour>(timing, "_originFeedbacks", "_destinationFeedbacks");
                var a = new Troop(1, new Vector3(0, 0, 0));
                var b = new Troop(2, new Vector3(2, 0, 0));
                var c = new Troop(3, new Vector3(5, 0, 0));
                // a starts at scale 2, which shows that its own scale, not a fixed one, comes back
                // after the swap.
                a.Body.Scale = new Vector3(2, 2, 2);

                var swapped = effects.Apply(Register(host, swap, EffectTargeting.OneEffectPerBattleField), new List<ISpecialEffectTarget> { a, b }, false);
                var moved = effects.Apply(Register(host, teleport, EffectTargeting.OneEffectPerBattleField),
                    new List<ISpecialEffectTarget> { c, new WorldPositionSpecialEffectTarget(new Vector3(9, 1, 0)) }, false);
                // After 15 frames a and b have traded places while shrunk to zero; c is shrunk but
                // not yet moved.
                host.RunFrames(15);
                Assert.Equal((new Vector3(2, 0, 0), new Vector3(0, 0, 0), Vector3.zero), (a.Body.Position, b.Body.Position, a.Body.Scale));
                Assert.Equal((new Vector3(5, 0, 0), Vector3.zero), (c.Body.Position, c.Body.Scale));
                // After 45 more frames each troop is back at its own scale, c stands at the point,
                // and the destination feedbacks have played where the troops arrived.
                host.RunFrames(45);
                Assert.Equal((new Vector3(2, 2, 2), Vector3.one), (a.Body.Scale, b.Body.Scale));
                Assert.Equal(new Vector3(2, 0, 0), Played("_destinationTarget1Feedbacks").At);
                Assert.Equal((new Vector3(9, 1, 0), Vector3.one), (c.Body.Position, c.Body.Scale));
                Assert.Equal(new Vector3(9, 1, 0), Played("_destinationFeedbacks").At);
                Assert.True(swapped.IsCompleted && moved.IsCompleted);
            }
        }
    }
}
