/*
 * Names four filter states: unset, hidden, visible and mixed.
 */
namespace Garvelin.iOS.Core
{
	using Garvelin.Components.Common;
	using Garvelin.iOS.Core;
	using Garvelin.Components.ThunderCloud.Client;


	public enum PeerFilterState
	{
		Unset,
		Hidden,
		Visible,
		Mixed
	}
}
