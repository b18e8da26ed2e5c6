/*
 * Wraps the platform's virtual keyboard so that only one is shown at a time, and only while the
 * process state is Run. While it is open, this object is registered as an operating-system-level
 * button poller and its own selection layer is pushed onto the UI selection stack. Both are undone
 * in a finally block when the platform call returns, throws or is cancelled.
 */
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Client.InputManagement;

namespace SongsOfConquest.SocialPlatforms
{
    public class VirtualKeyboard : IVirtualKeyboard
    {
        private readonly IPlatformManager _platformManager;
        private readonly IUISelectionLayerStack _selectionLayerStack;
        private readonly IInputManager _inputManager;
        private readonly ILocalizationManager _localizationManager;
        private readonly VirtualSelectionLayer _selectionLayer;
        private readonly IProcessLifetimeManager _processLifetimeManager;
        private bool _isOpen;

        public bool Supported => _platformManager.SupportsFeature(PlatformFeature.VirtualKeyboard);
        
        public VirtualKeyboard(IPlatformManager platformManager,
            IUISelectionLayerStack selectionLayerStack,
            IInputManager inputManager,
            IProcessLifetimeManager processLifetimeManager)
        {
            _platformManager = platformManager;
            _selectionLayerStack = selectionLayerStack;
            _inputManager = inputManager;
            _processLifetimeManager = processLifetimeManager;
            _selectionLayer = new VirtualSelectionLayer();
            // Registered once for the object's lifetime and unregistered by Dispose; each keyboard
            // call only pushes and pops it.
            _selectionLayerStack.Register(_selectionLayer);
        }
        
        public void Dispose()
        {
            _selectionLayerStack.Unregister(_selectionLayer);
        }
        
        public async UniTask<string> ShowVirtualKeyboard(VirtualKeyboardArgs arguments, CancellationToken cancellationToken = default)
        {
            // If this wait is cancelled it throws before the try block, so nothing has been marked
            // open or registered, and the finally cleanup does not run.
            await UniTask.WaitWhile(() => _isOpen || _processLifetimeManager.ProcessState != ProcessState.Run, PlayerLoopTiming.Update, cancellationToken);

            try
            {
                _isOpen = true;
                _inputManager.RegisterAsButtonPoller(this, InputLevel.OperatingSystem);
                _selectionLayerStack.Push(_selectionLayer);
                return await _platformManager.ShowVirtualKeyboard(arguments, cancellationToken);
            }
            finally
            {
                _isOpen = false;
                _selectionLayerStack.TryPop(_selectionLayer);
                _inputManager.Unregister(this, InputLevel.OperatingSystem);
            }
        }
    }
}
