/*
 * Empty class with only a parameterless constructor and no state.
 */
namespace LANVINOR.Backend.Objects.Points
{
    public class Point
    {
        public Point()
        {
        }
    }
}
