/*
 * Exercises the general helper extensions, one family per test: arrays, lists and sequences,
 * strings and colour markup, localized booleans, byte chunks, entity decoding, JSON reading,
 * maths, bounds and seed generation. Each assertion pins a concrete input to its exact output,
 * including empty, zero and missing-key cases. The localization test gives the helper a proxy that
 * echoes back the key it was asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennelia.Utils;
using Newtonsoft.Json.Linq;
using SongsOfConquest;
using Unity.Mathematics;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void ArrayExtensions_CompileChunkFindAndPick()
        {
            Assert.Equal("a, b, c", new[] { "a", "b", "c" }.ToCompiledString());
            // Seven items in chunks of three give 3, 3 and a short last chunk of 1; an empty input
            // gives no chunks at all.
            Assert.Equal(new[] { 3, 3, 1 }, ArrayExtensions.AsChunks(Enumerable.Range(0, 7), 3).Select(c => c.Length));
            Assert.Empty(ArrayExtensions.AsChunks(new int[0], 3));
            Assert.Equal(new[] { 0, 2 }, new[] { "x", null, "x" }.FindAllIndicesOf("x"));
            var values = new[] { 1, 2, 3, 4, 5 };
            Assert.Equal(values.Random(0u), values.Random(1u));
            Assert.Contains(values.Random(), values);
            Assert.Throws<InvalidOperationException>(() => new int[0].Random());
        }

        [Fact]
        public void ListExtensions_CompileSwapAndPick()
        {
            var list = new List<int> { 1, 2, 3 };
            Assert.Equal("1, 2, 3", list.ToCompiledString());
            list.Swap(0, 2);
            Assert.Equal(new[] { 3, 2, 1 }, list);
            Assert.Contains(list.Random(), list);
        }

        [Fact]
        public void LinqExtensions_RandomPicksFromEveryKindOfSequence()
        {
            // A list that is not an array used to call the same overload until the stack overflowed.
            IEnumerable<int> list = new List<int> { 4, 5, 6 };
            Assert.Contains(list.Random(), list);
            Assert.Contains(new[] { 7 }.AsEnumerable().Random(), new[] { 7 });
            Assert.Contains(Enumerable.Range(1, 3).Random(), new[] { 1, 2, 3 });
            // The unseeded array overload throws on an empty array, but this seeded sequence
            // overload returns the element default, 0.
            Assert.Equal(0, Enumerable.Empty<int>().Random(5u));
        }

        [Fact]
        public void LinqExtensions_EagerForEachSortAddAndWeightedPick()
        {
            var seen = new List<int>();
            // ForEach runs its action over every element before returning, so seen is full before
            // the result is enumerated, and it returns the same elements.
            var result = new[] { 1, 2 }.Select(i => i * 10).ForEach(seen.Add);
            Assert.Equal(new[] { 10, 20 }, seen);
            Assert.Equal(seen, result);
            IList<int> array = new[] { 3, 1, 2 };
            // Sorts the array behind the interface in place, since the next assertion reads the
            // same object.
            array.Sort((a, b) => a.CompareTo(b));
            Assert.Equal(new[] { 1, 2, 3 }, array);
            var set = new HashSet<int> { 1 };
            set.AddRange(new[] { 1, 2 });
            Assert.Equal(2, set.Count);
            // The first element per key wins: "c" has the same length as "a" and is dropped.
            Assert.Equal(new[] { "a", "bb" }, LinqExtensions.DistinctBy(new[] { "a", "bb", "c" }, s => s.Length));
            var weights = new[] { "never", "always" };
            // A weight of 0 gives "never" no share, so with seed 42 the pick is "always".
            Assert.Equal("always", weights.RandomElementByWeight(w => w == "never" ? 0f : 1f, 42));
        }

        [Fact]
        public void StringExtensions_ChecksumChunksMarkupAndMatches()
        {
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", "abc".ComputeChecksum());
            Assert.Equal(new[] { "abcd", "efgh", "ij" }, "abcdefghij".SplitIntoChunks(4));
            Assert.Empty("".SplitIntoChunks(4));
            Assert.Equal("<b>x</b>", "x".Bold());
            // Only the text between each pair of delimiters is returned, without the brackets.
            Assert.Equal(new[] { "one", "two" }, "[one] and [two]".GetMatches("[", "]"));
        }

        [Fact]
        public void StringColorAndIntExtensions_WrapInColourTags()
        {
            Assert.Equal("<color=#fc0d1b>x</color>", "x".Red());
            // The fixed red shorthand uses a lowercase code of its own. Color writes the given
            // colour as uppercase RGB without alpha, and the requirements colour carries an alpha
            // byte.
            Assert.Equal("<color=#FF0000>x</color>", "x".Color(Color.red));
            Assert.Equal("<color=#00FF00FF>ok</color>", "ok".ColorRequirementsMet());
            Assert.StartsWith("<color=#", 5.GetFormattedNumber(true));
            // With the flag set, 5 gives a colour tag around a bold, signed percentage. Without
            // it, -3 and 0 are bold with their signs, and 0 takes a plus.
            Assert.Contains("<b>+5%</b>", 5.GetFormattedNumber(true));
            Assert.Contains("<b>-3</b>", (-3).GetFormattedNumber());
            Assert.Contains("<b>+0</b>", 0.GetFormattedNumber());
        }

        // Answers every localization call with the key it was given.
        public class KeyTexts : System.Reflection.DispatchProxy
        {
            /// <summary>
            /// Returns the first argument with a prefix, so each result shows which key the helper
            /// looked up.
            /// </summary>
            protected override object Invoke(System.Reflection.MethodInfo method, object[] args) => "text:" + args[0];
        }

        [Fact]
        public void BoolExtensions_LocalizeTrueAndFalse()
        {
            var localization = System.Reflection.DispatchProxy.Create<SongsOfConquest.Common.Localization.ILocalizationHandler, KeyTexts>();
            Assert.Equal("text:DataTypes/Bool/True", true.Localize(localization));
            Assert.Equal("text:DataTypes/Bool/False", false.Localize(localization));
        }

        [Fact]
        public void ByteExtensions_SplitIntoChunks()
        {
            Assert.Equal(new[] { 4, 4, 2 }, new byte[10].SplitIntoChunks(4).Select(c => c.Length));
            Assert.Empty(new byte[0].SplitIntoChunks(4));
        }

        [Fact]
        public void HtmlDecoder_DecodesEntitiesOnce()
        {
            Assert.Equal("a < b & c © d", HtmlDecoder.Decode("a &lt; b &amp; c &copy; d"));
            // An escaped entity stays an entity: "&amp;lt;" is the text "&lt;", not "<".
            Assert.Equal("&lt;", HtmlDecoder.Decode("&amp;lt;"));
            Assert.Equal("&#169;", HtmlDecoder.Decode("&#169;"));
        }

        [Fact]
        public void JsonExtensions_ReadValuesPairsAndDefaults()
        {
            var token = JObject.Parse("{\"n\": 3, \"flag\": true, \"f\": 1.5, \"pair\": [1, 3, 7], \"one\": [4], \"s\": \"x\"}");
            Assert.Equal(3, token.TryGetValue("n", 9));
            Assert.Equal(9, token.TryGetValue("missing", 9));
            Assert.False(token.TryGetValue<int>("missing", out var missing));
            Assert.Equal(0, missing);
            // A boolean true reads as 1, while a float value is neither an int nor a bool and
            // falls back to the default, 7.
            Assert.Equal(1, token.TryGetIntOrBoolAsIntValue("flag", 7));
            Assert.Equal(7, token.TryGetIntOrBoolAsIntValue("f", 7));
            // With seed 0 the three-element array yields its first two values, and a single
            // element fills both components.
            Assert.Equal(new int2(1, 3), token.TryGetRandomInt2("pair", 0));
            Assert.Equal(new int2(4, 4), token.TryGetRandomInt2("one", 0));
            Assert.Equal(new float2(1.5f, 1.5f), token.TryGetFloat2("f", 0f));
            Assert.Equal(new int2(2, 2), token.TryGetInt2("missing", 2));
        }

        [Fact]
        public void MathExtensions_RoundAnglesAndRotate()
        {
            // 17 is nearer 15 than 20, and 18 is nearer 20; a multiplier of 0 throws
            // DivideByZeroException.
            Assert.Equal(15, 17.RoundToNearestMultiplier(5));
            Assert.Equal(20, 18.RoundToNearestMultiplier(5));
            Assert.Throws<DivideByZeroException>(() => 3.RoundToNearestMultiplier(0));
            Assert.Equal(3.14f, MathExtensions.Round(3.14159f, 2), 3);
            // Going from (1, 0) to (0, 1) is a counter-clockwise quarter turn, and it is reported
            // as 270.
            Assert.Equal(270f, MathExtensions.Get360Angle(new Vector2(1, 0), new Vector2(0, 1)), 3);
            // Around an axis: the same direction is 0, a quarter turn the other way 270.
            Assert.Equal(0f, MathExtensions.Get360Angle(Vector3.forward, Vector3.forward, Vector3.up), 3);
            Assert.Equal(270f, MathExtensions.Get360Angle(Vector3.right, Vector3.forward, Vector3.up), 3);
            // A rotation of 90 turns (1, 0) counter-clockwise onto (0, 1), to within four
            // decimals.
            var rotated = MathExtensions.RotateBy(new float2(1, 0), 90);
            Assert.Equal(0f, rotated.x, 4);
            Assert.Equal(1f, rotated.y, 4);
        }

        [Fact]
        public void BoundsExtensions_SphereTestsAndBounds()
        {
            var bounds = new Bounds(new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
            // The box spans 0 to 1 on each axis, so its nearest point to (3, 0.5, -2) is (1, 0.5,
            // 0). A radius of 8 counts as touching it and 7.9 does not.
            Assert.False(bounds.IntersectsWithSphere(new Vector3(3, 0.5f, -2), 7.9f));
            Assert.True(bounds.IntersectsWithSphere(new Vector3(3, 0.5f, -2), 8f));
            Assert.True(bounds.IntersectsWithSphere(new Vector3(0.5f, 0.5f, 0.5f), 0f));
            Assert.Equal(new Vector3(3, 3, 3), BoundsExtensions.CreateFromSphere(Vector3.zero, 1.5f).size);
        }

        [Fact]
        public void RandomSeedGenerator_GivesFreshSeeds()
        {
            var seeds = Enumerable.Range(0, 20).Select(_ => RandomSeedGenerator.GenerateUint()).Distinct();
            // Twenty seeds with more than one distinct value show the generator is not fixed; the
            // test does not require all of them to differ.
            Assert.True(seeds.Count() > 1);
        }
    }
}
