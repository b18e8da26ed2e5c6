/*
 * A static helper, generic over manifestable objects, whose one entry point receives a manifest's
 * list by reference, its GUID-to-id table, the enum name, the owning asset and the manifest's
 * hooks.
 */
using System;
using System.Collections.Generic;
using SongsOfConquest.Tools;
using UnityEngine;

namespace SongsOfConquest.Common.Utilities
{
    public static class AbstractManifestUtilities<T> where T : ManifestableObject
    {
        public static void GenerateEnumForList(
            ref List<T> objects, 
            List<GUID2Id> guid2Id, 
            string generatedEnumName,
            UnityEngine.Object owner,
            Func<string, string> stripNameForEnumFunc,
            Action<IndexEnumGenerator> addCustomEnumValuesMethod,
            bool startIdGenerationAtZero) 
        {
        }
    }
}
