// Stand-in for Bitwave.Platform's definition assets: the activity (rich presence), achievement and DLC manifests and their entries.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bitwave.Platform
{
    public interface IActivityDefinition
    {
        string Name { get; }
    }

    public interface IAchievementDefinition
    {
        string Name { get; }

        int MaxProgress { get; }
    }

    public interface IDLCDefinition
    {
        string Name { get; }
    }

    [Serializable]
    public class ActivityDefinition : IActivityDefinition
    {
        [SerializeField] private string _name;

        public ActivityDefinition() { }

        public ActivityDefinition(string name) => _name = name;

        public string Name => _name;
    }

    [Serializable]
    public class AchievementDefinition : IAchievementDefinition
    {
        [SerializeField] private string _name;
        [SerializeField] private int _maxProgress;

        public AchievementDefinition() { }

        public AchievementDefinition(string name, int maxProgress)
        {
            _name = name;
            _maxProgress = maxProgress;
        }

        public string Name => _name;

        public int MaxProgress => _maxProgress;
    }

    [Serializable]
    public class DLCDefinition : IDLCDefinition
    {
        [SerializeField] private string _name;

        public DLCDefinition() { }

        public DLCDefinition(string name) => _name = name;

        public string Name => _name;
    }

    public class ActivityManifest : ScriptableObject
    {
        public List<ActivityDefinition> Assets = new List<ActivityDefinition>();
    }

    public class AchievementManifest : ScriptableObject
    {
        public List<AchievementDefinition> Assets = new List<AchievementDefinition>();
    }

    public class DLCManifest : ScriptableObject
    {
        public List<DLCDefinition> Assets = new List<DLCDefinition>();
    }

    /// <summary>Extra data for an activity; the game passes none.</summary>
    public readonly record struct DynamicActivityData;

    public enum ActivityResult
    {
        Completed,
        Failed,
        Abandoned
    }
}
