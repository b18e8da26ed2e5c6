/*
 * Chooses background music by setting sound-manager states for faction and music type. SetType
 * queues a request in _nextType and plays it at once unless it is NotImportant. Tick plays a
 * queued request when nothing is current, and it clears the current one after 30 seconds of real
 * time, so the queued one can play on a later tick. ApplyType is the single place that sets the
 * type state and empties the queue.
 */
using SongsOfConquest;
using Zenject;

namespace Fennelia.Sound
{
    public class MusicManager : IMusicManager, ITickable
    {
        /// <summary>
        /// A requested change; ApplyType resets timestamp to the moment it starts playing.
        /// </summary>
        private class TypeChange
        {
            public float timestamp;
            public MusicType type;
            public MusicImportance importance;
            public bool IsBattle;
        }

        private const string FactionState = "Music_Faction";
        private const string TypeState = "Music_Type";
        private const string BattleTypeState = "BattleMusic_Type";
        private const float DefaultMinimumPlaytimeSeconds = 30f;

        private readonly ISoundManager _soundManager;
        private readonly ILog _log;

        private TypeChange _currentType;
        private TypeChange _nextType;
        private bool _isBattleMusic;

        private FactionTypes _currentFaction = FactionTypes.None;
        private string _currentTypeString = string.Empty;

        public MusicManager(ISoundManager soundManager, ILog log)
        {
            _soundManager = soundManager;
            _log = log;
        }

        public void Tick()
        {
            // A queued request is applied on the first frame after the current one has been
            // cleared.
            if (_currentType == null && _nextType != null)
            {
                ApplyType(_nextType);
                return;
            }

            if (_currentType == null)
            {
                return;
            }

            // If the music hasn't played long enough, allow less important messages to overwrite them.

            if (UnityEngine.Time.realtimeSinceStartup - _currentType.timestamp < DefaultMinimumPlaytimeSeconds)
            {
                return;
            }
            
            // Clearing lets the next Tick apply whatever is queued; with nothing queued, the
            // sound-manager state stays as it is.
            _currentType = null;
        }


        public void SetType(MusicType type, MusicImportance importance, bool isBattle)
        {
            if (type == MusicType.Unchanged)
            {
                return;
            }
            
            // With nothing queued every request is accepted; otherwise a request that is not
            // Forced and whose importance enum value is lower than the queued one is dropped.
            if (_nextType != null && importance != MusicImportance.Forced && importance < _nextType.importance)
            {
                _log.Info($"Music ({type}/{importance}) was not added to the queue as it was less important than what's currently playing ({_currentType}).");
                return;
            }

            _nextType = new TypeChange
            {
                timestamp = UnityEngine.Time.realtimeSinceStartup,
                type = type,
                importance = importance == MusicImportance.NotImportant ? MusicImportance.NotImportant : MusicImportance.Important,
                IsBattle = isBattle
            };

            // Immediately play 'Important' music.
            
            if (_nextType.importance == MusicImportance.Important)
            {
                ApplyType(_nextType);
                return;
            }

            _log.Info($"Music ({type}/{importance}) was added to the queue.");
        }


        public void SetFaction(FactionTypes faction)
        {
            _soundManager.SetState(FactionState, faction.ToString());
            _currentFaction = faction;
        }


        public string Log()
        {
            return $"MusicManager: Current Faction: {_currentFaction}, Current Type: {_currentTypeString}, IsBattleMusic: {_isBattleMusic}";
        }


        private void ApplyType(TypeChange newType)
        {
            // A request for the type already current is not played, and _nextType is left set, so
            // it stays queued.
            if (_currentType != null && _currentType.type == newType.type)
            {
                _log.Info($"Not playing new music ({newType.type}) as it's the same as the current one.");
                return;
            }

            _currentType = newType;
            _currentType.timestamp = UnityEngine.Time.realtimeSinceStartup;

            // Strip out prefixes of adventure/battle.

            var typeString = newType.type.ToString();

            if (typeString.StartsWith("Adventure_"))
            {
                // Drops the 10 characters of "Adventure_" (or the 7 of "Battle_" below), so a
                // value named Adventure_X becomes X.
                typeString = typeString[10..typeString.Length];
            }
            else if (typeString.StartsWith("Battle_"))
            {
                typeString = typeString[7..typeString.Length];
            }
            
            _log.Info($"Playing new music ({typeString}).");
            
            // Battle requests set a state name separate from other music.
            _soundManager.SetState(newType.IsBattle ? BattleTypeState : TypeState, typeString);

            _currentTypeString = typeString;
            _isBattleMusic = newType.IsBattle;
            _nextType = null;
        }
    }
}
