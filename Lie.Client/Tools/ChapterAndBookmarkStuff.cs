/*
 * Builds a chapter outline from an EpdDocument's Aspose.Words tree. One depth-first walk opens a
 * chapter at each Heading1 paragraph and adds the Heading2 paragraphs and editable bookmarks it
 * meets to the current chapter. A second pass then regroups those bookmarks under the Heading2
 * entries that precede them. Anything found before the first Heading1 lands in a leading
 * "Unassigned" chapter numbered 0.
 */
namespace Lie.Client.Tools
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using JetBrains.Annotations;
  using Aspose.Words;
  using Domain;
  using Domain.Base;
  using VeldaZo;
  using VeldaZo.Enums;
  using Legacy;
  using Paragraph = Aspose.Words.Paragraph;
  using Table = Aspose.Words.Tables.Table;

  public static class ChapterAndBookmarkStuff
  {
    public static IEnumerable<EpdDocumentChapter> GetChapters (EpdDocument document)
    {
      if ( document == null )
        return new EpdDocumentChapter[ 0 ];
      var chapterList = ExtractChapters( document );
      PostProcessChapters( chapterList );
      return chapterList;
    }

    /// <summary>
    /// Finds the bookmark's description by name, taking the first match, and wraps it according to
    /// its Type. A null bookmark, a name with no description, or any type other than Text or
    /// StandardTable gives null, which the caller skips.
    /// </summary>
    private static BookmarkLink GetBookmarkWrapper (Bookmark bookmark, [NotNull] EpdDocument document)
    {
      if ( bookmark == null ) return null;
      if ( document == null ) throw new ArgumentNullException( "document" );
      var description = document.Data.Bookmarks.FirstOrDefault( b => b.Name == bookmark.Name );
      if ( description == null ) return null;
      switch ( description.Type )
      {
        case BookmarkType.Text:
          return new TextBookmarkLink( bookmark, (TextBookmarkPoco) description, document );
        case BookmarkType.StandardTable:
          return new StandardTableBookmarkLink( bookmark, (StandardTablePoco) description, document );
        default:
          return null;
      }
    }

    #region Chapter/Heading Extraction

    private static List<EpdDocumentChapter> ExtractChapters (EpdDocument document)
    {
      // The heading arrays and nodeList come from the same depth-first traversal, so they share
      // document order. This lets the loop below match each node against only the next expected
      // heading, by reference.
      var headLines = GetAll<Paragraph>( document.AsposeDocument, p => p.ParagraphFormat.Style.StyleIdentifier == StyleIdentifier.Heading1 ).ToArray();
      var headLine2S = GetAll<Paragraph>( document.AsposeDocument, p => p.ParagraphFormat.Style.StyleIdentifier == StyleIdentifier.Heading2 ).ToArray();
      var nodeList = GetAll<Node>( document.AsposeDocument ).ToArray();
      int headLineIndex = 0;
      int headLine2Index = 0;
      int headLine2Counter = 0;
      // Chapter 0 is created up front so chapters.Last() always exists, even for headings or
      // bookmarks that appear before any Heading1.
      var chapters = new List<EpdDocumentChapter> { new EpdDocumentChapter( "Unassigned", 0 ) };
      foreach ( var node in nodeList )
      {
        if ( headLineIndex < headLines.Length && node == headLines[ headLineIndex ] )
        {
          string chapterName = node.GetText();
          // Numbering is 1-based: at the third Heading1, headLineIndex is 2, so the chapter gets
          // number 3, and blank text becomes "No text! [3]".
          var chapter = new EpdDocumentChapter
            ( string.IsNullOrWhiteSpace( chapterName ) ? string.Format( "No text! [{0}]", headLineIndex + 1 ) : chapterName.Trim()
            , ++headLineIndex
            );
          chapters.Add( chapter );
          // Heading2 numbering restarts in every chapter.
          headLine2Counter = 0;
          continue;
        }
        if ( headLine2Index < headLine2S.Length && node == headLine2S[ headLine2Index ] )
        {
          string headLineName = node.GetText();
          // A blank Heading2 adds no entry, but headLine2Index still advances at the next step so
          // later Heading2 paragraphs can still match.
          if ( !string.IsNullOrWhiteSpace( headLineName ) )
          {
            var h2Line = new Heading2( headLineName.Trim(), headLineIndex, ++headLine2Counter );
            chapters.Last().Add( h2Line );
          }
          ++headLine2Index;
          continue;
        }
        if ( node is BookmarkStart )
        {
          var bookmark = (BookmarkStart) node;
          if ( bookmark.Bookmark.Name.IsEditableBookmark() )
          {
            var bookmarkLink = GetBookmarkWrapper( bookmark.Bookmark, document );
            if ( bookmarkLink != null ) chapters.Last().Add( bookmarkLink );
          }
        }
      }
      return chapters;
    }

    /// <summary>
    /// Walks each chapter's contents backwards, so each Heading2 sees the bookmarks that follow it
    /// up to the next Heading2. With none, the heading is removed. With one, that bookmark takes
    /// the heading's text as a locked display name and the heading is removed. With several, they
    /// move under the heading. Example: [H2a, B1, B2, H2b, B3] gives B3 renamed "H2b", then H2a
    /// holding [B1, B2].
    /// </summary>
    private static void PostProcessChapters (IEnumerable<EpdDocumentChapter> chapters)
    {
      foreach ( var chapter in chapters )
      {
        var bookmarkContainer = new List<BookmarkLink>();
        // Iterates over a copied array because Remove and RemoveRange change chapter.Contents
        // during the loop.
        foreach ( var bookmarkContainerCandidate in chapter.Contents.Reverse().ToArray() )
        {
          var asBookmark = bookmarkContainerCandidate as BookmarkLink;
          if ( asBookmark != null )
          {
            bookmarkContainer.Add( asBookmark );
            var tBookmark = asBookmark as TextBookmarkLink;
            if ( tBookmark != null )
            {
              // Text bookmarks show their unformatted text with an icon; table bookmarks show
              // their table title.
              tBookmark.SetDisplayName( tBookmark.UnformattedText );
              tBookmark.ShowBookmarkIcon = true;
            }

            var tableBookmarkLink = asBookmark as StandardTableBookmarkLink;
            tableBookmarkLink?.SetDisplayName( tableBookmarkLink.BookmarkData.Title );
            continue;
          }

          var asH2 = bookmarkContainerCandidate as Heading2;
          if ( asH2 != null )
          {
            if ( bookmarkContainer.Count == 0 )
            {
              chapter.Remove( asH2 );
              continue;
            }
            if ( bookmarkContainer.Count == 1 )
            {
              var bookmark = bookmarkContainer.Single();
              bookmark.DisplayName = asH2.ToString();
              bookmark.LockDisplayName = true;
              chapter.Remove( asH2 );
            }
            else if ( bookmarkContainer.Any() )
            {
              chapter.RemoveRange( bookmarkContainer );
              // The list was collected in reverse, so it is reversed again to restore document
              // order under the heading.
              asH2.AddRange( bookmarkContainer.AsEnumerable().Reverse() );
            }
            // Bookmarks that come before a chapter's first Heading2 are still collected when the
            // loop ends, but they stay as direct chapter contents.
            bookmarkContainer.Clear();
          }
        }
      }
    }

    #endregion

    #region Helper

    private static IEnumerable<TNode> GetAll<TNode> (Node node, Func<TNode, bool> predicate) where TNode: Node
    {
      return GetAll<TNode>( node ).Where( predicate );
    }

    /// <summary>
    /// Yields in pre-order, the node first and then each child subtree, which gives document order;
    /// a null node yields nothing.
    /// </summary>
    private static IEnumerable<TNode> GetAll<TNode> (Node node) where TNode: Node
    {
      if ( node == null )
        yield break;
      if ( node is TNode )
        yield return (TNode) node;
      if ( node.IsComposite )
        foreach ( TNode child in ( (CompositeNode) node ).ChildNodes.OfType<Node>().SelectMany( GetAll<TNode> ) )
          yield return child;
    }

    #endregion
  }
}
