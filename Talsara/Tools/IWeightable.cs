/*
 * Returns a double weighting computed from the iHighestLesson value passed in.
 */
namespace Talsara.Tools
{
    public interface IWeightable
    {
        double GetWeighting(int iHighestLesson);
    }
}
