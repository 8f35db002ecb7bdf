/*
 * A list of IListableItem entries that also implements IListableItemList.
 */
using System.Collections.Generic;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
	public class ListableItemList : List<IListableItem>, IListableItemList
	{
	}
}
