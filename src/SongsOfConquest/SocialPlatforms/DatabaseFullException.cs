using System;

namespace SongsOfConquest.SocialPlatforms
{
    /// <summary>
    /// This exception is thrown when we try to store data into a full local database
    /// </summary>
    public class DatabaseFullException : Exception
    {
        /// <summary>
        /// Thrown when data is written to a local database that is already full.
        /// </summary>
        public DatabaseFullException(string message) : base(message)
        {
            
        }
    }
}
