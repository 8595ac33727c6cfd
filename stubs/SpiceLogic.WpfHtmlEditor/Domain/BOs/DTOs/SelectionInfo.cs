// Stand-in for SpiceLogic's SelectionInfo: start and length of the selection, counted in the plain text (markup tags left out, an entity as one character).
namespace SpiceLogic.HtmlEditorControl.Domain.BOs.DTOs
{
    public class SelectionInfo
    {
        public SelectionInfo(int startIndex, int length)
        {
            StartIndex = startIndex;
            Length = length;
        }

        public int StartIndex { get; }

        public int Length { get; }
    }
}
