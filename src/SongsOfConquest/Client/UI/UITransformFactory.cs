/*
 * Zenject placeholder factory that creates IUITransform instances through the container.
 */
using Zenject;

namespace SongsOfConquest.Client.UI
{
	public class UITransformFactory : PlaceholderFactory<IUITransform>
	{
	}
}
