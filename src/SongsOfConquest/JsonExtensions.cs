/*
 * Readers for Newtonsoft JSON tokens that tolerate null: each looks up a named property and
 * returns a default, or false, when the token or the property is missing. The scalar-or-array
 * helpers let data give either one value or a list. The pair readers spread a single number across
 * both components of an int2 or float2. A value that cannot be converted to the requested type is
 * not caught here.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Unity.Mathematics;

namespace SongsOfConquest
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Returns defaultValue only when the token or the property is absent; a property that
        /// holds JSON null is not treated as absent.
        /// </summary>
        public static T TryGetValue<T>(this JToken token, string identifier, T defaultValue)
        {
            if (token == null)
                return defaultValue;
            
            var jIdentifier = token[identifier];
            return jIdentifier == null ? defaultValue : jIdentifier.Value<T>();
        }

        public static bool TryGetValue<T>(this JToken token, string identifier, out T result)
        {
            result = default;

            var jIdentifier = token != null ? token[identifier] : null;

            if (jIdentifier == null)
                return false;

            result = jIdentifier.Value<T>();
            return true;
        }

        /// <summary>
        /// Accepts a boolean as 1 or 0, or an integer as it is; any other JSON type yields
        /// defaultValue. E.g. true gives 1, 7 gives 7, and 2.5 or "3" give defaultValue.
        /// </summary>
        public static int TryGetIntOrBoolAsIntValue(this JToken token, string identifier, int defaultValue)
        {
            if (token == null)
                return defaultValue;

            var jIdentifier = token[identifier];
            if (jIdentifier == null)
                return defaultValue;
            
            if (jIdentifier.Type == JTokenType.Boolean)
            {
                return (bool)jIdentifier == false ? 0 : 1;
            }

            if (jIdentifier.Type == JTokenType.Integer)
            {
                return jIdentifier.Value<int>();
            }
            
            return defaultValue;
        }

        public static int2 TryGetRandomInt2(this JToken token, string identifier, int defaultValue)
        {
            if (token == null)
                return new int2(defaultValue, defaultValue);

            var jIdentifier = token[identifier];
            if (jIdentifier == null)
                return new int2(defaultValue, defaultValue);

            // A scalar is copied into both slots, and an array supplies up to two elements. E.g. 4
            // gives (4,4), [2,6] gives (2,6), [3] gives (3,3), and [1,2,9] gives (1,2).
            var values = jIdentifier.HasValues ? jIdentifier.Values<int>().ToArray() : new[] { jIdentifier.Value<int>(), jIdentifier.Value<int>() };

            return values.Length != 1 ? new int2(values[0], values[1]) : new int2(values[0], values[0]);
        }

        public static float2 TryGetFloat2(this JToken token, string identifier, float defaultValue)
        {
            // Wraps the out overload, so a missing token or property yields (defaultValue,
            // defaultValue).
            return TryGetFloat2(token, identifier, out var result) ? result : new float2(defaultValue, defaultValue);
        }

        public static bool TryGetFloat2(this JToken token, string identifier, out float2 result)
        {
            result = float2.zero;
            
            var jIdentifier = token != null ? token[identifier] : null;

            if (jIdentifier == null)
                return false;
            
            // Expands values the same way as TryGetRandomInt2, except that a missing property
            // returns false and leaves result at zero.
            var values = jIdentifier.HasValues ? jIdentifier.Values<float>().ToArray() : new[] { jIdentifier.Value<float>(), jIdentifier.Value<float>() };

            // A one-element array is read as a single value for both components; e.g. [1.5] gives
            // (1.5, 1.5).
            if (values.Length == 1)
            {
                result = new float2(values[0], values[0]);
            }
            else
            {
                result = new float2(values[0], values[1]);
            }
            return true;
        }

        public static int2 TryGetInt2(this JToken token, string identifier, int defaultValue)
        {
            return TryGetInt2(token, identifier, out var result) ? result : new int2(defaultValue, defaultValue);
        }

        public static bool TryGetInt2(this JToken token, string identifier, out int2 result)
        {
            result = int2.zero;
            
            var jIdentifier = token != null ? token[identifier] : null;

            if (jIdentifier == null)
                return false;
            
            var values = jIdentifier.HasValues ? jIdentifier.Values<int>().ToArray() : new[] { jIdentifier.Value<int>(), jIdentifier.Value<int>() };

            if (values.Length == 1)
            {
                result = new int2(values[0], values[0]);
            }
            else
            {
                result = new int2(values[0], values[1]);
            }
            return true;
        }

        public static T[] TryGetValues<T>(this JToken token, string identifier, T defaultValue)
        {
            // The fallback is a one-element array holding defaultValue, never null.
            return TryGetValues<T>(token, identifier, out var results) ? results : new[] { defaultValue };
        }

        public static bool TryGetValues<T>(this JToken token, string identifier, out T[] results)
        {
            results = null;
            
            var jIdentifier = token != null ? token[identifier] : null;

            if (jIdentifier == null)
                return false;

            // A scalar becomes a one-element array so that callers can always iterate; e.g. "a"
            // gives ["a"] and [1,2] gives [1,2].
            results = jIdentifier.HasValues ? jIdentifier.Values<T>().ToArray() : new[] { jIdentifier.Value<T>() };
            return true;
        }

        public static T[] TryGetEnumValues<T>(this JToken token, string identifier, T defaultValue) where T : struct, System.Enum
        {
            if (token == null)
                return new[] { defaultValue };

            var jIdentifier = token[identifier];
            if (jIdentifier == null)
                return new[] { defaultValue };

            // Array entries that fail to parse are dropped without notice, so the result can be
            // shorter than the array or even empty; defaultValue is not added in that case.
            if (jIdentifier.Type == JTokenType.Array)
            {
                var returnValues = new System.Collections.Generic.List<T>();
                foreach (var value in jIdentifier)
                {
                    // Enum.TryParse matches member names case-sensitively and also accepts numeric
                    // strings.
                    if (System.Enum.TryParse(value.ToString(), out T result))
                    {
                        returnValues.Add(result);
                    }
                }

                return returnValues.ToArray();
            }
            
            // A single value that fails to parse falls back to defaultValue, unlike entries in the
            // array branch.
            return System.Enum.TryParse(jIdentifier.ToString(), out T returnValue) ? new[] { returnValue } : new[] { defaultValue };
        }
    }
}
