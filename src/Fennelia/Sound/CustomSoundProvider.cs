/*
 * Registry of custom sound loaders by key, filled by AddModAudio and emptied by ClearModAudio or
 * Dispose.
 */
using System;
using System.Collections.Generic;

namespace Fennelia.Sound
{
    public class CustomSoundProvider : ICustomSoundProvider, IDisposable
    {
        private readonly Dictionary<string, ICustomSoundLoader> _soundLoaders = new Dictionary<string, ICustomSoundLoader>();
        

        public void AddModAudio(string key, ICustomSoundLoader soundLoader)
        {
            // TryAdd keeps the loader already stored under a key, and a later one with the same
            // key is dropped.
            _soundLoaders.TryAdd(key, soundLoader);
        }


        public void ClearModAudio()
        {
            _soundLoaders.Clear();
        }
        

        public bool TryGetSoundLoader(string key, out ICustomSoundLoader soundLoader)
        {
            if (_soundLoaders.TryGetValue(key, out soundLoader))
            {
                return true;
            }
            
            // Fallbacks for keys written with slashes: "pack/boom" is tried as given, then as
            // "packboom", then as "pack:boom".
            if (_soundLoaders.TryGetValue(key.Replace("/", ""), out soundLoader))
            {
                return true;
            }
            
            if (_soundLoaders.TryGetValue(key.Replace("/", ":"), out soundLoader))
            {
                return true;
            }
            
            return false;
        }


        public void Dispose()
        {
            ClearModAudio();
        }
    }
}
