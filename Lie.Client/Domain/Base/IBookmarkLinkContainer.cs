/*
 * Exposes a read-only sequence of BookmarkLink items for implementing types.
 */
using System.Collections.Generic;

namespace Lie.Client.Domain.Base
{
    public interface IBookmarkLinkContainer
	{
		IEnumerable<BookmarkLink> Bookmarks { get; }
	}
}
