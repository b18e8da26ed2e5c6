/*
 * Reports whether a virtual keyboard is supported and shows one, returning a string
 * asynchronously.
 */
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;

namespace SongsOfConquest.SocialPlatforms
{
    public interface IVirtualKeyboard
    {
        public bool Supported { get; }

        public UniTask<string> ShowVirtualKeyboard(VirtualKeyboardArgs arguments,
            CancellationToken cancellationToken = default);
    }
}
