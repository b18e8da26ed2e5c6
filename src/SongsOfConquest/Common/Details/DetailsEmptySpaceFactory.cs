/*
 * Zenject factory producing IDetailsEmptySpace instances from the container's binding.
 */
using Zenject;

namespace SongsOfConquest.Common.Details
{
    public class DetailsEmptySpaceFactory : PlaceholderFactory<IDetailsEmptySpace> 
    {        
    }
}
