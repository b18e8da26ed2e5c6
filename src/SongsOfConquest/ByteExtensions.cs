/*
 * Splits a byte array into consecutive chunks of at most chunkSize bytes, each copied into a new
 * array, so only the last chunk can be shorter.
 */
using System;
using System.Collections.Generic;

namespace SongsOfConquest {
    public static class ByteExtensions {
        public static IList<byte[]> SplitIntoChunks(this byte[] toSplit, int chunkSize) {
            int bytesCount = toSplit.Length;
            // Example: 10 bytes with chunkSize 4 gives ceiling(2.5) = 3 chunks of 4, 4 and 2
            // bytes; an empty array gives 0 chunks and an empty list.
            int chunkCount = (int) Math.Ceiling((float) bytesCount / chunkSize);
            var output = new List<byte[]>(chunkCount);
            int remainingLength = bytesCount;
            for (int chunkIndex = 0; chunkIndex < chunkCount; chunkIndex++) {
                int toCopy = Math.Min(remainingLength, chunkSize);
                int toOffset = chunkSize * chunkIndex;
                var chunk = new byte[toCopy];
                Array.Copy(toSplit, toOffset, chunk, 0, toCopy);
                output.Add(chunk);
                remainingLength -= toCopy;
            }

            return output;
        }
    }
}
