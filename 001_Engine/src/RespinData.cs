/*
 * Holds the reel a respin symbol lands on and the index of the respin curve it uses.
 */
namespace Engine
{
    public class RespinData
    {
        public RespinData()
        {
        }

        public int reel { get; set; }
        public int curve { get; set; }
    }
}
