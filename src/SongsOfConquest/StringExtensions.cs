/*
 * Extension helpers for strings. They cover an MD5 hex checksum, splitting a string into
 * fixed-size pieces, wrapping text in rich-text tags, and extracting the substrings that lie
 * between two delimiters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace SongsOfConquest
{
    public static class StringExtensions
    {
        /// <summary>
        /// UTF-8 bytes are hashed, and BitConverter's dashed hex is stripped to a 32-character
        /// uppercase string.
        /// </summary>
        public static string ComputeChecksum(this string toCompute)
        {
            string checksum = "";
            using (MD5 md5 = MD5.Create())
            {
                checksum = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(toCompute))).Replace("-", String.Empty);
            }
            return checksum;
        }

        /// <summary>
        /// For example, length 10 with chunk size 4 gives ceil(2.5) = 3 chunks of lengths 4, 4 and
        /// 2; an empty string gives no chunks. Each chunk starts at chunkSize times its index, and
        /// the tracked remaining length shortens the last chunk.
        /// </summary>
        public static string[] SplitIntoChunks(this string toSplit, int chunkSize)
        {
            int totalLength = toSplit.Length;
            int numChunks = Mathf.CeilToInt(totalLength / (float)chunkSize);
            string[] chunks = new string[numChunks];
            int length = totalLength;
            for (int i = 0; i < numChunks; i++)
            {
                int chunkLength = Mathf.Min(length, chunkSize);
                int start = chunkSize * i;
                chunks[i] = toSplit.Substring(start, chunkLength);
                length -= chunkLength;
            }
            return chunks;
        }

        public static string Bold(this string str)
        {
            return "<b>" + str + "</b>";
        }
        
        public static string Highlight(this string str)
        {
            return "<hl>" + str + "</hl>";
        }

        public static string Italic(this string str)
        {
            return "<i>" + str + "</i>";
        }

        /// <summary>
        /// Not an interpolated string, so "{monospace}" and the later "{outlined}" and "{shadowed}"
        /// stay in the output as literal text.
        /// </summary>
        public static string Monospace(this string str)
        {
            return "<mspace=\"{monospace}px\">" + str + "</mspace>";
        }

        public static string Outlined(this string str)
        {
            return "<font=\"{outlined}\">" + str + "</font>";
        }

        public static string Shadowed(this string str)
        {
            return "<font=\"{shadowed}\">" + str + "</font>";
        }

        /// <summary>
        /// The lookbehind and lookahead leave the delimiters out of each match, and the lazy
        /// quantifier stops at the nearest end delimiter. For example, "a[x]b[y]" with "[" and "]"
        /// yields "x" and "y". At least one character is required, and a match cannot span a
        /// newline.
        /// </summary>
        public static IEnumerable<string> GetMatches(this string source, string beginDelim, string endDelim)
        {
            Regex r = new Regex($"(?<={Regex.Escape(beginDelim)})(.+?)(?={Regex.Escape(endDelim)})");
            return r.Matches(source).Cast<Match>().Select( m => m.Value );
        }
    }
}
