/*
 * A ScriptableObject that holds a list of manifestable objects together with a GUID-to-id table
 * and the name of a generated enum. Both AddRange and RebuildEnum hand all three to
 * AbstractManifestUtilities.GenerateEnumForList. Subclasses shape that step by overriding the
 * name-stripping hook, the custom-value hook and the flag for starting ids at zero.
 */
using System.Collections.Generic;
using SongsOfConquest.Tools;
using UnityEngine;
using UnityEngine.Serialization;

namespace SongsOfConquest.Common.Utilities
{
    public class AbstractManifest<T> : ScriptableObject where T: ManifestableObject
    {
        [SerializeField]
        private string GeneratedEnumName = "INVALID";
        /// <summary>
        /// FormerlySerializedAs lets Unity load lists saved under the field's earlier serialized
        /// name.
        /// </summary>
        [SerializeField] [FormerlySerializedAs("_mapObjects")]
        protected List<T> _objects = new List<T>();
        [SerializeField, HideInInspector]
        private List<GUID2Id> _guid2Id = new List<GUID2Id>();

        protected virtual bool StartIdGenerationAtZero => false;

        public void AddRange(List<T> newObjects)
        {
            // A null list is ignored, and no regeneration runs.
            if (newObjects == null)
                return;

            _objects.AddRange(newObjects);

            UpdateAllIds();
        }

        public void RebuildEnum() => UpdateAllIds();

        private void UpdateAllIds()
        {
            // _objects is passed by ref, so the utility may replace the list instance itself.
            AbstractManifestUtilities<T>.GenerateEnumForList(
                ref _objects, _guid2Id, GeneratedEnumName, this, StripNameForEnum, AddCustomEnumValues, StartIdGenerationAtZero
            );
        }

        protected virtual string StripNameForEnum(string name)
        {
            return name;
        }

        protected virtual void AddCustomEnumValues(IndexEnumGenerator classGenerator)
        {
            
        }
    }
}
