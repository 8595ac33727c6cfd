/*
 * Holds a chapter's expected name, its number and whether the editor shows it, all as settable
 * properties.
 */
namespace Lie.Client.Tools
{
  public class ChapterDescriptor
  {
    public ChapterDescriptor
      (
      string supposedName,
      int chapterNumber,
      bool isVisibleInEditor)
    {
      SupposedName = supposedName;
      ChapterNumber = chapterNumber;
      IsVisibleInEditor = isVisibleInEditor;
    }


    public int ChapterNumber { get; set; }
    public bool IsVisibleInEditor { get; set; }
    public string SupposedName { get; set; }
  }
}
